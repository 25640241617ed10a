/*
 * UI view that copies an element's name, icon and banner into its text and image fields.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Beasts
{
	public class BeastElementView : MonoBehaviour
	{
		public TMP_Text nameField;
		public Image icon;
		public Image banner;

		public void SetElement(BeastElement element)
		{
			nameField.text = element.displayName;
			icon.sprite = element.icon;
			banner.sprite = element.banner;
		}
	}
}
