/*
 * Shows the shop's potion and ability offers as pooled views with a price label on each, and
 * reports clicks upward through onPotionChoice, onAbilityChoice and onFinish. Each Show call keeps
 * its list of choices, so a clicked view's definition can be mapped back to the choice that
 * carries the price. Remove calls despawn one bought view, while Hide calls unhook every view and
 * return the whole pool.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine.UI;
using Vo;

using BeastBreaker.Resources;

namespace BeastBreaker.Prototype
{
    public class ProtoShopView : MonoBehaviour
    {
        public Action<AbilityChoice> onAbilityChoice;
        public Action<PotionChoice> onPotionChoice;
        public Action onFinish;

        public PrefabPool potionPool;
        public PrefabPool abilityPool;

        public Button finishButton;

        /// <summary>
        /// Spawned views and the choices they came from; both stay null until the matching Show
        /// call.
        /// </summary>
        List<PotionView> potionButtons;
        List<AbilityView> abilityButtons;

        List<PotionChoice> potionChoices;
        List<AbilityChoice> abilityChoices;


        void OnEnable ()
        {
            finishButton.onClick.AddListener(OnClickFinish);
        }

        void OnDisable ()
        {
            finishButton.onClick.RemoveListener(OnClickFinish);
        }


        //--------------------------
        // Potions
        //--------------------------

        public void ShowPotions (List<PotionChoice> choices)
        {
            // Re-showing first unhooks and despawns the old views, so no view ends up subscribed
            // twice.
            if (potionButtons != null)
            {
                HidePotions();
            }

            potionChoices = choices;

            potionButtons = new List<PotionView>();
            foreach (PotionChoice c in choices)
            {
                PotionView v = potionPool.Spawn<PotionView>();
                v.SetPotion(c.potion);
                // Label text, e.g. a price of 5 reads as "5 Shards".
                v.priceField.text = string.Format("{0} Shards", c.price);

                v.onClick += OnClickPotion;

                potionButtons.Add(v);
            }
        }

        public void HidePotions ()
        {
            // Returns early before any potions were shown, so this can be called at any time.
            if (potionButtons == null) { return; }

            foreach (PotionView b in potionButtons)
            {
                b.onClick -= OnClickPotion;
            }
            potionPool.DespawnAll();
        }

        /// <summary>
        /// Despawns the first view showing this definition; the view stays in potionButtons.
        /// </summary>
        public void RemovePotion (PotionDefinition potion)
        {
            PotionView b = potionButtons.FirstOrDefault(v => v.potion == potion);
            potionPool.Despawn<PotionView>(b);
        }


        //--------------------------
        // Abilities
        //--------------------------

        public void ShowAbilities (List<AbilityChoice> choices)
        {
            if (abilityButtons != null)
            {
                HideAbilities();
            }

            abilityChoices = choices;

            abilityButtons = new List<AbilityView>();
            foreach (AbilityChoice a in choices)
            {
                AbilityView v = abilityPool.Spawn<AbilityView>();
                v.SetAbility(a.ability);
                v.priceField.text = string.Format("{0} Shards", a.price);

                v.onClick += OnClickAbility;

                abilityButtons.Add(v);
            }
        }


        public void HideAbilities ()
        {
            if (abilityButtons == null) return;

            foreach (AbilityView v in abilityButtons)
            {
                v.onClick -= OnClickAbility;
            }
            abilityPool.DespawnAll();
        }


        /// <summary>
        /// Despawns the first view showing this ability; the view stays in abilityButtons.
        /// </summary>
        public void RemoveAbility (AbilityDefinition ability)
        {
            AbilityView b = abilityButtons.FirstOrDefault(v => v.ability == ability);
            abilityPool.Despawn<AbilityView>(b);
        }


        //--------------------------
        // Callbacks
        //--------------------------

        void OnClickPotion (PotionDefinition potion)
        {
            // Maps the clicked definition back to its choice by first match, so when the same
            // potion is offered twice the first choice's price is the one passed on.
            onPotionChoice?.Invoke(potionChoices.FirstOrDefault(c => c.potion == potion));
        }

        void OnClickAbility (AbilityDefinition ability)
        {
            // Same lookup as for potions: the first choice holding this ability supplies the
            // price.
            onAbilityChoice?.Invoke(abilityChoices.FirstOrDefault(c => c.ability == ability));
        }


        void OnClickFinish ()
        {
            onFinish?.Invoke();
        }


    }

    /// <summary>
    /// A potion offer with its price in Shards, as shown on its label.
    /// </summary>
    public class PotionChoice
    {
        public PotionDefinition potion;
        public int price;
    }

    /// <summary>
    /// An ability offer with its price in Shards.
    /// </summary>
    public class AbilityChoice
    {
        public AbilityDefinition ability;
        public int price;
    }
}
