/*
 * A spellbook ability whose only effect is to shuffle the avatar's spellbook spread when the
 * ability starts. Its damage variable is the definition's base damage plus the avatar's addDamage.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Records;
using UnityEngine;
using Vo;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities
{
    public class SpellbookShuffle : PlayerAbility
    {
        public SpellbookShuffleDefinition def
        {
            get
            {
                return this.definition as SpellbookShuffleDefinition;
            }
        }

        public SpellbookShuffle(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        public override Variable GetVariable(string variableName)
        {
            if (variableName == "damage")
            {
                // Example: baseDamage 1 and addDamage 2 give Variable(3, 1).
                return new Variable(this.def.baseDamage + this.targetAvatar.addDamage, this.def.baseDamage);
            }
            return base.GetVariable(variableName);
        }

        /// <summary>
        /// The avatar's weapon must be a SpellbookViewController, because with the as-cast any
        /// other weapon gives null and the call fails.
        /// </summary>
        public override void OnAvatarAbilityStart(Avatar avatar, PlayerAbility ability)
        {
            (avatar.weapon as SpellbookViewController).ShuffleSpread(true);
        }
    }

    public class SpellbookShuffleDefinition : PlayerAbilityDefinition
    {
        [Header("SpellbookShuffle Definition")]
        public int baseDamage = 1;
    }
}
