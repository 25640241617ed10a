/*
 * Runs the prototype shop. ShowChoices builds rarity-weighted decks once, draws three potion
 * offers and up to three ability offers priced by rarity, and hands them to the ProtoShopView on
 * the same GameObject. The view's callbacks come back here to check the Shards balance, place a
 * potion in the first empty of three slots or equip an ability, charge the price and remove the
 * bought offer, and OnFinish moves on to the next event. The decks persist on this component
 * across visits, and all player state lives on the ExpeditionProto singleton.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using BeastBreaker.Resources;

namespace BeastBreaker.Prototype
{
    public class ProtoShopViewController : MonoBehaviour
    {

        public ProtoShopView view { get; private set; }


        /// <summary>
        /// Prices in Shards per rarity, read only when offers are generated, so a change affects
        /// the next ShowChoices.
        /// </summary>
        public int commonPotionCost = 5;
        public int uncommonPotionCost = 15;
        public int rarePotionCost = 15;

        public int commonAbilityCost = 15;
        public int uncommonAbilityCost = 20;
        public int rareAbilityCost = 25;


        /// <summary>
        /// The expedition's Shards stat; compared with int prices and spent through Lose.
        /// </summary>
        public Resource money
        {
            get { return VoSingleton<ExpeditionProto>.I.stats["Shards"].value;  }
        }

        /// <summary>
        /// Built on the first ShowChoices and kept afterwards, so later visits keep drawing from
        /// the same decks.
        /// </summary>
        VoDeck<PotionDefinition> potionDeck;
        VoDeck<AbilityDefinition> abilityDeck;


        void Awake ()
        {
            view = GetComponent<ProtoShopView>();
        }

        void OnEnable ()
        {
            view.onAbilityChoice += OnSelectAbility;
            view.onPotionChoice += OnSelectPotion;
            view.onFinish += OnFinish;
        }

        void OnDisable ()
        {
            view.onAbilityChoice -= OnSelectAbility;
            view.onPotionChoice -= OnSelectPotion;
            view.onFinish -= OnFinish;
        }


        //--------------------------
        // Public
        //--------------------------

        public void ShowChoices ()
        {
            VoSingleton<EventLog>.I.Log("Frogbert has set up a small shop here.");

            if (potionDeck == null)
            {
                potionDeck = new VoDeck<PotionDefinition>(1);
                foreach (PotionDefinition p in VoSingleton<ExpeditionProto>.I.potionDefs)
                {
                    // Each definition is added once per step of its rarity's numeric value, e.g. a
                    // value of 3 gives three copies and 0 gives none, so higher values are drawn
                    // more often.
                    for (int i = 0; i < (int)p.rarity; ++i)
                    {
                        potionDeck.Add(p, 1);
                    }
                }
                potionDeck.Shuffle();
            }

            if (abilityDeck == null)
            {
                abilityDeck = new VoDeck<AbilityDefinition>(1);
                foreach (AbilityDefinition a in VoSingleton<ExpeditionProto>.I.abilityDefs)
                {
                    for (int i = 0; i < (int)a.rarity; ++i)
                    {
                        abilityDeck.Add(a, 1);
                    }
                }
                abilityDeck.Shuffle();
            }

            var potionChoices = new List<PotionChoice>();
            var abilityChoices = new List<AbilityChoice>();

            // Generate choice of potions
            for (int i = 0; i < 3; ++i)
            {
                PotionChoice c = new PotionChoice();

                c.potion = potionDeck.Draw();
                // A rarity outside these three cases leaves the price at the int default of 0.
                switch (c.potion.rarity)
                {
                    case Rarity.Common:
                        c.price = commonPotionCost;
                        break;
                    case Rarity.Uncommon:
                        c.price = uncommonPotionCost;
                        break;
                    case Rarity.Rare:
                        c.price = rarePotionCost;
                        break;
                }
                potionChoices.Add(c);
            }

            // Generate choice of abilities
            for (int i = 0; i < 3; ++i)
            {
                // With every ability in the deck owned, no further ability is offered.
                if (!VoSingleton<ExpeditionProto>.I.abilityDefs.Any(a => (int)a.rarity > 0 && !VoSingleton<ExpeditionProto>.I.HasAbility(a)))
                {
                    break;
                }
                AbilityChoice c = new AbilityChoice();

                c.ability = abilityDeck.Draw();
                // Redraws until it finds an ability the player lacks.
                while (VoSingleton<ExpeditionProto>.I.HasAbility(c.ability))
                {
                    c.ability = abilityDeck.Draw();
                }
                switch (c.ability.rarity)
                {
                    case Rarity.Common:
                        c.price = commonAbilityCost;
                        break;
                    case Rarity.Uncommon:
                        c.price = uncommonAbilityCost;
                        break;
                    case Rarity.Rare:
                        c.price = rareAbilityCost;
                        break;
                }
                abilityChoices.Add(c);
            }

            // Show them
            view.ShowPotions(potionChoices);
            view.ShowAbilities(abilityChoices);
        }


        //--------------------------
        // Potion Shop
        //--------------------------

        void OnSelectPotion (PotionChoice choice)
        {
            // The purchase only goes ahead when the balance covers the price, e.g. 5 Shards is
            // enough for a price of 5.
            if (money >= choice.price)
            {
                int index = -1;
                // Scans the first three potion slots in order; index stays -1 when all three are
                // full.
                for (int i = 0; i < 3; ++i)
                {
                    if (VoSingleton<ExpeditionProto>.I.potions[i] == null)
                    {
                        index = i;
                        break;
                    }
                }

                if (index != -1) // Found an open slot
                {
                    VoSingleton<ExpeditionProto>.I.potions[index] = choice.potion;
                    // The slot data and its on-screen potion view share the same index, so both
                    // are updated together.
                    VoSingleton<ExpeditionProto>.I.potionViews[index].SetPotion(choice.potion);
                    money.Lose(choice.price);
                    // Takes the bought offer off the shop screen after the Shards are spent.
                    view.RemovePotion(choice.potion);

                    VoSingleton<EventLog>.I.Log("Purchased <b>" + choice.potion.name + "</b>!");
                }
                else // No room
                {
                    VoSingleton<EventLog>.I.Log(
                        "<color=red>You have no room for <b>" + choice.potion.name + "</b></color>"
                    );
                }
            }
            else // Too poor
            {
                VoSingleton<EventLog>.I.Log(
                    "<color=red>You cannot afford <b>" + choice.potion.name + "</b></color>"
                );
            }
        }


        //--------------------------
        // Ability Shop
        //--------------------------

        void OnSelectAbility (AbilityChoice choice)
        {
            if (money >= choice.price)
            {
                // Ownership was filtered when the offer was drawn, so buying only needs the
                // balance check.
                VoSingleton<ExpeditionProto>.I.Equip(choice.ability.component, choice.ability);
                money.Lose(choice.price);
                view.RemoveAbility(choice.ability);

                VoSingleton<EventLog>.I.Log("Purchased <b>" + choice.ability.name + "</b>!");
            }
            else // Too poor
            {
                VoSingleton<EventLog>.I.Log(
                    "<color=red>You cannot afford <b>" + choice.ability.name + "</b></color>"
                );
            }

        }


        //--------------------------
        // Leave shop
        //--------------------------

        void OnFinish ()
        {
            VoSingleton<ExpeditionProto>.I.GotoNextEvent();
        }

    }
}
