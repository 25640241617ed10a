/*
 * Button for one branch option. A beast choice shows "Fight", the beast's name and its type in
 * bold on separate lines, and any other choice shows its otherOption text. A click passes the
 * stored choice to onClick.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Prototype
{
	public class BranchButtonView : MonoBehaviour
	{
		public Action<BranchChoice> onClick;

		public TMP_Text textField;

		public Button button;

		private BranchChoice choice;

		private void OnEnable()
		{
			button.onClick.AddListener(OnClickButton);
		}

		private void OnDisable()
		{
			button.onClick.RemoveListener(OnClickButton);
		}

		public void ShowChoice(BranchChoice choice)
		{
			this.choice = choice;
			if(choice.beast != null)
			{
				textField.text = $"Fight\n{choice.beast.name}\n<b>({choice.beast.type})</b>";
			}
			else
			{
				textField.text = choice.otherOption;
			}
		}

		private void OnClickButton()
		{
			onClick?.Invoke(choice);
		}
	}
}
