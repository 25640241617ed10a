/*
 * Mirrors one entity's status effects as pooled StatusEffectView icons. SetEntity spawns a view
 * for each effect the entity already has and, while enabled, subscribes to the collection's gain
 * and lose events, so later effects add or despawn views. OnEnable and OnDisable switch that
 * subscription for the current entity. The views list pairs each icon with its effect, so a lost
 * effect can find its view.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Vo;

namespace BeastBreaker.StatusEffects
{
    public class EntityStatusEffectsView : VoBehaviour
    {
        public Entity entity { get; private set; }

        [RequireReference]
        public PrefabPool viewPool;


        //----------------------------
        // MonoBehaviour
        //----------------------------

        void OnEnable ()
        {
            StartListening();
        }

        void OnDisable ()
        {
            StopListening();
        }


        //----------------------------
        // Events
        //----------------------------

        void StartListening ()
        {
            // With no entity yet there is nothing to hook; SetEntity hooks later if the component
            // is enabled.
            if (entity == null) { return; }
            entity.statusEffects.onGain += OnGainEffect;
            entity.statusEffects.onLose += OnLoseEffect;
        }

        void StopListening ()
        {
            if (entity == null) { return; }
            entity.statusEffects.onGain -= OnGainEffect;
            entity.statusEffects.onLose -= OnLoseEffect;
        }

        void OnGainEffect (StatusEffect effect)
        {
            StatusEffectView view = viewPool.Spawn<StatusEffectView>();
            view.SetEffect(effect);
            views.Add(view);
        }

        void OnLoseEffect (StatusEffect effect)
        {
            StatusEffectView view = GetView(effect);

            if (view == null)
            {
                Debug.LogError("Can't find view for status effect: " + effect, this);
                return;
            }

            view.ClearEffect();
            viewPool.Despawn<StatusEffectView>(view);
            views.Remove(view);
        }


        //----------------------------
        // Internal
        //----------------------------

        List<StatusEffectView> views = new List<StatusEffectView>();

        StatusEffectView GetView (StatusEffect effect)
        {
            // SingleOrDefault returns null when no view holds the effect and throws if two views
            // hold it.
            return views.SingleOrDefault(v => v.effect == effect);
        }


        //----------------------------
        // Public
        //----------------------------

        public void SetEntity (Entity entity)
        {
            // Clear the old entity's views and unhook from it, so it stops driving this view.
            if (this.entity != null)
            {
                ClearEntity();
            }

            this.entity = entity;

            // Hooks only while active, because OnEnable hooks otherwise, and a second subscription
            // would spawn two views for each gained effect.
            if (isActiveAndEnabled) { StartListening(); }

            // Builds views for effects the entity already has, which the gain event does not
            // report.
            foreach (var se in entity.statusEffects.collection)
            {
                OnGainEffect(se);
            }
        }

        /// <summary>
        /// Unhooks each view's pulse callback before the pool takes every view back, then drops the
        /// entity.
        /// </summary>
        public void ClearEntity ()
        {
            foreach (StatusEffectView v in views)
            {
                v.ClearEffect();
            }
            views.Clear();
            viewPool.DespawnAll();

            StopListening();

            entity = null;
        }
    }
}
