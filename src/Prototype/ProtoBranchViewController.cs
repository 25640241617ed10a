/*
 * Builds the branch choices between fights and routes the chosen one to the expedition: a calm
 * pair of Rest and Shop, two beast options, or a single boss. Beast choices come from a shuffled
 * deck of the expedition's beasts that is made on the first ShowBeasts call, so ShowBoss needs
 * ShowBeasts to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BeastBreaker.Prototype {
	public class ProtoBranchViewController : MonoBehaviour {
		public ProtoBranchView view { get; private set; }
		/// <summary>
		/// Each ShowBeasts call takes the next entry and then advances, giving difficulties 1, 2,
		/// 2, 3, 2, 2 over the first six calls; both offered beasts share it.
		/// </summary>
		private int[] difficultyRamp = new [] { 1, 2, 2, 3, 2, 2 };
		VoDeck<BeastData> beastDeck;
		int difficultyIndex;
		
		private void Awake() {
			view = GetComponent<ProtoBranchView>();
		}

		private void OnEnable() {
			view.onChoice += OnSelectChoice;
		}

		private void OnDisable() {
			view.onChoice -= OnSelectChoice;
		}
		
		public void ShowCalm() {
			VoSingleton<EventLog>.I.Log("You find a moment of calm. There are no beasts here. What will you do?");
			var choices = new List<BranchChoice>();
			var c = new BranchChoice();
			c.otherOption = "Rest";
			choices.Add(c);
			var c2 = new BranchChoice();
			c2.otherOption = "Shop";
			choices.Add(c2);
			view.ShowChoices(choices);
		}
		
		public void ShowBeasts() {
			VoSingleton<EventLog>.I.Log("You spot two beasts in the distance. Which will you confront?");
			if(beastDeck == null) {
				beastDeck = new VoDeck<BeastData>(2);
				foreach(var beastData in VoSingleton<ExpeditionProto>.I.beasts) {
					beastDeck.Add(beastData, 1);
				}
				beastDeck.Shuffle();
			}
			
			var choices = new List<BranchChoice>();
			for(var i=0; i<2; i++) {
				var c = new BranchChoice();
				c.beast = beastDeck.Draw();
				c.beastDifficulty = difficultyRamp[difficultyIndex];
				choices.Add(c);
			}
			view.ShowChoices(choices);
			difficultyIndex++;
		}

		public void ShowBoss() {
			VoSingleton<EventLog>.I.Log("There is <b>ONE FINAL BEAST</b> standing in your way.");
			
			var choices = new List<BranchChoice>();
			var c = new BranchChoice();
			c.beast = beastDeck.Draw();
			// Difficulty 4 also earns the beast two extra flee turns in the generator.
			c.beastDifficulty = 4;
			choices.Add(c);
			view.ShowChoices(choices);
		}

		/// <summary>
		/// A beast takes precedence over otherOption, which is matched by its exact text.
		/// </summary>
		void OnSelectChoice(BranchChoice choice) {
			if(choice.beast != null) {
				VoSingleton<ExpeditionProto>.I.FightBeast(choice.beast, choice.beastDifficulty);
			}
			else if(choice.otherOption == "Rest") {
				VoSingleton<ExpeditionProto>.I.GoResting();
			}
			else if(choice.otherOption == "Shop") {
				VoSingleton<ExpeditionProto>.I.GoShopping();
			}
			else {
				VoSingleton<EventLog>.I.Log("<color=red>INVALID CHOICE</color>");
			}
		}
	}
}
