/*
 * Runs a configured event when its Entity is impacted, attacked, damaged or killed, but only for
 * the single condition chosen in triggerCondition. The Entity handlers are attached in OnEnable
 * and removed in OnDisable. A CustomEvent queues a reaction on the FightManager that calls the
 * parent Beast with customEventName.
 */
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    [RequireComponent(typeof(Tile))]
    [RequireComponent(typeof(Entity))]
    public class TriggerTile : MonoBehaviour
    {
        public Tile tile { get; private set; }

        public Entity entity { get; private set; }

        /// <summary>
        /// The Beast is looked up in the parents on every access, not cached.
        /// </summary>
        public Beast beast => GetComponentInParent<Beast>();

        public TriggerCondition triggerCondition;
        public TriggerEventType triggerEvent;

        [ShowIfEnum("triggerEvent", "BeastAnimationSetup")] public string setupAnimationName;
        [ShowIfEnum("triggerEvent", "CustomEvent")] public string customEventName;
        
        private void Awake()
        {
            tile = GetComponent<Tile>();
            entity = GetComponent<Entity>();
        }

        /// <summary>
        /// entity is set in Awake, which Unity runs before the first OnEnable.
        /// </summary>
        private void OnEnable()
        {
            entity.onImpacted += OnImpacted;
            entity.onAttacked += OnAttacked;
            entity.onDamaged += OnDamaged;
            entity.onDie += OnDie;
        }

        /// <summary>
        /// Removing the handlers on disable stops a later OnEnable from attaching them a second
        /// time.
        /// </summary>
        private void OnDisable()
        {
            entity.onImpacted -= OnImpacted;
            entity.onAttacked -= OnAttacked;
            entity.onDamaged -= OnDamaged;
            entity.onDie -= OnDie;
        }

        /// <summary>
        /// All four handlers ignore the record and differ only in which condition they accept.
        /// </summary>
        private void OnImpacted(ImpactRecord record)
        {
            if (triggerCondition != TriggerCondition.OnImpact)
            {
                return;
            }

            TriggerEvent();
        }

        private void OnAttacked(AttackRecord record)
        {
            if (triggerCondition != TriggerCondition.OnAttack)
            {
                return;
            }

            TriggerEvent();
        }

        private void OnDamaged(DamageRecord record)
        {
            if (triggerCondition != TriggerCondition.OnDamage)
            {
                return;
            }

            TriggerEvent();
        }

        private void OnDie(DeathRecord record)
        {
            if (triggerCondition != TriggerCondition.OnDeath)
            {
                return;
            }

            TriggerEvent();
        }

        private void TriggerEvent()
        {
            switch (triggerEvent)
            {
                case TriggerEventType.BeastAnimationSetup:
                {
                    break;
                }
                case TriggerEventType.CustomEvent:
                {
                    // The lambda reads beast and customEventName when the reaction runs, not when
                    // it is queued.
                    VoSingleton<FightManager>.I.AddReaction(() => beast.PromiseCustomEvent(customEventName), "TriggerTile: Custom Event", null);
                    break;
                }
            }
        }
    }
}
