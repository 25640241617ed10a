/*
 * Runtime instance of a beast effect, tied to a target GameObject and reporting its definition's
 * name as the damage dealer name.
 */
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Beasts
{
    public class  BeastEffect : ActiveEffect, IDamageDealer
    {
        public virtual BeastEffectDefinition def          { get  { return definition as BeastEffectDefinition; } }

        public string                        damageDealerName => def.name;
        public Resource                      magnitude        { get; private set; }


        /// <summary>
        /// This constructor still builds the effect but logs an error; GetNewInstance uses the
        /// two-argument form.
        /// </summary>
        public BeastEffect(BeastEffectDefinition definition) : base(definition)
        {
            Debug.LogError("Beast effects must be constructed with a target");
        }

        public BeastEffect(BeastEffectDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }
    }
}
