/*
 * An ability whose impacts do not deflect the projectile: each impact restores the pre-impact
 * direction, then mirrors the position through zero on each axis whose direction points past the
 * arena. The damage variable is the definition's base damage plus the avatar's addDamage.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Records;
using UnityEngine;
using Vo;
using BeastBreaker.Arenas;

namespace BeastBreaker.PlayerAbilities
{
    public class SpellbookShadowstep : PlayerAbility
    {
        public SpellbookShadowstepDefinition def
        {
            get
            {
                return this.definition as SpellbookShadowstepDefinition;
            }
        }

        public SpellbookShadowstep(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        public override Variable GetVariable(string variableName)
        {
            if (variableName == "damage")
            {
                return new Variable(this.def.baseDamage + this.targetAvatar.addDamage, this.def.baseDamage);
            }
            return base.GetVariable(variableName);
        }

        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // Restores the direction the projectile had before the impact.
            projectile.moveDir = impact.preImpactDir;
            Arena arena = VoSingleton<FightManager>.I.arena;
            // The conversion to Vector2 drops z, so writing the position back sets z to zero.
            Vector2 position = projectile.transform.position;
            // This probes 500 units ahead. Example: x 3 moving right with arena.right 10 probes
            // 503, past the edge, so x becomes -3.
            if ((position + (projectile.moveDir * 500)).x > arena.right)
            {
                position.x *= -1f;
            }
            else if ((position + (projectile.moveDir * 500)).x < arena.left)
            {
                position.x *= -1f;
            }
            // The same test on y uses top and bottom; if y direction is zero, y stays unchanged
            // while in bounds.
            if ((position + (projectile.moveDir * 500)).y > arena.top)
            {
                position.y *= -1f;
            }
            else if ((position + (projectile.moveDir * 500)).y < arena.bottom)
            {
                position.y *= -1f;
            }
            projectile.transform.position = position;
        }
    }

    public class SpellbookShadowstepDefinition : PlayerAbilityDefinition
    {
        [Header("SpellbookShadowstep Definition")]
        public int baseDamage = 1;
    }
}
