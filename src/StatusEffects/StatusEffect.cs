using System;
using UnityEngine;

using RSG;

using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.Records;

namespace BeastBreaker.StatusEffects
{
    /// <summary>
    /// Base class for status effects held in an entity's resource collection. Adding an effect to
    /// the collection targets the owning entity, registers the effect with FightManager for fight
    /// events, hooks magnitude changes and then calls OnApplied. Removal runs OnRemoved first and
    /// then undoes those steps. Subclasses override the three virtual hooks and read their
    /// magnitude through GetVariable, and Pulse notifies views and gives a short delay for
    /// reactions to wait on.
    /// </summary>
    public class StatusEffect : ActiveEffect, IResourceObject<StatusEffect>, IDamageDealer
    {
        public new virtual StatusEffectDefinition def { get { return definition as StatusEffectDefinition; } }
        public Action onPulse;

        public string damageDealerName { get { return def.name; } }

        public Resource magnitude { get; private set; }

        public StatusEffect (ActiveEffectDefinition definition) : base(definition)
        {
            if (def.hasMagnitude)
            {
                // Only definitions with magnitude get a Resource; the others leave it null, which
                // the hooks below check.
                magnitude = new Resource(0, -1, false);
            }
        }

        public StatusEffect (ActiveEffectDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
            // This constructor only logs; the target is set later by OnAddedToCollection.
            Debug.LogError("Do not apply a target entity to a status effect on construction! It will be applied when added to the entity's status effect collection");
        }

        public void OnAddedToCollection (ResourceCollection<StatusEffect> collection)
        {
            Entity target = collection.owner.GetComponent<Entity>();
            AddTarget(target.gameObject);

            // Register status effect so it can get events like enter/exit voided zone, player turn start/end, etc
            VoSingleton<FightManager>.I.StartActiveEffect(this);

            // Register to changes in magnitude
            if (magnitude != null)
            {
                magnitude.onChangeAmount += OnMagnitudeChangeInternal;
            }

            OnApplied(target);
        }

        public void OnRemovedFromCollection (ResourceCollection<StatusEffect> collection)
        {
            Entity target = collection.owner.GetComponent<Entity>();

            // OnRemoved runs while the target and the magnitude hook are still in place, so
            // subclasses can undo bonuses using the current magnitude.
            OnRemoved(target);

            // Unregister to changes in magnitude
            if (magnitude != null)
            {
                magnitude.onChangeAmount -= OnMagnitudeChangeInternal;
            }

            RemoveTarget(target.gameObject);

            // Unregister status effect
            VoSingleton<FightManager>.I.StopActiveEffect(this);
        }


        void OnMagnitudeChangeInternal (ResourceChangeRecord record)
        {
            OnMagnitudeChange(targetEntity, record);
        }

        public virtual void OnApplied (Entity entity) { }

        public virtual void OnRemoved (Entity entity) { }

        public virtual void OnMagnitudeChange (Entity entity, ResourceChangeRecord record) { }

        public override Variable GetVariable (string variableName)
        {
            if (variableName == "magnitude")
            {
                // Reports the current magnitude, e.g. magnitude 4 gives 4; the cast needs the
                // magnitude Resource to exist.
                return new Variable((int)magnitude, 0);
            }

            return base.GetVariable(variableName);
        }


        public IPromise Pulse ()
        {
            onPulse?.Invoke();
            // The returned promise resolves after 0.25 seconds, so Poison's combined reaction
            // waits at least that long.
            return PromiseClock.Wait(0.25f);
        }
    }
}
