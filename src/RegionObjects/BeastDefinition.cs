/*
 * Drives the beast region object. After each avatar move it walks toward the closest crystal or
 * lure, or otherwise toward the settlement, one cell per queued reaction. Move picks the next cell
 * at once but defers the step to the ReactionTree, where the step destroys whatever stands there,
 * leaves tracks behind and queues another Move while speedLeftThisTurn is above zero. Eating a
 * crystal buffs the beast and ends the turn, and reaching the settlement ends the region with a
 * rejected promise. Meeting the avatar, from either side, goes through PromptFight.
 */
using BeastBreaker.Beasts;
using RSG;
using UnityEngine;

namespace BeastBreaker.RegionObjects
{
    public class BeastDefinition : RegionObjectDefinition
    {
        public RegionObjectDefinition crystalDef;
        public RegionObjectDefinition lureDef;
        public RegionObjectDefinition settlementDef;
        public RegionObjectDefinition tracksDef;
    
        [Header("Beast")]
        public int strengthPerCrystal = 5;
        
        public ShakeDefinition crystalShake;
        public ShakeDefinition stepShake;
    }
    
    public class Beast : RegionObject
    {
        public new BeastDefinition def => definition as BeastDefinition;

        /// <summary>
        /// The number of steps allowed per turn; it starts at 1 and rises through the Speed buff.
        /// </summary>
        public int speed { get; set; }

        /// <summary>
        /// Counts down across the chained Move calls of one turn and is reset from speed by
        /// PostAvatarMove.
        /// </summary>
        int speedLeftThisTurn;
        
        public Beast(RegionObjectDefinition definition) : base(definition)
        {
            speed = 1;
        }

        public override IPromise OnAvatarEnter(Region region)
        {
            base.OnAvatarEnter(region);
            
            // If the Avatar steps on a Beast, prompt fight.
            return PromptFight(region, true);
        }

        public IPromise PostAvatarMove(Region region)
        {
            // Resetting here gives each turn its full step budget; without it, the count left at 0
            // or below would stop the chain after one step.
            speedLeftThisTurn = speed;
            return Move(region);
        }

        IPromise Move(Region region)
        {
            // Captured before any step so that the tracks spawned by the deferred step land on the
            // cell the beast left.
            var startCoords = coords;

            // First, check to see if there's a crystal within range
            var nextObject = region.GetClosestObject(coords, def.crystalDef, def.lureDef);
            
            // If so, path towards it and take it.

            if (nextObject != null)
            {
                var path = region.GetPath(region.GetCell(coords), region.GetCell(nextObject.coords), def.settlementDef);
            
                // Index 1 is used as the next cell to enter, and the path is computed now, not
                // when the queued step runs.
                RegionCell nextCell = path[1];

                if (nextCell.coords == VoSingleton<RegionViewController>.I.avatarCoords)
                {
                    // Added before the step, so the fight prompt is queued ahead of the move onto
                    // the avatar's cell.
                    VoSingleton<ReactionTree>.I.Add(() => PromptFight(region, false), $"BeastDefinition: Stepping on Avatar");
                }
            
                VoSingleton<ReactionTree>.I.Add(() =>
                {
                    // Kept so its definition can still be checked after DestroyObject; any object
                    // in the cell is destroyed, not only a crystal or lure.
                    var destroyedObject = nextCell.regionObject;

                    if (nextCell.regionObject != null)
                    {
                        region.DestroyObject(nextCell.regionObject);
                        
                        if (destroyedObject.definition == def.crystalDef)
                        {
                            var crystal = destroyedObject as Crystal;
                            
                            VoSingleton<WorldCamera>.I.shaker.Shake(def.crystalShake);
                            
                            region.stats.crystals.Gain(1);
                            
                            GetBuffed(region, crystal.crystalIndex);
                            
                            // End move after capturing a crystal.
                            speedLeftThisTurn = 0;
                        }
                        
                    }
                    region.MoveObject(this, nextCell.coords);
                    region.SpawnObject(def.tracksDef, startCoords);

                    if (region.GetCell(this.coords).isVisible)
                    {
                        VoSingleton<WorldCamera>.I.shaker.Shake(def.stepShake);
                    }
                    
                    // With speed 2, the count goes from 2 to 1 and queues another Move, then from
                    // 1 to 0 and stops. After a crystal, the 0 becomes -1, so no further step
                    // follows.
                    speedLeftThisTurn--;
                    if (speedLeftThisTurn > 0)
                    {
                        // Each further step waits 0.2 on the reaction queue and re-plans its
                        // target from the new position.
                        VoSingleton<ReactionTree>.I.Add(() => Move(region), 0.2f, "BeastDefinition: Move to crystal");
                    }
                    
                    return Promise.Resolved();
                }, $"BeastDefinition: Move to crystal");
                
                
                return Promise.Resolved();
            }
            
            // Otherwise, head towards the settlement
            var settlementObject = region.GetClosestObject(coords, def.settlementDef);

            var pathTowardsSettlement = region.GetPath(region.GetCell(coords), region.GetCell(settlementObject.coords));
            
            RegionCell nextCellSettlement = pathTowardsSettlement[1];
                
            if (nextCellSettlement.coords == VoSingleton<RegionViewController>.I.avatarCoords)
            {
                VoSingleton<ReactionTree>.I.Add(() => PromptFight(region, false), $"BeastDefinition: Stepping on Avatar");
            }
            
            VoSingleton<ReactionTree>.I.Add(() =>
            {
                var destroyedObject = nextCellSettlement.regionObject;

                if (nextCellSettlement.regionObject != null)
                {
                    region.DestroyObject(nextCellSettlement.regionObject);
                    
                    // Destroying the settlement ends the region: the rejected promise carries the
                    // end condition, and the beast neither moves nor leaves tracks.
                    if (destroyedObject.definition == def.settlementDef)
                    {
                        VoSingleton<WorldCamera>.I.shaker.Shake(def.crystalShake);
                        
                        speedLeftThisTurn = 0;
                        
                        return Promise.Rejected(new RegionCompleteException(RegionEndCondition.SettlementDestroyed));
                    }
                }
                
                region.MoveObject(this, nextCellSettlement.coords);
                region.SpawnObject(def.tracksDef, startCoords);
                
                if (region.GetCell(this.coords).isVisible)
                {
                    VoSingleton<WorldCamera>.I.shaker.Shake(def.stepShake);
                }
                
                speedLeftThisTurn--;
                if (speedLeftThisTurn > 0)
                {
                    VoSingleton<ReactionTree>.I.Add(() => Move(region), 0.2f, "BeastDefinition: Move to settlement");
                }
                
                return Promise.Resolved();
            }, $"BeastDefinition: Move to settlement");
            
            return Promise.Resolved();
        }

