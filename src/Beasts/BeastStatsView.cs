/*
 * Fills a stats panel for a beast and supports revealing its information piecemeal. SetBeastStats
 * stores the stats, shows the beast's name, and spawns one placeholder modifier row per modifier;
 * it then either reveals everything or shows the unknown element and unknown markers on every stat
 * view. The Reveal methods read the stored stats, so SetBeastStats must be called first, after
 * which they can uncover the element, the stats or single modifiers.
 */
using BeastBreaker.Resources;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace BeastBreaker.Beasts
{
    public class BeastStatsView : MonoBehaviour
    {
        public BeastStats       stats { get; private set; }

        [Header("Elements")]
        public TMP_Text              nameField;
        public BeastElementView      elementView;
        public ResourceView          levelView;
        public ResourceView          aggView;
        public ResourceView          strView;
        public ResourceView          defView;
        public PrefabPool            modifierPool;

        public BeastElement unknownElement;
        
        public void	SetBeastStats(BeastStats stats, Beast beast, bool revealAll = true)
        {
            this.stats = stats;

	        nameField.text = beast.displayName;
	        
	        if (modifierPool != null)
	        {
		        // Rows from any earlier beast are despawned first, so the row count matches this
		        // beast's modifier count.
		        modifierPool.DespawnAll();

		        foreach (BeastModifier modifier in stats.modifiers)
		        {
			        BeastModifierView modifierView = modifierPool.Spawn<BeastModifierView>();
			        modifierView.DisplayUnknown();
		        }
	        }

	        if (revealAll)
	        {
		        RevealAll();
	        }
	        else
	        {
		        elementView.SetElement(unknownElement);
		        levelView.DisplayUnknown();
		        aggView.DisplayUnknown();
		        strView.DisplayUnknown();
		        defView.DisplayUnknown();
	        }
        }

        public void RevealAll()
        {
	        RevealElement();
	        RevealStats();
	        
	        if (modifierPool != null)
	        {
		        List<BeastModifierView> modifierViews = modifierPool.GetAll<BeastModifierView>();
		        // Row i is assumed to belong to modifier i, which holds when the pool contains
		        // exactly the rows spawned by SetBeastStats.
		        for (int i = 0; i < stats.modifiers.Count; i++)
		        {
			        modifierViews[i].SetModifier(stats.modifiers[i]);
		        }
	        }
        }

        public void RevealElement()
        {
	        elementView.SetElement(stats.element);
        }

        public void RevealStats()
        {
	        levelView.SetResource(stats.level);
	        aggView.SetResource(stats.aggro);
	        strView.SetResource(stats.strength);
	        defView.SetResource(stats.defense);
        }

        public void RevealModifier(int index)
        {
	        // Needs a modifier pool and an index below the modifier count.
	        List<BeastModifierView> modifierViews = modifierPool.GetAll<BeastModifierView>();
			modifierViews[index].SetModifier(stats.modifiers[index]);
        }
    }
}
