/*
 * Reloads the ExpeditionProto scene when the restart button is clicked, listening for clicks only
 * while the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace BeastBreaker.Prototype {
	public class ProtoGameOverViewController : MonoBehaviour {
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
	}
}
