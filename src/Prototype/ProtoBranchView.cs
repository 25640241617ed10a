/*
 * Shows one pooled button per BranchChoice and forwards a clicked choice through onChoice.
 * ShowChoices clears any earlier buttons first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BeastBreaker.Prototype {
	public class BranchChoice {
		public string otherOption;
		public BeastData beast;
		public int beastDifficulty;
	}
	
	public class ProtoBranchView : MonoBehaviour {
		public Action<BranchChoice> onChoice;
		public PrefabPool branchPool;
		List<BranchButtonView> buttons;
		
		public void ShowChoices(List<BranchChoice> choices) {
			if(buttons != null) {
				HideChoices();
			}
			buttons = new List<BranchButtonView>();
			foreach(var choice in choices) {
				var btn = branchPool.Spawn<BranchButtonView>();
				btn.ShowChoice(choice);
				btn.onClick += OnClickChoice;
				buttons.Add(btn);
			}
		}
		
		/// <summary>
		/// Handlers are detached before the pool despawns its buttons, so reused buttons do not
		/// keep calling this view.
		/// </summary>
		public void HideChoices() {
			if(buttons == null) {
				return;
			}
			foreach(var btn in buttons) {
				btn.onClick -= OnClickChoice;
			}
			branchPool.DespawnAll();
		}
		
		public void OnClickChoice(BranchChoice choice) {
			onChoice?.Invoke(choice);
		}
	}
}
