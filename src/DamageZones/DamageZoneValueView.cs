/*
 * A UI tile for one DamageZoneValue, showing the icon, a pattern background in the zone color, and
 * a ResourceView bound to the magnitude. Pointer enter creates or reuses a DamageZoneDetailView
 * under the nearest parent Canvas and fills it with the value; pointer exit dismisses it. SetValue
 * releases any earlier binding before it takes a new value, and OnDestroy releases the binding as
 * well.
 */
using System;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vo;

namespace BeastBreaker.DamageZones
{
    public class DamageZoneValueView : VoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
    {
        public DamageZoneValue value { get; private set; }

        /// <summary>
        /// This is looked up on every access, and SpawnPopup needs a Canvas among the parents to
        /// hold the popup.
        /// </summary>
        private Canvas canvas
        {
            get
            {
                return base.GetComponentInParent<Canvas>();
            }
        }

        private void Awake()
        {
        }

        private void OnDestroy()
        {
            this.ClearValue();
        }

        public void SetValue(DamageZoneValue value)
        {
            // Unbinds the old magnitude resource before the ResourceView is pointed at the new
            // one.
            if (this.value != null)
            {
                this.ClearValue();
            }
            this.value = value;
            this.icon.sprite = value.def.icon;
            this.magnitudeView.SetResource(value.magnitude);
            this.background.pixelsPerUnitMultiplier = value.def.uiTiling;
            // Uses the zone color at 75% alpha, so whatever sits behind the pattern partly shows
            // through.
            this.background.color = VoHelp.Alpha(value.def.color, 0.75f);
            this.background.sprite = value.def.pattern;
            // Zones without a magnitude hide the counter entirely.
            this.magnitudeView.gameObject.SetActive(value.def.hasMagnitude);
            this.name = value.def.name;
        }

        /// <summary>
        /// Unbinds only the magnitude view; value stays set, so a later hover still opens the
        /// popup.
        /// </summary>
        public void ClearValue()
        {
            if (this.value == null)
            {
                return;
            }
            this.magnitudeView.ClearResource();
        }

        public void OnPointerEnter(PointerEventData pointerData)
        {
            this.SpawnPopup();
        }

        public void OnPointerExit(PointerEventData pointerData)
        {
            this.DestroyPopup();
        }

        private void SpawnPopup()
        {
            // With no value there is nothing to show, so no popup is created.
            if (this.value == null)
            {
                return;
            }
            // A popup still alive from an earlier hover is reused, and it is filled with the
            // current value on every hover.
            if (this.popup == null)
            {
                // Runs on the first hover and again after an earlier popup has destroyed itself,
                // because Unity's == reports a destroyed object as null.
                this.popup = UnityEngine.Object.Instantiate<DamageZoneDetailView>(this.popupPrefab);
                this.popup.transform.SetParent(this.canvas.transform);
                // SetParent keeps the world transform by default, which can leave an odd local
                // scale under the canvas, so the scale is reset to one.
                this.popup.transform.localScale = Vector3.one;
                this.popup.hoverPopup.attachDirection = this.hoverAttachDirection;
                this.popup.hoverPopup.AttachTo(this.hoverAttachPoint);
            }
            this.popup.SetValue(this.value);
            this.popup.hoverPopup.Summon();
        }

        /// <summary>
        /// Drops this view's request; the popup destroys itself once none is left.
        /// </summary>
        private void DestroyPopup()
        {
            if (this.popup == null)
            {
                return;
            }
            this.popup.hoverPopup.Dismiss();
        }

        [RequireReference]
        public Image icon;

        [RequireReference]
        public Image background;

        [RequireReference]
        public ResourceView magnitudeView;

        [Header("Popup")]
        [RequireReference]
        public DamageZoneDetailView popupPrefab;

        [RequireReference]
        public Transform hoverAttachPoint;

        public HoverPopup.AttachDirection hoverAttachDirection;

        /// <summary>
        /// Null until the first hover, and not cleared on exit.
        /// </summary>
        private DamageZoneDetailView popup;
    }
}
