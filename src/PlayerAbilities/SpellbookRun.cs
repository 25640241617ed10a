/*
 * A spellbook ability with no effect of its own: GetVariable defers to the base and projectile
 * impacts are ignored. Its definition only adds a baseDamage, default 1, which nothing here reads.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using TMPro;
using UnityEngine;
using Vo;

namespace BeastBreaker.PlayerAbilities
{
    public class SpellbookRun : PlayerAbility
    {
        public SpellbookRunDefinition def
        {
            get
            {
                return this.definition as SpellbookRunDefinition;
            }
        }

        public SpellbookRun(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        public override Variable GetVariable(string variableName)
        {
            return base.GetVariable(variableName);
        }

        /// <summary>
        /// Empty, so impacts from this ability deal no damage and change nothing here.
        /// </summary>
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
        }
    }

    public class SpellbookRunDefinition : PlayerAbilityDefinition
    {
        [Header("SpellbookRun Definition")]
        public int baseDamage = 1;
    }
}
