/*
 * Overwrites its text field every frame with a fixed placeholder.
 */
using Rewired;
using TMPro;
using UnityEngine;

namespace BeastBreaker.UI
{
	public class DebugUI : MonoBehaviour {

		public TextMeshPro textField;

		void Update()
		{
			textField.text = "not implemented";
		}
	}
}
