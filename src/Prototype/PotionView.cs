/*
 * Shows one potion slot and reports its current potion, possibly null, when clicked; a null potion
 * hides the contents.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Prototype
{
	public class PotionView : MonoBehaviour
	{
		public Action<PotionDefinition> onClick;

		public PotionDefinition potion { get; private set; }

		public GameObject fullObject;
		
		public TMP_Text nameField;

		public TMP_Text detailField;

		public TMP_Text priceField;

		public Button button;

		private void OnEnable()
		{
			button.onClick.AddListener(OnClick);
		}

		private void OnDisable()
		{
			button.onClick.RemoveListener(OnClick);
		}

		private void OnClick()
		{
			onClick?.Invoke(potion);
		}

		public void SetPotion(PotionDefinition potion)
		{
			this.potion = potion;
			if(potion == null)
			{
				fullObject.SetActive(false);
				return;
			}

			fullObject.SetActive(true);
			nameField.text = potion.name;
			// For modAmnt 3 this gives "+3  Max" when doesModMax is true and "+3 " when false,
			// since the template's space comes before the optional part.
			detailField.text = $"+{potion.modAmnt} {(potion.doesModMax ? " Max" : "")}";
		}
	}
}
