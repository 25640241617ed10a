/*
 * Binds a ProtoBeast's resources to label views, fills the tag list from a pool, and shows the aim
 * goal text that the controller sets.
 */
using BeastBreaker.Resources;
using UnityEngine;
using TMPro;

namespace BeastBreaker.Prototype {
	public class ProtoBeastView : MonoBehaviour {
		public TMP_Text nameField;
		public ResourceLabelView healthView;
		public ResourceLabelView scalesView;
		public ResourceLabelView fleeView;
		public ResourceLabelView attackCountView;
		public ResourceLabelView attackDamageView;
		public ResourceLabelView moneyView;
		public ResourceLabelView attackCountView2;
		public ResourceLabelView stunAttackCount;
		public TMP_Text coreChanceField;
		public TMP_Text attackChanceField;
		public TMP_Text moneyChanceField;
		public TMP_Text aimGoalField;
		public PrefabPool tagPool;
		
		public ProtoBeast beast { get; private set; }
		
		
		public void ShowBeast(ProtoBeast beast) {
			this.beast = beast;
			nameField.text = beast.name + " (" + beast.type + ")";
			healthView.SetResource(beast.health);
			scalesView.SetResource(beast.scaleCount);
			fleeView.SetResource(beast.flee);
			attackCountView.SetResource(beast.attackCount);
			attackCountView2.SetResource(beast.attackCount);
			attackDamageView.SetResource(beast.attackDamage);
			moneyView.SetResource(beast.moneyOnGround);
			stunAttackCount.SetResource(beast.stunAttackCount);
			// Pooled tag views are despawned first, so showing another beast replaces the old
			// tags.
			tagPool.DespawnAll();
			foreach(var tagData in beast.tags) {
				var tagView = tagPool.Spawn<ProtoBeastTagView>();
				tagView.ShowTag(tagData);
			}
		}


		/// <summary>
		/// The chances are recomputed every frame because they depend on expedition stats and the
		/// aim goal, which this view does not subscribe to. Nothing is written until ShowBeast sets
		/// a beast.
		/// </summary>
		private void Update() {
			if(beast == null) return;
			coreChanceField.text = $"{Mathf.RoundToInt(beast.hitCoreChance * 100)}%";
			attackChanceField.text = $"{Mathf.RoundToInt(beast.avoidAttackChance * 100)}%";
			moneyChanceField.text = $"{Mathf.RoundToInt(beast.pickupMoneyChance * 100)}%";
		}

		public void SetAimGoal(AimGoal aimGoal) {
			aimGoalField.text = $"Aiming for {aimGoal}";
		}
	}
}
