/*
 * A popup panel that shows one damage zone value's title, icon and magnitude-filled description.
 * DamageZoneValueView instantiates it, reads its HoverPopup and refills it on each hover.
 */
using BeastBreaker.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vo;

namespace BeastBreaker.DamageZones
{
    public class DamageZoneDetailView : VoBehaviour
    {
        public HoverPopup hoverPopup { get; private set; }

        public DamageZoneValue value { get; private set; }

        /// <summary>
        /// Caches the HoverPopup, which callers use right after instantiating the prefab, so the
        /// prefab must carry one.
        /// </summary>
        private void Awake()
        {
            this.hoverPopup = base.GetComponent<HoverPopup>();
        }

        public void SetValue(DamageZoneValue value)
        {
            this.value = value;
            this.title.text = value.def.displayName;
            this.icon.sprite = value.def.icon;
            this.description.SetText(value.GetDescriptionString());
        }

        /// <summary>
        /// Only forgets the value; the text and icon stay until the next SetValue.
        /// </summary>
        public void ClearValue()
        {
            this.value = null;
        }

        [RequireReference]
        public TMP_Text title;

        [RequireReference]
        public Image icon;

        [RequireReference]
        public HoverText description;
    }
}
