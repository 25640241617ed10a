/*
 * Holds one beast's fight stats as resources plus its tags, and derives the player's core-hit,
 * dodge and pickup chances from them and from the expedition's Precision, Pickup and Speed stats.
 * StartFight applies each tag's one-time stat changes and subscribes handlers to scale and health
 * changes. EndFight removes those handlers, so the two must be called in pairs or the handlers
 * stack. StartPlayerTurn applies the per-turn tag effects, and the handlers keep attack slots tied
 * to scales for missile beasts or to health for swarm beasts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using BeastBreaker.Resources;

namespace BeastBreaker.Prototype {

	[System.Serializable]
	public class BeastTagData {
		public string displayName;
		public BeastTag id;
		public string displayHint;
	}
	
	public class ProtoBeast {
		public Resource health;
		public Resource scaleCount;
		public Resource flee;

		public Resource attackCount;
		public Resource attackDamage;

		public Resource moneyOnGround;
		public Resource stunAttackCount;

		public string name = "Unnamed";
		public string type   = "No Type";
		public List<BeastTagData> tags = new List<BeastTagData>();
		public float avoidAttackBase = 0.6f;
		public float hitCoreChanceMod = 0;
		public float avoidAttackMod = 0;
		public float pickupMoneyMod = 0;
		
		public float precisionMod => (int) VoSingleton<ExpeditionProto>.I.stats["Precision"].value;
		public float pickupMod => (int) VoSingleton<ExpeditionProto>.I.stats["Pickup"].value;
		public float speedMod => (int) VoSingleton<ExpeditionProto>.I.stats["Speed"].value;
		/// <summary>
		/// Scales hide the core: 4 scales give 0.4, or 0.6 with CoveredInCircles, clamped to 1 so
		/// ten or more scales leave only the mod. With mod 0 and Precision 2 the result is (1 -
		/// 0.6) * 1.2 = 0.48, clamped to 0..1.
		/// </summary>
		public float hitCoreChance {
			get {
				float scales = scaleCount.amount / 10f;
				if(HasTag(BeastTag.CoveredInCircles)) {
					scales *= 1.5f;
				}
				return Mathf.Clamp01((1 - Mathf.Clamp01(scales) + hitCoreChanceMod) * (1 + precisionMod * 0.1f));
			}
		}
		
		/// <summary>
		/// When the Speed penalty would push the value below 0.5, the penalty is dropped and the
		/// value is capped at 0.5 instead. For example, base 0.6 with Speed 2 gives 0.6 - 0.2 =
		/// 0.4, so the result becomes 0.5. The aim goal then adjusts it, and Danger mirrors it
		/// around 0.5 through min(1 - mod, mod) before subtracting precision.
		/// </summary>
		public float avoidAttackChance {
			get {
				float mod = avoidAttackBase + avoidAttackMod;
				float speedScalar = speedMod * -0.1f;
				if(mod + speedScalar < 0.5f) {
					mod = Mathf.Min(mod, 0.5f);
				}
				else {
					mod += speedScalar;
				}
				switch(VoSingleton<ExpeditionProto>.I.aimGoal) {
					case AimGoal.Safety:
						mod += precisionMod * 0.1f;
						break;
					
					case AimGoal.Money:
						mod += precisionMod * 0.1f;
						mod = Mathf.Min(mod, 0.5f);
						break;
					
					case AimGoal.Danger:
						mod = Mathf.Min(1 - mod, mod);
						mod -= precisionMod * 0.1f;
						break;
						
				}
				return Mathf.Clamp01(mod);
			}
		}
		/// <summary>
		/// Grows with the shards lying on the ground: 3 shards with no mod and Pickup 1 give 0.3 *
		/// 2 = 0.6.
		/// </summary>
		public float pickupMoneyChance {
			get {
				return Mathf.Clamp01((moneyOnGround.amount / 10f + moneyOnGround.amount * pickupMoneyMod) * (1 + pickupMod));
			}
		}
		
		public ProtoBeast() {}
		
		public bool HasTag(BeastTag tag) {
			return GetTagData(tag) != null;
		}
		
		public BeastTagData GetTagData(BeastTag tag) {
			return tags.FirstOrDefault(t => t.id == tag);
		}

		/// <summary>
		/// Tag effects are applied in order, so HighDamage's +2 can be worn down by the Swarm,
		/// ManyAttacks and ShootsMissiles reductions. The HighDamage check at the end then lifts
		/// damage back to at least 2.
		/// </summary>
		public void StartFight() {
			// apply effects on fight start
			if(HasTag(BeastTag.StrongCore)) {
				health.SetMax(health.max + 5, ResourceMaxBehaviour.FillToMax);
			}
			if(HasTag(BeastTag.HardToAvoid)) {
				avoidAttackMod -= 0.5f;
			}
			if(HasTag(BeastTag.HighDamage)) {
				attackDamage.Gain(2);
			}
			if(HasTag(BeastTag.HighScales)) {
				scaleCount.SetMax(scaleCount.max + 5, ResourceMaxBehaviour.FillToMax);
			}
			if(HasTag(BeastTag.Swarm)) {
				// Swarm caps health max at 6 and at four below the old max, so 12 becomes 6 and 8
				// becomes 4. It then matches the attack slots to the current health.
				health.SetMax(Mathf.Min(health.max - 4, 6), ResourceMaxBehaviour.FillToMax);
				attackCount.SetMax(health.amount, ResourceMaxBehaviour.FillToMax);
				if((int)attackDamage > 1) {
					attackDamage.Lose(1);
				}
			}
			if(HasTag(BeastTag.ManyAttacks)) {
				attackCount.SetMax(attackCount.max + 2, ResourceMaxBehaviour.FillToMax);
				if((int)attackDamage > 1) {
					attackDamage.Lose(1);
				}
			}
			if(HasTag(BeastTag.LowersSpeed)) {
				VoSingleton<ExpeditionProto>.I.stats["Speed"].value.Lose(1);
			}
			if(HasTag(BeastTag.SmallCore)) {
				hitCoreChanceMod -= 0.25f;
			}
			if(HasTag(BeastTag.ShootsMissiles)) {
				attackCount.SetMax(attackCount.max + 5, ResourceMaxBehaviour.FillToMax);
				if((int)attackDamage > 1) {
					attackDamage.Lose(1);
				}
			}
			if(HasTag(BeastTag.CoveredInCircles)) {
				avoidAttackMod -= 0.05f;
			}

			if(HasTag(BeastTag.HighDamage) && (int)attackDamage < 2) {
				attackDamage.SetAmount(2);
			}
			
			// listen for fight events
			scaleCount.onLose += OnLoseScales;
			scaleCount.onGain += OnGainScales;
			health.onLose += OnLoseHealth;
			health.onGain += OnGainHealth;
		}
		
		public void StartPlayerTurn(bool isFirstTurn) {
			// apply effects on player turn start
			if(HasTag(BeastTag.IncreasesDamage) && !isFirstTurn) {
				attackDamage.Gain(1);
				VoSingleton<EventLog>.I.Log("Beast attack damage increased!");
			}
			if(HasTag(BeastTag.LowersMana)) {
				VoSingleton<ExpeditionProto>.I.stats["Mana"].value.Lose(1);
				VoSingleton<EventLog>.I.Log("Beast drained <b>1</b> mana!");
			}
			
			if(HasTag(BeastTag.Heals)) {
				health.Gain(2);
				VoSingleton<EventLog>.I.Log("Beast healed <b>2</b> health!");
			}
			
		}
		
		public void EndFight() {
			scaleCount.onLose -= OnLoseScales;
			scaleCount.onGain -= OnGainScales;
			health.onLose -= OnLoseHealth;
			health.onGain -= OnGainHealth;
		}
		
		/// <summary>
		/// changeAmount is negated, so the code treats it as negative on a loss. Each scale lost
		/// drops one shard on the ground, two with ExtraMoney, and for missile beasts also removes
		/// one attack slot.
		/// </summary>
		void OnLoseScales(ResourceChangeRecord record) {
			var gain = -record.changeAmount;
			if(HasTag(BeastTag.ExtraMoney)) {
				gain *= 2;
			}
			moneyOnGround.Gain(gain);
			if(HasTag(BeastTag.ShootsMissiles)) {
				attackCount.LoseMax(-record.changeAmount, ResourceMaxBehaviour.NoChange);
			}
		}
		
		void OnGainScales(ResourceChangeRecord record) {
			if(HasTag(BeastTag.ShootsMissiles)) {
				attackCount.GainMax(record.changeAmount, ResourceMaxBehaviour.NoChange);
			}
		}
		
		/// <summary>
		/// For swarm beasts the attack slot max follows health up and down, one slot per point.
		/// </summary>
		void OnGainHealth(ResourceChangeRecord record) {
			if(HasTag(BeastTag.Swarm)) {
				attackCount.GainMax(record.changeAmount, ResourceMaxBehaviour.NoChange);
			}
		}
		
		void OnLoseHealth(ResourceChangeRecord record) {
			if(HasTag(BeastTag.Swarm)) {
				attackCount.LoseMax(-record.changeAmount, ResourceMaxBehaviour.NoChange);
			}
		}
		
	}
}
