/*
 * Lets the player replace the region's base gear type through a choice prompt. Selecting the
 * companion registers a labelled step with ReactionTree. That step builds one option per equipment
 * type plus Cancel and hands them to the shared choice controller.
 */
using System.Collections.Generic;
using BeastBreaker.RegionObjects;
using RSG;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class MailCarrier : Companion
	{
		public MailCarrier(CompanionDefinition definition)
		: base(definition)
		{
		}

		public MailCarrierDefinition def
		{
			get
			{
				return definition as MailCarrierDefinition;
			}
		}

		public override void Select(RegionViewController rvc)
		{
			base.Select(rvc);
			ReactionTree.I.Add(()=>{
				var choice = new RegionChoice("Replace base equipment");
				var equipmentTypes = new List<RegionStats.EquipmentType>{
					RegionStats.EquipmentType.Damage,
					RegionStats.EquipmentType.Stun,
					RegionStats.EquipmentType.Slow,
					RegionStats.EquipmentType.Burn,
					RegionStats.EquipmentType.Scar,
					RegionStats.EquipmentType.Weaken,
					RegionStats.EquipmentType.Anger,
				};
				foreach(var equipmentType in equipmentTypes)
				{
					// Each option's lambda captures its own loop variable. Picking "Burn
					// Equipment", for example, sets baseGear to Burn, fires the items-update
					// callback and deselects with true, while Cancel deselects with false.
					choice.AddOption($"{equipmentType} Equipment",()=>{
						rvc.region.stats.baseGear = equipmentType;
						rvc.region.stats.onUpdateItems?.Invoke();
						Deselect(true);
						return Promise.Resolved();
					});
				}
				choice.AddOption("Cancel",()=>{
					Deselect(false);
					return Promise.Resolved();
				});

				return RegionViewController.I.choice.ResolveChoice(choice);
			}, "Mail Carrier: Shop");
		}
	}
}
