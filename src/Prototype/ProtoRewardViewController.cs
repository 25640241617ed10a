/*
 * Drives the reward screen on the ProtoRewardView on the same GameObject. It picks abilities from
 * a beast to offer and answers the view's choose and skip callbacks, in both cases logging and
 * then moving the expedition to its next event. Awake fetches the view before OnEnable subscribes
 * to it, following Unity's call order.
 */
using UnityEngine;

using Vo;
using BeastBreaker.Resources;

namespace BeastBreaker.Prototype
{
    public class ProtoRewardViewController : MonoBehaviour
    {
        public ProtoRewardView view { get; private set; }

        void Awake ()
        {
            view = GetComponent<ProtoRewardView>();
        }

        void OnEnable ()
        {
            view.onChooseReward += OnChooseReward;
            view.onSkipReward += OnSkipReward;
        }

        void OnDisable ()
        {
            view.onChooseReward -= OnChooseReward;
            view.onSkipReward -= OnSkipReward;
        }


        //--------------------------
        // Rewards
        //--------------------------

        public void ShowRewards (ProtoBeast beast)
        {
            var abilities = VoSingleton<ExpeditionProto>.I.GetAbilitiesFromBeast(beast.type);

            // Offers three random abilities from this beast, or all of them if it has fewer.
            view.ShowRewards(
                VoHelp.ShuffleList(abilities).GetRange(0, Mathf.Min(3, abilities.Count))
            );
        }

        /// <summary>
        /// Equips the chosen ability into the component its definition names, logs it and advances,
        /// so the choose path and the skip path both end in GotoNextEvent.
        /// </summary>
        void OnChooseReward (AbilityDefinition abilityDef)
        {
            VoSingleton<ExpeditionProto>.I.Equip(abilityDef.component, abilityDef);
            LogInfo("Equipped " + abilityDef.name + "!");

            VoSingleton<ExpeditionProto>.I.GotoNextEvent();
        }

        void OnSkipReward ()
        {
            LogInfo("Skipped Reward");

            VoSingleton<ExpeditionProto>.I.GotoNextEvent();
        }


        /// <summary>
        /// Sends every message from this screen to the shared EventLog.
        /// </summary>
        void LogInfo (string text)
        {
            VoSingleton<EventLog>.I.Log(text);
        }
    }
}
