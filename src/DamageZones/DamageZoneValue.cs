/*
 * Pairs a zone definition with a live magnitude resource and a starting magnitude, and builds the
 * zone's display text.
 */
using System;
using BeastBreaker.Resources;
using UnityEngine;
using Vo;

namespace BeastBreaker.DamageZones
{
    [Serializable]
    public class DamageZoneValue
    {
        public string GetDescriptionString()
        {
            string colorHex = VoHelp.ColorToHex(VisualSettings.I.varNegativeColor);
            // Example: "Take [magnitude] damage" with magnitude 3 becomes "Take
            // <color=#HEX>3</color> damage", where HEX is the negative-variable color; every
            // occurrence is replaced.
            return this.def.description.Replace("[magnitude]", string.Format("<color=#{0}>{1}</color>", colorHex, this.magnitude.amount));
        }

        public DamageZoneDefinition def;

        public int startingMagnitude;

        public Resource magnitude = new Resource(0, -1, false);
    }
}
