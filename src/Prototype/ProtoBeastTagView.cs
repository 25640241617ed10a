/*
 * Shows a beast tag by putting its display name in the text field.
 */
using UnityEngine;
using TMPro;

namespace BeastBreaker.Prototype {
	public class ProtoBeastTagView : MonoBehaviour {
		public TMP_Text textField;
		
		public void ShowTag(BeastTagData tagData) {
			textField.text = tagData.displayName;
		}
	}
}
