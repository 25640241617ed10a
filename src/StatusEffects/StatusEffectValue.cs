/*
 * Serializable pairing of a status effect definition with a magnitude.
 */
using System;
using UnityEngine;

namespace BeastBreaker.StatusEffects
{
    [Serializable]
    public class StatusEffectValue
    {
        public StatusEffectDefinition effectDef;
        public int magnitude;
    }

}
