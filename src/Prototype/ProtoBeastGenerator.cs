/*
 * Builds a ProtoBeast from BeastData and a difficulty by drawing that many tags from a shuffled
 * deck and rolling the five base stats between inspector minimums and maximums. The deck is
 * created in Awake, so Awake must run before GenerateBeast. Difficulty adds each stat's Add value
 * once for every level above 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BeastBreaker.Resources;

namespace BeastBreaker.Prototype {
	public class ProtoBeastGenerator : MonoBehaviour {
		[Header("Base Stats")]
		public int healthMin;
		public int healthMax;
		public int healthAdd;
		public int scalesMin;
		public int scalesMax;
		public int scalesAdd;
		public int fleeMin;
		public int fleeMax;
		public int fleeAdd;
		public int attackCountMin;
		public int attackCountMax;
		public int attackCountAdd;
		public int attackDamageMin;
		public int attackDamageMax;
		public int attackDamageAdd;
		
		[Header("Tags")]
		public List<BeastTagData> tags;
		public VoDeck<BeastTagData> tagDeck { get; private set; }

		private void Awake() {
			tagDeck = new VoDeck<BeastTagData>(1);
			foreach(var tagData in tags) {
				tagDeck.Add(tagData, 1);
			}
			tagDeck.Shuffle();
		}
		
		public ProtoBeast GenerateBeast(BeastData data, int difficulty) {
			var beast = new ProtoBeast();
			beast.name = data.name;
			beast.type = data.type.ToString();
			
			// Add tags
			for(var i=0; i<difficulty; i++) {
				beast.tags.Add(tagDeck.Draw());
			}
			
			// Spread the min/max on all the stats evenly
			int count = 5;
			var rolls = new float[count];
			var min = float.MaxValue;
			var max = float.MinValue;
			for(var i=0;i<count;i++) {
				rolls[i] = UnityEngine.Random.value;
				min = Mathf.Min(min, rolls[i]);
				max = Mathf.Max(max, rolls[i]);
			}
			var spread = new float[count];
			for(var i=0;i<count;i++) {
				spread[i] = Vo.VoHelp.Delerp(min, max, rolls[i]);
			}
			// Apply min/max ranges
			var health = Mathf.RoundToInt(Mathf.Lerp(healthMin, healthMax, spread[0]));
			health += healthAdd*(difficulty-1);
			beast.health = new Resource(health, health);
			var scales = Mathf.RoundToInt(Mathf.Lerp(scalesMin, scalesMax, spread[1]));
			scales += scalesAdd*(difficulty-1);
			beast.scaleCount = new Resource(scales, scales);
			var flee = Mathf.RoundToInt(Mathf.Lerp(fleeMin, fleeMax, spread[2]));
			flee += fleeAdd*(difficulty-1);
			// Difficulty 4 is the level used for the boss, which gets two extra flee turns.
			if(difficulty == 4) {
				flee += 2;
			}
			beast.flee = new Resource(flee, flee, true);	
			var atks = Mathf.RoundToInt(Mathf.Lerp(attackCountMin, attackCountMax, spread[3]));
			atks += attackCountAdd*(difficulty-1);
			beast.attackCount = new Resource(atks, atks);
			var atk = Mathf.RoundToInt(Mathf.Lerp(attackDamageMin, attackDamageMax, spread[4]));
			atk += attackDamageAdd*(difficulty-1);
			beast.attackDamage = new Resource(atk);
			beast.moneyOnGround = new Resource(0);
			beast.stunAttackCount = new Resource(0);
			return beast;
		}
	}
}
