/*
 * Logs a large win message when ShowWin is called and reloads the ExpeditionProto scene from the
 * button, listening for clicks only while the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace BeastBreaker.Prototype {
	public class ProtoGameWinViewController : MonoBehaviour {
		public Button button;
		
		void OnEnable() {
			button.onClick.AddListener(OnClickRestart);
		}
		
		void OnDisable() {
			button.onClick.RemoveListener(OnClickRestart);
		}
		
		void OnClickRestart() {
			SceneManager.LoadScene("ExpeditionProto");
		}
		
		public void ShowWin() {
			VoSingleton<EventLog>.I.Log("<b><size=+5>YOU WIN!!</size></b>");
		}
	}
}
