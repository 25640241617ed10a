/*
 * Shows one equipment slot. SetAbility either shows the empty placeholder or fills in the name, up
 * to four stat icons and an optional slot label. A button click reports the shown ability,
 * possibly null, through onClick.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Prototype
{
	public class AbilityView : MonoBehaviour
	{
		public Action<AbilityDefinition> onClick;

		public AbilityDefinition ability { get; private set; }

		public GameObject fullObject;
		
		public GameObject emptyObject;

		public TMP_Text nameField;

		public StatDefView type1View;

		public StatDefView type2View;

		public StatDefView comboView;

		public StatDefView costView;

		public Button button;

		public TMP_Text slotField;
		
		public TMP_Text priceField;

		/// <summary>
		/// The listener is added on enable and removed on disable, so re-enabling never stacks
		/// duplicate handlers.
		/// </summary>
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
			onClick?.Invoke(ability);
		}

		public void SetAbility(AbilityDefinition ability)
		{
			this.ability = ability;
			if(ability == null)
			{
				fullObject.SetActive(false);
				emptyObject.SetActive(true);
				return;
			}

			fullObject.SetActive(true);
			emptyObject.SetActive(false);
			
			nameField.text = ability.name;
			
			// Each icon looks up a stat by the ability's name string in ExpeditionProto's stats
			// dictionary, so a name with no matching stat makes the indexer throw. A missing part
			// passes null to SetDef instead.
			type1View.SetDef(ability.hasType1 ? ExpeditionProto.I.stats[ability.type1].def : null);
			type2View.SetDef(ability.hasType2 ? ExpeditionProto.I.stats[ability.type2].def : null);
			comboView.SetDef(ability.hasCombo ? ExpeditionProto.I.stats[ability.combo].def : null);
			costView.SetDef(ability.hasCost ? ExpeditionProto.I.stats[ability.cost].def : null);
			if(slotField != null)
			{
				// Two-word components get spaced labels; every other component shows its enum
				// name.
				switch(ability.component)
				{
					case AbilityComponent.OffHand:
					{
						slotField.text = "Off-Hand";
						break;
					}

					case AbilityComponent.TailCharm:
					{
						slotField.text = "Tail Charm";
						break;
					}

					default:
					{
						slotField.text = ability.component.ToString();
						break;
					}
				}
			}
		}
	}
}
