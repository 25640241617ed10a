/*
 * Declares a spawn effect definition type that adds nothing to its base.
 */
using UnityEngine;

namespace BeastBreaker.SpawnEffects
{
    public class AcidPuddleDefinition : SpawnEffectDefinition
    {

    }

}
