/*
 * An Entity with no state of its own that passes everything through to targetEntity. Liveness,
 * block, health, status effects and every damage, death, resurrection and status-effect call go to
 * the target. Start subscribes to the target's attack, damage, death and resurrect events and
 * raises each again through this object's events, so listeners on the redirect hear the target.
 * OnDestroy removes those handlers. In the editor, Reset tags the object and OnValidate copies a
 * layer that matches the kind of target.
 */
using RSG;

using Vo;

using UnityEngine;

using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Resources;
using BeastBreaker.Records;
using BeastBreaker.StatusEffects;

namespace BeastBreaker
{
	public class RedirectEntity : Entity
	{
        [RequireReference]
        public Entity targetEntity;

        /// <summary>
        /// Every forwarding member dereferences targetEntity, so reading any of them before it is
        /// assigned throws a NullReferenceException.
        /// </summary>
        public override bool isAlive { get { return targetEntity.isAlive; } }

        public override Resource block { get { return targetEntity.block; } }
        public override Resource health { get { return targetEntity.health; } }

        public override ResourceCollection<StatusEffect> statusEffects { get { return targetEntity.statusEffects; } }

        private void Reset()
        {
            // Only a redirect that sits under a BeastBone gets the BeastRedirect tag when the
            // component is reset.
            var bone = GetComponentInParent<BeastBone>();
            if (bone != null)
            {
                gameObject.tag = "BeastRedirect";
            }
        }

        private void OnValidate()
        {
            if (targetEntity != null)
            {
                // When the target is itself a redirect, the warning is logged and its layer
                // copied. The checks below may then overwrite that layer.
                if (targetEntity.GetComponent<RedirectEntity>() != null)
                {
                    Debug.LogWarning($"Setting a redirect entity as a target for a redirect entity is not supported!!", this);

                    if (gameObject.layer != targetEntity.gameObject.layer)
                    {
                        gameObject.layer = targetEntity.gameObject.layer;
                    }
                }

                // The checks run in the order core, scale, barrier, and only the first component
                // found sets the layer.
                if (targetEntity.GetComponent<BeastCore>() != null)
                {
                    if (gameObject.layer != (int)GameLayer.BeastCore)
                    {
                        gameObject.layer = (int)GameLayer.BeastCore;
                    }
                }
                else if (targetEntity.GetComponent<BeastScale>() != null)
                {
                    if (gameObject.layer != (int)GameLayer.BeastScale)
                    {
                        gameObject.layer = (int)GameLayer.BeastScale;
                    }
                }
                else if (targetEntity.GetComponent<BeastBarrier>() != null)
                {
                    if (gameObject.layer != (int)GameLayer.BeastBarrier)
                    {
                        gameObject.layer = (int)GameLayer.BeastBarrier;
                    }
                }
            }
        }

        /// <summary>
        /// Leaving this empty stops Entity's Awake from running for a redirect.
        /// </summary>
        protected override void Awake()
        {
            // do not do any of the parent's awake processing
        }

        private void Start()
        {
            // Each of these handlers is removed again in OnDestroy. Otherwise the target would
            // keep calling into a destroyed redirect.
            targetEntity.onAttacked += OnAttacked;
            targetEntity.onDamaged += OnDamaged;
            targetEntity.onDie += OnDie;
            targetEntity.onResurrect += OnResurrect;
        }

        private void OnDestroy()
        {
            // The null check covers a target that is destroyed or never assigned; in that case
            // unsubscribing is skipped.
            if (targetEntity != null)
            {
                targetEntity.onAttacked -= OnAttacked;
                targetEntity.onDamaged -= OnDamaged;
                targetEntity.onDie -= OnDie;
                targetEntity.onResurrect -= OnResurrect;
            }

            // Clears the BeastRedirect tag that Reset may have set.
            gameObject.tag = "Untagged";
        }

        private void OnAttacked(AttackRecord record) { onAttacked?.Invoke(record); }

        private void OnDamaged(DamageRecord record)
        {
            onDamaged?.Invoke(record);
        }

        private void OnDie(DeathRecord record) { onDie?.Invoke(record); }
        private void OnResurrect() { onResurrect?.Invoke(); }

        #region Resource actions

        public override IPromise Damage(int amount, IDamageDealer attacker, ImpactRecord impact) { return targetEntity.Damage(amount, attacker, impact); }
        public override IPromise Die(IDamageDealer attacker, bool fromTouch, bool fromDamage = false, bool overrideInvulnerable = false) { return targetEntity.Die(attacker, fromTouch, fromDamage, overrideInvulnerable); }
        public override IPromise Resurrect(int withHealth = 0) { return targetEntity.Resurrect(withHealth); }
        public override IPromise ApplyStatusEffect(StatusEffectValue value) { return targetEntity.ApplyStatusEffect(value); }
        public override bool HasStatusEffect(StatusEffectDefinition statusEffectDef) { return targetEntity.HasStatusEffect(statusEffectDef); }

        /// <summary>
        /// Turn hooks do nothing here, so a redirect takes no turn actions of its own.
        /// </summary>
        protected override void StartTurn() { }
        protected override void EndTurn() { }
        #endregion
    }
}
