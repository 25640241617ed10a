/*
 * UI row for one beast modifier, naming the effect it is strong or weak against, or showing a
 * placeholder until revealed.
 */
using TMPro;
using UnityEngine;

namespace BeastBreaker.Beasts
{
	public class BeastModifierView : MonoBehaviour
	{
		public TMP_Text textField;

		public void SetModifier(BeastModifier modifier)
		{
			switch (modifier.type)
			{
				case BeastModifier.Type.StrongVsEffect:
					textField.text = $"Strong vs {modifier.effect.displayName}";
					break;

				case BeastModifier.Type.WeakVsEffect:
					textField.text = $"Weak vs {modifier.effect.displayName}";
					break;

				// Type.None and any unlisted type show "error".
				default: textField.text = "error"; break;
			}
		}

		public void DisplayUnknown()
		{
			textField.text = "???";
		}
	}
}
