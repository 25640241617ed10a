/*
 * Singleton that shows a message by setting its text and activating every object in gameObjects,
 * then hides them again on the first frame a tap comes back from VoInput. Awake hides everything
 * at start.
 */
using System.Collections.Generic;
using UnityEngine;
using Vo;

namespace BeastBreaker.UI
{
    public class Popup : VoSingleton<Popup> {

        public List<GameObject> gameObjects;
        public TMPro.TextMeshPro textField;
        public int touchLayer = 4000;

        bool active = false;

        public override void Awake()
        {
            base.Awake();
            Hide();
        }

        public void ShowPopup(string text)
        {
            textField.text = text;
            foreach (var go in gameObjects)
                go.SetActive(true);

            active = true;
        }

        void Hide()
        {
            active = false;
            foreach (var go in gameObjects)
                go.SetActive(false);
        }

        void Update()
        {
            if (!active) return;

            // Any non-null result from GetTap counts as a tap.
            if (SingletonManager<VoInput>.I.GetTap() != null)
            {
                Hide();
            }
        }
    }
}
