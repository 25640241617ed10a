/*
 * Defines four status effects, each pairing an empty definition type with a StatusEffect subclass
 * whose hooks act on the target. Adrenaline and Strength keep a bonus on the target avatar equal
 * to their magnitude by adding it when applied, subtracting it when removed and adding each change
 * in between. Adrenaline is removed after a move ability ends, and Strength loses one each player
 * turn. Poison deals its magnitude as damage at player turn start and then loses one, and
 * Concentration gains charge for each object a projectile hits. Timed work is queued as
 * FightManager reactions.
 */
using UnityEngine;
using Vo;
using RSG;

using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.Records;
using BeastBreaker.SpawnEffects;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.StatusEffects
{
    //=====================================================
    // Adrenaline
    //=====================================================
    public class AdrenalineDefinition : StatusEffectDefinition
    {

    }


    public class Adrenaline : StatusEffect
    {
        /// <summary>
        /// Casts the stored definition; gives null when the definition is of another type.
        /// </summary>
        public new AdrenalineDefinition def { get { return definition as AdrenalineDefinition; } }

        public Adrenaline (StatusEffectDefinition definition) : base(definition) { }
        public Adrenaline (StatusEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }

        public override Variable GetVariable (string variableName)
        {
            return base.GetVariable(variableName);
        }

        public override void OnApplied (Entity target)
        {
            // addSteps rises by the magnitude here and falls by the current magnitude in
            // OnRemoved, e.g. magnitude 2 adds two steps while the effect lasts.
            targetAvatar.addSteps += (int)GetVariable("magnitude");
        }

        public override void OnRemoved (Entity target)
        {
            targetAvatar.addSteps -= (int)GetVariable("magnitude");
        }

        public override void OnMagnitudeChange (Entity target, ResourceChangeRecord record)
        {
            // Keeps the bonus equal to the magnitude, e.g. going from 2 to 3 adds one step, and
            // OnRemoved then subtracts the full 3.
            targetAvatar.addSteps += record.changeAmount;
        }

        public override void OnAvatarAbilityEnd (Avatar avatar, PlayerAbility ability)
        {
            if (avatar != targetAvatar)
            {
                Debug.LogError("How did we get here?");
            }

            // Only at the end of a move ability
            if (!ability.def.hasMovement) { return; }

            // Remove when done
            VoSingleton<FightManager>.I.AddReaction(
                () => targetEntity.RemoveStatusEffect(def),
                "Adrenaline: Remove Effect"
            );
        }
    }

    //=====================================================
    // Concentration
    //=====================================================
    public class ConcentrationDefinition : StatusEffectDefinition
    {

    }


    public class Concentration : StatusEffect
    {
        public new ConcentrationDefinition def { get { return definition as ConcentrationDefinition; } }

        public Concentration (StatusEffectDefinition definition) : base(definition) { }

        public override Variable GetVariable (string variableName)
        {
            return base.GetVariable(variableName);
        }

        public override void OnProjectileImpact (Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // Charge scales with hits, e.g. three objects hit at magnitude 2 gives 6 charge.
            targetAvatar.charge.Gain(impact.numObjectsHit * (int)GetVariable("magnitude"));
        }
    }

    //=====================================================
    // Poison
    //=====================================================
    public class PoisonDefinition : StatusEffectDefinition
    {

    }


    public class Poison : StatusEffect
    {
        public new PoisonDefinition def { get { return definition as PoisonDefinition; } }

        public Poison (StatusEffectDefinition definition) : base(definition) { }
        public Poison (StatusEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }


        public override Variable GetVariable (string variableName)
        {
            return base.GetVariable(variableName);
        }

        /// <summary>
        /// Queues two reactions at player turn start, the damage and then a one-point drop, both
        /// limited to turns that involve the target. The damage reads the magnitude when it runs,
        /// e.g. magnitude 3 deals 3 this turn and 2 the next.
        /// </summary>
        public override void OnPlayerTurnStart ()
        {
            // Deal damage
            VoSingleton<FightManager>.I.AddReaction(
                () =>
                {
                    // Plays the icon pulse alongside the damage and resolves once both have
                    // finished.
                    return Promise.All(
                        Pulse(),
                        targetEntity.Damage((int)GetVariable("magnitude"), this)
                    );
                },
                "Poison: Deal Damage",
                targetEntity // only react if this entity is involved in the turn
            );

            // Then, subtract 1 magnitude
            VoSingleton<FightManager>.I.AddReaction(
                () => targetEntity.ModMagnitudeOfStatusEffect(this.def, -1),
                "Poison: Change Magnitude",
                targetEntity // only react if this entity is involved in the turn
            );
        }
    }

    //=====================================================
    // Strength
    //=====================================================
    public class StrengthDefinition : StatusEffectDefinition
    {

    }


    public class Strength : StatusEffect
    {
        public new StrengthDefinition def { get { return definition as StrengthDefinition; } }

        public Strength (StatusEffectDefinition definition) : base(definition) { }
        public Strength (StatusEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }


        public override Variable GetVariable (string variableName)
        {
            return base.GetVariable(variableName);
        }

        public override void OnApplied (Entity target)
        {
            // Same bookkeeping as Adrenaline, applied to addDamage instead of addSteps.
            targetAvatar.addDamage += (int)GetVariable("magnitude");
        }

        public override void OnRemoved (Entity target)
        {
            targetAvatar.addDamage -= (int)GetVariable("magnitude");
        }

        public override void OnMagnitudeChange (Entity target, ResourceChangeRecord record)
        {
            targetAvatar.addDamage += record.changeAmount;
        }

        // At the beginning of the next player turn, lose one magnitude of strength
        public override void OnPlayerTurnStart ()
        {
            // Unlike Poison's reactions, this one passes no entity to limit when it runs.
            VoSingleton<FightManager>.I.AddReaction(
                () => targetEntity.ModMagnitudeOfStatusEffect(this.def, -1),
                "Strength: Lower Magnitude"
            );
        }

    }

}
