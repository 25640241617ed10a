/*
 * Shows a list of ability rewards as pooled AbilityView entries and turns their clicks, and the
 * skip button, into the onChooseReward and onSkipReward callbacks for a controller to handle.
 * ShowRewards clears any previous set before spawning the new one, so each call replaces the
 * choices on screen.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vo;

using BeastBreaker.Resources;

namespace BeastBreaker.Prototype
{
    public class ProtoRewardView : MonoBehaviour
    {

        /// <summary>
        /// Null until the first ShowRewards; RemoveRewards walks this list, so it needs ShowRewards
        /// to have run first.
        /// </summary>
        public List<AbilityView> rewards { get; private set; }

        public Action<AbilityDefinition> onChooseReward;
        public Action onSkipReward;
        public PrefabPool rewardPool;
        public Button skipRewardButton;

        void OnEnable ()
        {
            skipRewardButton.onClick.AddListener(OnClickSkip);
        }

        void OnDisable ()
        {
            skipRewardButton.onClick.RemoveListener(OnClickSkip);
        }


        //--------------------------
        // Rewards
        //--------------------------

        public void ShowRewards (List<AbilityDefinition> abilities)
        {
            if (rewards != null)
            {
                RemoveRewards();
            }

            rewards = new List<AbilityView>();
            foreach (AbilityDefinition a in abilities)
            {
                AbilityView v = rewardPool.Spawn<AbilityView>();
                v.SetAbility(a);
                v.onClick += OnClickReward;

                rewards.Add(v);
            }
        }

        /// <summary>
        /// Unhooks every view before the pool takes them back, so a view reused from the pool does
        /// not keep calling OnClickReward.
        /// </summary>
        public void RemoveRewards ()
        {
            foreach (AbilityView v in rewards)
            {
                v.onClick -= OnClickReward;
            }

            rewardPool.DespawnAll();
        }


        /// <summary>
        /// Forwards the clicked ability unchanged; nothing happens when no listener is attached.
        /// </summary>
        public void OnClickReward (AbilityDefinition abilityDef)
        {
            onChooseReward?.Invoke(abilityDef);
        }

        public void OnClickSkip ()
        {
            onSkipReward?.Invoke();
        }

    }
}
