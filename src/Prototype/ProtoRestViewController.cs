/*
 * Runs the rest stop of an expedition. ShowChoices logs the scene text, and a click on the wired
 * button heals half of max health, logs it and moves the expedition to its next event. The
 * listener is added on enable and removed on disable, so clicks only count while the object is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;
using BeastBreaker.UI;

using BeastBreaker.Resources;

namespace BeastBreaker.Prototype
{
    public class ProtoRestViewController : MonoBehaviour
    {

        public Button button;

        void OnEnable ()
        {
            button.onClick.AddListener(OnClickRest);
        }

        void OnDisable ()
        {
            button.onClick.RemoveListener(OnClickRest);
        }


        //--------------------------
        // Reward
        //--------------------------

        void OnClickRest ()
        {
            Resource health = VoSingleton<ExpeditionProto>.I.stats["Health"].value;
            // CeilToInt rounds half of max up, e.g. max 15 gives 7.5, so 8 health is gained.
            health.Gain(Mathf.CeilToInt(health.max * 0.5f));

            VoSingleton<EventLog>.I.Log("You heal 50% of your health.");

            VoSingleton<ExpeditionProto>.I.GotoNextEvent();
        }


        //--------------------------
        // Public
        //--------------------------

        public void ShowChoices ()
        {
            VoSingleton<EventLog>.I.Log("You find a hot spring perfect for some serious self-care.");
        }

    }
}