        IPromise PromptFight(Region region, bool wasAvatarMove)
        {
            var difficulty = region.stats.crystals.percent;
            
            // Only a meeting the beast starts can surprise the avatar: with crystals.percent at
            // 0.4, Random.value falls below it about 40% of the time, and in that case Avoid is
            // not offered.
            if (Random.value < difficulty && !wasAvatarMove)
            {
                region.stats.attackType = RegionStats.AttackType.Surprised;
                var choice = new RegionChoice($"The Beast sees you! It charges!");
                
                choice.AddOption("Fight", () => Promise.Rejected(new RegionCompleteException(RegionEndCondition.FightInitiated)));

                return VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice);    
            }
            else
            {
                var msg = wasAvatarMove ? "You sneak up on the beast." : "The Beast is distracted and does not see you.";
                
                // Stealth when the avatar walked onto the beast, Neutral when the beast walked
                // onto an avatar it did not see.
                region.stats.attackType = wasAvatarMove ? RegionStats.AttackType.Stealth : RegionStats.AttackType.Neutral;
                var choice = new RegionChoice(msg);

                choice.AddOption("Fight", () => Promise.Rejected(new RegionCompleteException(RegionEndCondition.FightInitiated)));

                choice.AddOption("Avoid", () => Promise.Resolved());
                
                return VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice);     
            }
        }

        /// <summary>
        /// Applies the buff tied to the captured crystal's index to the shared beast stats, or to
        /// this beast's own speed for a Speed buff.
        /// </summary>
        void GetBuffed(Region region, int crystalIndex)
        {
            BeastStats stats = VoSingleton<RegionViewController>.I.beastStats;
            var buff = region.stats.beastBuffs[crystalIndex];
            
            switch (buff.type)
            {
                case RegionStats.BeastBuffType.Strength:
                    stats.strength.Gain(3);
                    break;
                case RegionStats.BeastBuffType.Defense:
                    stats.defense.Gain(6);
                    break;
                case RegionStats.BeastBuffType.Level:
                    stats.level.Gain(1);
                    break;
                case RegionStats.BeastBuffType.Aggro:
                    // Aggro drops one level only while it is at Condor or above; otherwise the
                    // buff has no effect beyond the warning.
                    if (stats.aggro >= BeastStats.AggroLevel.Condor)
                    {
                        stats.aggro.Lose(1);
                    } else {
                        Debug.LogWarning("Can't debuff aggro... it's too low.");
                    }
                    break;
                case RegionStats.BeastBuffType.Speed:
                    // Raises the per-turn step count from the next PostAvatarMove on; the current
                    // turn has already ended on the crystal.
                    speed += 1;
                    break;
                default:
                    break;
            }
            
            // Reveal the details of the buff now.
            buff.wasActivated = true;
            // Listeners are notified after the flag is set, so they read the activated state.
            region.stats.onUpdateBuffs?.Invoke();
        }
    }
}
