/*
 * Asset describing a beast effect: display data, an optional status-effect presentation, and the
 * equipment type that BeastStats matches against for weakness and strength.
 */
using System;
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Beasts
{
	[CreateAssetMenu(fileName = "NewBeastEffect", menuName = "Beast Breaker/Beast Effect", order = -20)]
	public class BeastEffectDefinition : ActiveEffectDefinition
	{
		[Header("Display")]
		public string displayName = "New Card";
		public Sprite icon;
	    public bool isStatusEffect;
	    [ShowIfBool("isStatusEffect")]
	    public string appliedText;
	    [ShowIfBool("isStatusEffect")]
	    public Color outlineColor;

        [Header("Temporary")]
		public RegionStats.EquipmentType equipmentMatch;
		
		public override string namespaceName => "BeastBreaker.BeastEffects";
		public override Type baseClass => typeof(BeastEffectDefinition);

		/// <summary>
		/// Creates the script class reflectively through its (definition, target) constructor; a
		/// created object that is not a BeastEffect yields null.
		/// </summary>
		public BeastEffect GetNewInstance(GameObject targetObject)
		{
			return Activator.CreateInstance(scriptClass, this, targetObject) as BeastEffect;
		}
	}
}
