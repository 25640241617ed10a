/*
 * When the ability starts, it finds every collider on the scale mask within a radius of the avatar
 * and queues one reaction per collider. Each reaction applies the definition's status effect to
 * the avatar's entity and then waits 0.05 seconds. The radius is given in steps and converted to
 * world units by the step size, so a radius of 3 with a step size of 0.5 covers 1.5 units.
 */
using UnityEngine;
using RSG;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {
	public class Scalestorm : PlayerAbility {
		public Scalestorm(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public ScalestormDefinition def { get { return definition as ScalestormDefinition; } }

		public override Variable GetVariable(string variableName) {
			return base.GetVariable(variableName);
		}

		public override void OnAvatarAbilityStart(Avatar avatar, PlayerAbility ability) {
			var nearbyScales = Physics2D.OverlapCircleAll(avatar.transform.position, def.radius * GameSettings.I.stepSize, (int) def.scaleMask);
			Debug.Log(nearbyScales.Length);
			foreach(var scale in nearbyScales) {
				FightManager.I.AddReaction(() => PromiseGainStrength(scale, avatar.entity), "Scalestorm: Gain Strength");
			}
		}

		IPromise PromiseGainStrength(Collider2D scale, Entity entity) {
			// The wait is chained after the effect's promise, so each reaction completes only
			// after both have finished.
			return entity.ApplyStatusEffect(def.effectPerScale).Then( () => PromiseClock.Wait(0.05f));
		}
	}
}
