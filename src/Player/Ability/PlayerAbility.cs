/*
 * A player ability is an active effect with a charge cost and a steps value that is rebuilt on
 * every read. When the definition has movement, steps are base steps plus the target avatar's
 * bonus, otherwise zero. For example, base 3 and bonus 2 give Variable(5, 3).
 */
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
	public class PlayerAbility : ActiveEffect
	{
		public Resource cost;

		public Variable steps { get { return GetSteps(); } }
		public virtual PlayerAbilityDefinition def { get { return definition as PlayerAbilityDefinition; } }
		
		public PlayerAbility(PlayerAbilityDefinition definition) : base(definition)
		{
			Debug.LogError("Player abilities must be constructed with a target");
		}

		public PlayerAbility(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject)
		{
			cost = new Resource(definition.baseCost, -1, false);
		}

		public Variable GetSteps()
		{
			return GetVariable("steps");
		}

		public override Variable GetVariable(string variableName)
		{
			if (variableName == "steps")
			{
				if (def.hasMovement)
				{
					return new Variable(def.baseSteps + targetAvatar.addSteps, def.baseSteps);
				}
				else
				{
					return new Variable(0, 0);
				}
			}
			// Every other name falls through to ActiveEffect.
			return base.GetVariable(variableName);
		}
	}
}
