/*
 * Holds a beast's element, its level, strength, defense and aggro as Resource values, and a list
 * of modifiers. IsWeakVersus and IsStrongVersus scan the modifiers for one of the matching type
 * whose effect's equipmentMatch equals the given equipment, returning on the first hit.
 */
using System.Collections.Generic;
using UnityEngine;
using BeastBreaker.Resources;

namespace BeastBreaker.Beasts
{
    public class BeastStats
    {
        public  Resource                         level { get; private set; }
        public  Resource                         strength { get; private set; }
        public  Resource                         defense { get; private set; }
        public  Resource                         aggro { get; private set; }
        public  BeastElement                     element { get; private set; }

        public List<BeastModifier> modifiers { get; set; }

        public static class AggroLevel
        {
            public const int Condor = 2;
        }

        public BeastStats(BeastElement element, int level, int strength, int defense, int aggro)
        {
            this.element    = element;
            this.level      = new Resource (level, -1, false);
            this.strength   = new Resource(strength, -1, false);
            this.defense    = new Resource(defense, -1, false);
            this.aggro      = new Resource(aggro, -1, false);

            modifiers       = new List<BeastModifier>();
        }

        public bool IsWeakVersus(RegionStats.EquipmentType equipment)
        {
            // The list is scanned in full only when nothing matches; a beast can be both weak and
            // strong against the same equipment if modifiers of both types match it.
            foreach (BeastModifier modifier in modifiers)
            {
                if (modifier.type == BeastModifier.Type.WeakVsEffect && modifier.effect.equipmentMatch == equipment)
                {
                    return true;
                }
            }
            return false;
        }
        
        public bool IsStrongVersus(RegionStats.EquipmentType equipment)
        {
            foreach (BeastModifier modifier in modifiers)
            {
                if (modifier.type == BeastModifier.Type.StrongVsEffect && modifier.effect.equipmentMatch == equipment)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A modifier pairs a direction with the effect definition whose equipment type it applies to;
    /// BeastModifierView turns it into text.
    /// </summary>
    public class BeastModifier
    {
        public enum Type { None, StrongVsEffect, WeakVsEffect }

        public Type type;
        public BeastEffectDefinition effect;
    }
}
