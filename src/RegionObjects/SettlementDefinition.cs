/*
 * Runs the settlement's crafting menus as a chain of promise-based choices. The base menu leads to
 * the essence shop or the item shop, and every purchase, cost error or Back returns to the base
 * menu until Close resolves. Purchases spend the region's food: an essence replaces the single
 * current essence with a strength of 1 or 2, and an item fills the first empty slot of three. Each
 * option's closure captures the values it needs at the moment the menu is built.
 */
using System.Collections.Generic;
using RSG;

namespace BeastBreaker.RegionObjects
{
    public class SettlementDefinition : RegionObjectDefinition
    {
      
    }
    
    public class Settlement : RegionObject
    {
        public new SettlementDefinition def => definition as SettlementDefinition;

        public Settlement(RegionObjectDefinition definition) : base(definition)
        {
            
        }

        public override IPromise OnAvatarEnter(Region region)
        {
            base.OnAvatarEnter(region);
            
            return ShowBaseShop(region);
        }

        IPromise ShowBaseShop(Region region)
        {
            var choice = new RegionChoice($"Settlement");
                
            choice.AddOption("Craft Essence", () => ShowEssenceShop(region));
                
            choice.AddOption("Craft Items", () => ShowItemShop(region));
                
            // Close is the only option that ends the menu chain with a resolved promise.
            choice.AddOption("Close", () => Promise.Resolved());   

            return VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice);
        }

        IPromise ShowEssenceShop(Region region)
        {
            var choice = new RegionChoice($"Craft Essence");

            // Each loop pass has its own essenceType and block-scoped cost, so every option's
            // closure keeps the values of its own pass.
            foreach (var essenceType in new List<RegionStats.EssenceType>
                     {
                         RegionStats.EssenceType.Explosive, RegionStats.EssenceType.Poison, RegionStats.EssenceType.Acid
                     })
            {
                { 
                    var cost = 2;

                    choice.AddOption($"{essenceType} ({cost} materials)", () =>
                    {
                        // With food at 4, a plain essence leaves 2, while a strong one costing 5
                        // leads to the cost error instead.
                        if (region.stats.food >= cost)
                        {
                            region.stats.food.Lose(cost);
                            // Buying overwrites whatever essence and strength were held, so only
                            // one essence is kept.
                            region.stats.essence = essenceType;
                            region.stats.essenceStrength = 1;
                    
                            region.stats.onUpdateItems?.Invoke();
                        
                            // Returning to the base menu chains the next choice onto this option's
                            // promise, so the menu stays open until Close.
                            return ShowBaseShop(region);
                        }
                        else
                        {
                            return ShowCostError(region);
                        }
                    });
                }
            }
            
            foreach (var essenceType in new List<RegionStats.EssenceType>
                     {
                         RegionStats.EssenceType.Explosive, RegionStats.EssenceType.Poison, RegionStats.EssenceType.Acid
                     })
            {
                { 
                    // Strong essences differ only in their cost of 5 and their strength of 2.
                    var cost = 5;
                    
                    choice.AddOption($"Strong {essenceType} ({cost} materials)", () =>
                    {
                        if (region.stats.food >= cost)
                        {
                            region.stats.food.Lose(cost);
                            region.stats.essence = essenceType;
                            region.stats.essenceStrength = 2;
                    
                            region.stats.onUpdateItems?.Invoke();
                        
                            return ShowBaseShop(region);
                        }
                        else
                        {
                            return ShowCostError(region);
                        }
                    });
                }
            }
            
            choice.AddOption($"Back", () => ShowBaseShop(region));
            
            return VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice);
        }
        
        IPromise ShowItemShop(Region region)
        {
            // A value of -1 means every one of the first three item slots is taken.
            int emptyItemIndex = -1;
            // Only slots 0 to 2 are scanned, and the first empty one wins.
            for (int i = 0; i < 3; i++)
            {
                if (region.stats.items[i] == RegionStats.EquipmentType.None)
                {
                    emptyItemIndex = i;
                    break;
                }
            }

            if (emptyItemIndex != -1)
            {
                var choice = new RegionChoice($"Craft Items");
                
                foreach (var equipmentType in new List<RegionStats.EquipmentType>
                         {
                             RegionStats.EquipmentType.Damage, RegionStats.EquipmentType.Stun, RegionStats.EquipmentType.Slow,
                             RegionStats.EquipmentType.Burn, RegionStats.EquipmentType.Scar, RegionStats.EquipmentType.Weaken,
                             RegionStats.EquipmentType.Anger
                         })
                {
                    { 
                        var cost = (equipmentType == RegionStats.EquipmentType.Damage) ? 1 : 2;

                        choice.AddOption($"{equipmentType} Item ({cost} materials)", () =>
                        {
                            if (region.stats.food >= cost)
                            {
                                region.stats.food.Lose(cost);
                                // The slot was chosen when this menu was built. After each
                                // purchase the flow returns to the base menu, so the next item
                                // menu scans the slots again.
                                region.stats.items[emptyItemIndex] = equipmentType;

                                region.stats.onUpdateItems?.Invoke();

                                return ShowBaseShop(region);
                            }
                            else
                            {
                                return ShowCostError(region);
                            }
                        });
                    }
                }

                choice.AddOption("Back", () => ShowBaseShop(region));
                return VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice);
            } else {
                // With all three slots full, only Back is offered.
                var choice = new RegionChoice($"You cannot carry more items!");
                
                choice.AddOption($"Back", () => ShowBaseShop(region));
            
                return VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice);
            }
        }

        /// <summary>
        /// Shown for any option that can't be afforded; OK goes back to the base menu, not to the
        /// shop the player was in.
        /// </summary>
        IPromise ShowCostError(Region region)
        {
            var choice = new RegionChoice($"You can't afford to craft that!");
            
            choice.AddOption($"OK", () => ShowBaseShop(region));

            return VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice);
        }
        
    }
}
