/*
 * Runs a fight turn by turn. LoadBeast generates and shows the beast, logs its tags, resets the
 * aim to Safety, starts the fight on the expedition and the beast, then opens the first player
 * turn. During a player turn each ability spends an action, raises stats, and fires a number of
 * shots set by Speed that strip scales, may hit the core and may grab shards; afterwards the
 * beast's landing attacks are rerolled. Ending the turn resolves those attacks, checks whether the
 * fight is over, then refreshes the beast and opens the next player turn.
 */
using System.Collections.Generic;
using BeastBreaker.Resources;
using UnityEngine;
using Vo;
using UnityEngine.UI;
using System;

namespace BeastBreaker.Prototype {
    public class ProtoBeastViewController : MonoBehaviour {
		/// <summary>
		/// Amount of the cost stat that an ability needs and then spends.
		/// </summary>
		public const int kCostCount = 2;
		
		public ProtoBeastGenerator beastGenerator;
		public ProtoBeastView view { get; private set; }
		public ProtoBeast beast { get; private set; }
		
		public List<AbilityView> abilityButtons;
		
		public Button endTurnButton;
		public Button aimButton;
		
		Resource damage {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["Damage"].value;
			}
		}
		Resource speed {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["Speed"].value;
			}
		}
		Resource actions {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["Actions"].value;
			}
		}
		Resource health {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["Health"].value;
			}
		}
		Resource block {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["Block"].value;
			}
		}
		Resource aoe {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["AOE"].value;
			}
		}
		Resource stun {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["Stun"].value;
			}
		}
		Resource parry {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["Parry"].value;
			}
		}
		Resource pierce {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["Pierce"].value;
			}
		}
		Resource pickup {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["Pickup"].value;
			}
		}
		Resource money {
			get {
				return VoSingleton<ExpeditionProto>.I.stats["Shards"].value;
			}
		}

		void Awake() {
			view = GetComponent<ProtoBeastView>();
		}
		
		public void LoadBeast(BeastData data, int difficulty) {
			beast = beastGenerator.GenerateBeast(data, difficulty);
			view.ShowBeast(beast);
			StartFight();
		}

		void StartFight() {
			LogInfo($"Encountered <b>{beast.name}</b> with the following tags:");
			foreach(var tagDef in beast.tags) {
				LogInfo($"<b>{tagDef.displayName}</b>: {tagDef.displayHint}");
			}
			LogInfo("");
			SetAimGoal(AimGoal.Safety);
			VoSingleton<ExpeditionProto>.I.StartFight();
			beast.StartFight();
			StartPlayerTurn(true);
		}
		
		/// <summary>
		/// Outcomes are checked in order, so the player fainting takes priority over a beast killed
		/// on the same turn. If none applies, nothing happens.
		/// </summary>
		void EndFight() {
			if(health.isEmpty) {
				LogError("<b><size=+5>You have fainted! Expedition Over.</size></b>");
				VoSingleton<ExpeditionProto>.I.ShowGameOver();
			}
			else if(beast.health.isEmpty) {
				LogSuccess($"<b>~~ You defeated the {beast.name}! Claim your reward. ~~</b>");
				VoSingleton<ExpeditionProto>.I.ShowRewards(beast);
			}
			else if(beast.flee.isEmpty) {
				LogError("<b><size=+5>The beast has fled towards a nearby village. You chase it down and have to end your expedition. Expedition Over.</size></b>");
				VoSingleton<ExpeditionProto>.I.ShowGameOver();
			}
		}
		
		///// player turn start -> end /////
		
		void StartPlayerTurn(bool isFirstTurn = false) {
			beast.StartPlayerTurn(isFirstTurn);
			actions.FillToMax();
			ShowTurnPrompt();
			endTurnButton.onClick.AddListener(OnEndTurn);
			aimButton.onClick.AddListener(OnChangeAim);
			foreach(var button in abilityButtons) {
				button.onClick += OnSelectAbility;
			}
		}
		
		void EndPlayerTurn() {
			endTurnButton.onClick.RemoveListener(OnEndTurn);
			aimButton.onClick.RemoveListener(OnChangeAim);
			foreach(var button in abilityButtons) {
				button.onClick -= OnSelectAbility;
			}
		}
		
		/// <summary>
		/// The checks come before any spending, so a refused ability costs nothing. The level is 1
		/// plus the combo stat, so combo 2 gives 3 points to each type stat. The cost is taken
		/// after the gains.
		/// </summary>
		void OnSelectAbility(AbilityDefinition abilityDef) {
			if(actions.isEmpty) {
				LogError("You are out of actions! Click the <b>Beast Turn</b> button.");
				return;
			}
			if(abilityDef.hasCost) {
				if((int)VoSingleton<ExpeditionProto>.I.stats[abilityDef.cost].value < kCostCount) {
					LogError($"You do not have enough <b>{abilityDef.cost}</b> to use <b>{abilityDef.name}</b>");
					return;
				}
			}
			actions.Lose(1);
			
			var lvl = 1;
			if(abilityDef.hasCombo) {
				lvl += (int)VoSingleton<ExpeditionProto>.I.stats[abilityDef.combo].value;
			}
			if(abilityDef.hasType1) {
				VoSingleton<ExpeditionProto>.I.stats[abilityDef.type1].value.Gain(lvl);
			}
			if(abilityDef.hasType2) {
				VoSingleton<ExpeditionProto>.I.stats[abilityDef.type2].value.Gain(lvl);
			}
			if(abilityDef.hasCost) {
				VoSingleton<ExpeditionProto>.I.stats[abilityDef.cost].value.Lose(kCostCount);
			}
			
			// Shots per ability come from Speed, doubled for CoveredInChambers, and the loop stops
			// early once either side has no health.
			int loops = (int)speed;
			if(beast.HasTag(BeastTag.CoveredInChambers)) {
				loops *= 2;
			}
			for(var i = 0; i < loops; i++) {
				if(beast.health.isEmpty || health.isEmpty) {
					break;
				}
				if((int)pierce > 0) {
					LogInfo("<b>~PIERCE!~</b>");
				}
				else {
					LogInfo("<b>~BOUNCE!~</b>");
				}
				// Each shot strips 1 plus AOE scales, limited to the scales left, so AOE 2 against
				// 2 scales strips 2. Removing scales first raises hitCoreChance for this same
				// shot.
				var scaleCount = Mathf.Min((int)beast.scaleCount, 1 + (int)aoe);
				if(scaleCount > 0) {
					beast.scaleCount.Lose(scaleCount);
					LogInfo($"  Removed <b>{scaleCount}</b> {(scaleCount > 1 ? "scales": "scale")}!");
					for(int j=0; j < scaleCount; j++) {
						if(beast.HasTag(BeastTag.ScalesThatDamage) && UnityEngine.Random.value <= 0.1f) {
							DamagePlayer(1, "Scale hit back");
						}
					}
				}
				// Pierce forces a core hit and loses one point per shot at the end of the loop.
				// Each core hit lowers the Damage stat by 1, but never below 1.
				if(UnityEngine.Random.value <= beast.hitCoreChance || (int)pierce > 0) {
					beast.health.Lose((int)damage);
					LogSuccess($"  <b>Hit core!</b> Dealt <b>{damage.amount}</b> damage! ({beast.health.amount} health remaining)");
					if(damage.amount > 1) {
						damage.Lose(1);
					}
					if(beast.HasTag(BeastTag.CoresThatDamage) && UnityEngine.Random.value <= 0.1f) {
						DamagePlayer(1, "Core hit back");
					}
					// Stun moves one beast attack slot into stunAttackCount, and ResolveBeastTurn
					// gives those slots back after the beast's turn.
					if((int)stun > 0 && beast.attackCount.max > 0) {
						stun.Lose(1);
						beast.attackCount.LoseMax(1, ResourceMaxBehaviour.NoChange);
						beast.stunAttackCount.Gain(1);
						LogSuccess("  <b>Stun!</b> Removed one attack.");
					}
				}
				else if(beast.HasTag(BeastTag.ShootsBullets) && UnityEngine.Random.value <= 0.1f) {
					DamagePlayer(1, "Hit a bullet");
				}
				
				// pickup money
				if((int)beast.moneyOnGround > 0 && UnityEngine.Random.value <= beast.pickupMoneyChance) {
					var amnt = Mathf.Min((int)pickup, (int)beast.moneyOnGround);
					beast.moneyOnGround.Lose(amnt);
					money.Gain(amnt);
					LogSuccess($"  Grabbed <b>{amnt}</b> shards!");
				}
				
				if((int)pierce > 0) {
					pierce.Lose(1);
				}
			}
			
			if(health.isEmpty || beast.health.isEmpty) {
				EndPlayerTurn();
				EndFight();
			}
			else {
				// auto-resolve beast defense
				beast.attackCount.LoseAll();
				for(int i=0; i<beast.attackCount.max; i++) {
					if(UnityEngine.Random.value > beast.avoidAttackChance) {
						beast.attackCount.Gain(1);
					}
				}
				ShowTurnPrompt();
			}
		}

		void ShowTurnPrompt() {
			if((int)beast.attackCount > 0) {
				LogPrompt($"Your turn. You are threatened by <b>{beast.attackCount.amount}</b> attack zones for <b>{beast.attackDamage.amount}</b> damage each.");
			}
			else {
				LogPrompt($"Your turn. You are <b>SAFE</b>.");
			}
		}

		/// <summary>
		/// Cycles Safety, Danger, Money, then back to Safety.
		/// </summary>
		void OnChangeAim() {
			switch(VoSingleton<ExpeditionProto>.I.aimGoal) {
				case AimGoal.Safety:
					SetAimGoal(AimGoal.Danger);
					break;
				case AimGoal.Danger:
					SetAimGoal(AimGoal.Money);
					break;
				case AimGoal.Money:
					SetAimGoal(AimGoal.Safety);
					break;
			}
		}

		void SetAimGoal(AimGoal aimGoal) {
			VoSingleton<ExpeditionProto>.I.aimGoal = aimGoal;
			view.SetAimGoal(aimGoal);
		}
		
		void OnEndTurn() {
			EndPlayerTurn();
			ResolveBeastTurn();
		}
		
		///// beast turn start -> maybe ends fight -> player turn /////
		
		void DamagePlayer(int attackAmnt, string attackName) {
			// Block absorbs damage first and is spent, so block 1 against 3 damage leaves block 0
			// and costs 2 health. The blocked message shows only when some block remains and the
			// hit was fully absorbed.
			var blockChange = Mathf.Min((int)block, attackAmnt);
			attackAmnt -= blockChange;
			block.Lose(blockChange);
			if((int)block > 0 && attackAmnt == 0) {
				LogDamage($"{attackName} <b>blocked!</b>");
			}
			else {
				LogDamage($"{attackName}! You lose <b>{attackAmnt}</b> health.");
				health.Lose(attackAmnt);
			}
		}

		void ResolveBeastTurn() {
			// beast attacks
			if((int)beast.attackCount > 0) {
				// The loop bound is reread on each pass, and parry damage on each attack can end
				// the loop once the beast has no health.
				for(var i=0; i < (int)beast.attackCount; i++) {
					if(beast.health.isEmpty) break;
					DamagePlayer((int)beast.attackDamage, $"Beast Attack {i+1}");
					if((int)parry > 0) {
						LogSuccess($"Parry! Dealt <b>{parry.amount}</b> damage!");
						beast.health.Lose((int)parry);
					}
				}
			}
			else {
				LogSuccess($"Beast misses!");
			}
			
			if(health.isEmpty || beast.health.isEmpty || beast.flee.isEmpty) {
				EndFight();
			}
			else {
				// restore scales
				beast.scaleCount.FillToMax();
				// return stunned attack count
				beast.attackCount.GainMax((int)beast.stunAttackCount, ResourceMaxBehaviour.NoChange);
				beast.stunAttackCount.LoseAll();
				// reset attack zones
				beast.attackCount.FillToMax();
				// reduce flee turns remaining
				beast.flee.Lose(1);
				
				StartPlayerTurn();
			}
		}
		
		/// <summary>
		/// The log helpers wrap text in rich-text color tags for the event log.
		/// </summary>
		void LogInfo(string text) {
			VoSingleton<EventLog>.I.Log(text);
		}

		void LogPrompt(string text) {
			VoSingleton<EventLog>.I.Log("<color=yellow>" + text + "</color>");
		}

		void LogError(string text) {
			VoSingleton<EventLog>.I.Log("<color=red>" + text + "</color>");
		}
		
		void LogSuccess(string text) {
			VoSingleton<EventLog>.I.Log("<color=green>" + text + "</color>");
		}

		void LogDamage(string text) {
			VoSingleton<EventLog>.I.Log("<color=orange>" + text + "</color>");
		}

		void LogMoney(string text) {
		}
		
    }
}
