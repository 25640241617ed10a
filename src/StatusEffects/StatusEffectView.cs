/*
 * Icon for one status effect. SetEffect binds the effect, shows its icon and, for effects with
 * magnitude, a counter colored by positive or negative type, and subscribes to the effect's pulse
 * to animate the icon. Pointer enter creates or reuses a detail popup under the parent canvas and
 * summons it, and pointer exit dismisses it. ClearEffect unhooks the pulse and the counter and
 * runs again on destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

using Vo;

using BeastBreaker.Resources;
using BeastBreaker.UI;

namespace BeastBreaker.StatusEffects
{
    public class StatusEffectView : VoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public StatusEffect effect { get; private set; }

        /// <summary>
        /// Looked up on every access; the popup is parented to it when first created.
        /// </summary>
        Canvas canvas { get { return GetComponentInParent<Canvas>(); } }


        [RequireReference]
        public Image icon;

        [Header("Popup")]
        [RequireReference]
        public StatusEffectDetailView popupPrefab;
        [RequireReference]
        public Transform hoverAttachPoint;
        public HoverPopup.AttachDirection hoverAttachDirection;

        [Header("Magnitude")]
        [RequireReference]
        public ResourceView magnitudeView;
        [RequireReference]
        public Image magnitudeBG;
        [RequireReference]
        public GameObject magnitudeContainer;

        [Header("Colors")]
        public Color positiveColor;
        public Color negativeColor;

        //----------------------
        // MonoBehaviour
        //----------------------

        void Awake ()
        {

        }

        void OnDestroy ()
        {
            ClearEffect();
        }



        //----------------------
        // Public
        //----------------------

        public void SetEffect (StatusEffect effect)
        {
            if (this.effect != null)
            {
                ClearEffect();
            }

            this.name = effect.def.name;

            this.effect = effect;

            // Register callbacks
            this.effect.onPulse += PulseIcon;

            // Visuals
            icon.sprite = effect.def.icon;
            if (effect.def.hasMagnitude)
            {
                magnitudeContainer.SetActive(true);
                magnitudeView.SetResource(effect.magnitude);
                // Types other than Positive and Negative keep whatever background color was there
                // before.
                switch (effect.def.type)
                {
                    case StatusEffectType.Positive:
                        magnitudeBG.color = positiveColor;
                        break;
                    case StatusEffectType.Negative:
                        magnitudeBG.color = negativeColor;
                        break;
                }
            }
            else
            {
                magnitudeContainer.SetActive(false);
            }
        }

        public void ClearEffect ()
        {
            if (effect == null) { return; }

            // Unregister callbacks
            effect.onPulse -= PulseIcon;

            // Visuals
            magnitudeView.ClearResource();
        }

        public void PulseIcon ()
        {
            StartCoroutine(PulseIconCo());
        }

        /// <summary>
        /// Counts started pulses; each new pulse makes any pulse already running stop after its
        /// next frame.
        /// </summary>
        int animId;
        IEnumerator PulseIconCo ()
        {
            animId++;
            int id = animId;

            // Scale follows Lerp between 1 and 1.5 driven by ToOneAndBack of the normalized time,
            // e.g. t of 0.25 gives tNormal of 0.5.
            float pulseTime = 0.5f;
            float t = 0;
            while (t < pulseTime)
            {
                t += Time.deltaTime;

                float tNormal = Mathf.Clamp01(t / pulseTime);
                icon.transform.localScale = Vector3.one * Mathf.Lerp(1f, 1.5f, tNormal.ToOneAndBack());

                yield return null;

                // A newer pulse has started, so this one stops and leaves the scale to it.
                if (id != animId)
                {
                    yield break;
                }
            }
        }



        //-----------------------------
        // Events
        //-----------------------------

        public void OnPointerEnter (PointerEventData pointerData)
        {
            SpawnPopup();
        }

        public void OnPointerExit (PointerEventData pointerData)
        {
            DestroyPopup();
        }


        //-----------------------------
        // Internal
        //-----------------------------

        StatusEffectDetailView popup;

        void SpawnPopup ()
        {
            if (effect == null)
            {
                return;
            }

            // A popup still alive from an earlier hover is reused, and it is filled with the
            // current effect on every hover.
            if (popup == null)
            {
                popup = Instantiate(popupPrefab);
                popup.transform.SetParent(canvas.transform);
                // Resets the scale once the popup sits under the canvas.
                popup.transform.localScale = Vector3.one;
                popup.hoverPopup.attachDirection = hoverAttachDirection;
                popup.hoverPopup.AttachTo(hoverAttachPoint);
            }

            popup.SetEffect(effect);
            popup.hoverPopup.Summon();

        }

        void DestroyPopup ()
        {
            if (popup == null)
            {
                return;
            }

            // Dismiss drops this view's request; the popup destroys itself once none is left.
            popup.hoverPopup.Dismiss();
        }



    }
}
