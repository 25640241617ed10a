/*
 * Holds a combatant's health, block, team and status effects, and keeps a static set of the
 * entities that are currently enabled. Each state change first invokes the matching callback field
 * (attacked, damaged, died, resurrected, turn start and end). It then calls
 * FightManager.ResolveReactionTree and returns that promise, so callers can chain on the reactions
 * that follow. Damage runs in two passes: onAttacked listeners can change the damage before block
 * and health take it, and a death check runs after onDamaged reactions resolve. RedirectEntity
 * links are followed one hop at a time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RSG;
using BeastBreaker.Resources;
using BeastBreaker.Records;
using BeastBreaker.StatusEffects;
using BeastBreaker.Player;

namespace BeastBreaker
{
    [DisallowMultipleComponent]
    public class Entity : Vo.VoBehaviour, IDamageDealer
    {
        // Statics

        public static HashSet<Entity> allEntities = new HashSet<Entity>();

        // Interface

        public EntityTeam team = EntityTeam.BEAST_1;
        public Action onTurnStart;
        public Action onTurnEnd;
        public Action<ImpactRecord> onImpacted;
        public Action<AttackRecord> onAttacked;
        public Action<DamageRecord> onDamaged;
        public Action<DeathRecord> onDie;
        public Action onResurrect;

        /// <summary>
        /// False while disabled, and after Die until Resurrect.
        /// </summary>
        public virtual bool isAlive => isActiveAndEnabled && !didDie;
        public bool isAvatar => avatar != null;
        public bool isProjectile => projectile != null;

        // Components

        public Player.Avatar avatar { get; private set; }
        public Projectile projectile { get; private set; }

        // Resources

        Resource _health = new Resource(0);
        /// <summary>
        /// Virtual, and every use in this class goes through the property. A subclass override
        /// changes which resource Damage, Die and Resurrect act on.
        /// </summary>
        public virtual Resource health => _health;

        Resource _block = new Resource(0);
        public virtual Resource block => _block;

        // Integrity

        private bool didDie;

        // Components

        public virtual ResourceCollection<StatusEffect> statusEffects { get; private set; }

        // Invulnerability

        public bool isInvulnerable { get; set; }

        // Layers

        public bool isBeastComponent => isBeastScale || isBeastCore || isBeastBarrier;
        public bool isBeastScale => gameObject.layer == (int)GameLayer.BeastScale;
        /// <summary>
        /// The core layer also counts as an organ.
        /// </summary>
        public bool isBeastOrgan => gameObject.layer == (int)GameLayer.BeastOrgan || isBeastCore;
        public bool isBeastCore => gameObject.layer == (int)GameLayer.BeastCore;
        public bool isBeastBarrier => gameObject.layer == (int)GameLayer.BeastBarrier;

        // IDamageDealer

        public string damageDealerName => name;

        // Unity

        protected virtual void Awake()
        {
            statusEffects = new ResourceCollection<StatusEffect>(this, null, SpendMethod.RANDOM);
            avatar = GetComponent<Player.Avatar>();
            projectile = GetComponent<Projectile>();
        }

        void OnEnable()
        {
            allEntities.Add(this);
        }

        void OnDisable()
        {
            allEntities.Remove(this);
        }

        // Impact

        public virtual IPromise Impact(ImpactRecord impact)
        {
            onImpacted?.Invoke(impact);
            return FightManager.I.ResolveReactionTree();
        }

        // Damage

        public virtual IPromise Damage(int amount, IDamageDealer attacker, ImpactRecord impact = null)
        {
            // The amount is wrapped in a Resource so that onAttacked listeners can change it
            // before it is applied.
            Resource damage = new Resource(amount);
            var record = new AttackRecord(attacker, this, damage, impact);
            onAttacked?.Invoke(record);

            return FightManager.I.ResolveReactionTree().Then(() =>
            {
                // When the final amount is zero or the entity is invulnerable, nothing is applied:
                // onDamaged does not fire and there is no death check.
                if (damage.amount == 0 || isInvulnerable)
                {
                    return Promise.Resolved();
                }

                var record = new DamageRecord(attacker, this, impact);
                record.initialHealth = health.amount;
                record.damageApplied = damage.amount;
                // Block soaks first. Block 3 with damage 5 removes 3 block, and health loses 2.
                // Block 7 with damage 5 removes 5 block and health loses 0, yet onDamaged still
                // fires.
                record.blockRemoved = Mathf.Min(block.amount, damage.amount);

                damage.Lose(record.blockRemoved);
                block.Lose(record.blockRemoved);
                health.Lose(damage.amount);
                record.resultHealth = health.amount;

                onDamaged?.Invoke(record);

                return FightManager.I.ResolveReactionTree().Then(() =>
                {
                    // fromTouch is true when the damage came with an impact. fromDamage stops Die
                    // from firing onAttacked a second time.
                    return health.isEmpty ? Die(attacker, fromTouch: impact != null, fromDamage: true) : Promise.Resolved();
                });
            });
        }

        // Death

        public virtual IPromise Die(IDamageDealer attacker, bool fromTouch, bool fromDamage = false, bool overrideInvulnerable = false)
        {
            // A repeat call returns at once without firing onDie again.
            if (didDie) return Promise.Resolved();

            // Invulnerability blocks death unless overrideInvulnerable is set.
            if (isInvulnerable && !overrideInvulnerable) return Promise.Resolved();

            if (!fromDamage)
            {
                // A death that does not come from damage still fires onAttacked, with the health
                // resource passed as the damage.
                var beforeRecord = new AttackRecord(attacker, this, health, null);
                onAttacked?.Invoke(beforeRecord);
            }

            // didDie is set before onDie fires, so a Die triggered by reactions to this death
            // returns early.
            didDie = true;
            health.LoseAll();
            
            onDie?.Invoke(new DeathRecord(attacker, this, fromTouch));
            return FightManager.I.ResolveReactionTree();
        }
        
        public virtual IPromise Resurrect(int withHealth = 0)
        {
            // Neither death nor invulnerability is checked. withHealth 0 means refill to max, and
            // any other value is passed to SetAmount as is.
            didDie = false;
            
            if (withHealth == 0)
            {
                health.FillToMax();
            }
            else
            {
                health.SetAmount(withHealth);
            }

            onResurrect?.Invoke();
            return FightManager.I.ResolveReactionTree();
        }

        // Statuses

        public virtual IPromise ApplyStatusEffect(StatusEffectValue value)
        {
            // Each definition has at most one instance; a second application changes the magnitude
            // of the existing one.
            if (GetStatusEffect(value.effectDef) == null)
            {
                StatusEffect statusEffect = value.effectDef.GetNewInstance();
                // For an effect without magnitude, value.magnitude is ignored.
                if (statusEffect.def.hasMagnitude) statusEffect.magnitude.SetAmount(value.magnitude);
                
                statusEffects.Add(statusEffect);
                // The new effect pulses first, then reactions resolve.
                return statusEffect.Pulse().Then(() => FightManager.I.ResolveReactionTree());
            }
            else
            {
                // The incoming magnitude is added, and a negative value subtracts.
                return ModMagnitudeOfStatusEffect(value.effectDef, value.magnitude);
            }
        }

        public virtual IPromise RemoveStatusEffect(StatusEffectDefinition statusEffectDef)
        {
            StatusEffect statusEffect = GetStatusEffect(statusEffectDef);
            if (statusEffect == null) return Promise.Resolved();

            statusEffects.Remove(statusEffect);
            return FightManager.I.ResolveReactionTree();
        }

        public IPromise ModMagnitudeOfStatusEffect(StatusEffectDefinition statusEffectDef, int amount)
        {
            StatusEffect statusEffect = GetStatusEffect(statusEffectDef);
            if (statusEffect == null)
            {
                // The error is logged, but the caller still gets a resolved promise.
                Debug.LogError("Trying to change the magnitude of a status effect an entity doesn't have.");
                return Promise.Resolved();
            }

            // A zero change or an effect without magnitude returns without resolving reactions.
            if (!statusEffect.def.hasMagnitude || amount == 0) return Promise.Resolved();
            
            if (amount > 0)
            {
                statusEffect.magnitude.Gain(amount);
            }
            else if (amount < 0)
            {
                statusEffect.magnitude.Lose(-amount);
            }

            // Example: magnitude 2 with amount -2 reaches 0, so the effect is removed unless its
            // definition allows zero.
            if ((int) statusEffect.magnitude == 0 && !statusEffect.def.canHaveZeroMagnitude)
            {
                return RemoveStatusEffect(statusEffectDef);
            }

            return FightManager.I.ResolveReactionTree();
        }

        public StatusEffect GetStatusEffect(StatusEffectDefinition statusEffectDef)
        {
            // SingleOrDefault throws if two instances share a definition; ApplyStatusEffect keeps
            // at most one per definition.
            return statusEffects.collection.SingleOrDefault(e => e.def == statusEffectDef);
        }

        public virtual bool HasStatusEffect(StatusEffectDefinition statusEffectDef)
        {
            return GetStatusEffect(statusEffectDef) != null;
        }

        // Links

        public Entity GetBaseEntity()
        {
            if (this is RedirectEntity)
            {
                return (this as RedirectEntity).GetBaseEntity();
            }

            return this;
        }
        
        public static bool IsLinked(Entity entity1, Entity entity2)
        {
            // Only one hop is checked. Two RedirectEntities aimed at the same target are not
            // linked, because entity1's target is compared with entity2 itself.
            if (entity1 == entity2) return true;

            if (entity1 is RedirectEntity)
            {
                return (entity1 as RedirectEntity).targetEntity == entity2;
            }
            else if (entity2 is RedirectEntity)
            {
                return (entity2 as RedirectEntity).targetEntity == entity1;
            }
            else
            {
                return false;
            }
        }

        // Turn Flow
        
        public static IPromise StartTurnForTeam(EntityTeam team)
        {
            // Every entity's StartTurn runs first, then one reaction pass handles them all.
            foreach (Entity entity in allEntities.Where(e => e.team == team))
            {
                entity.StartTurn();
            }
            return FightManager.I.ResolveReactionTree();
        }

        public static IPromise EndTurnForTeam(EntityTeam team)
        {
            foreach (Entity entity in allEntities.Where(e => e.team == team))
            {
                entity.EndTurn();
            }
            return FightManager.I.ResolveReactionTree();
        }

        // Internals

        protected virtual void StartTurn()
        {
            // When the setting is on, block is cleared here, at turn start.
            if (GameSettings.I.removeBlockAtEndOfTurn)
            {
                block.LoseAll();
            }
            onTurnStart?.Invoke();
        }

        protected virtual void EndTurn()
        {
            onTurnEnd?.Invoke();
        }
        
        /// <summary>
        /// Editor context-menu shortcuts; the returned promises are ignored.
        /// </summary>
        [ContextMenu("Die")]
        void DebugDie()
        {
            Die(null, false);
        }

        [ContextMenu("Damage")]
        void DebugDamage()
        {
            Damage(1, null);
        }
    }
}
