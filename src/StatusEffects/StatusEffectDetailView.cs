/*
 * Hover detail panel for a status effect. SetEffect fills the title, icon and description from the
 * definition, passing the description through the effect's GetDisplayString, while the HoverPopup
 * found in Awake handles showing the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Vo;

using BeastBreaker.Resources;
using BeastBreaker.Records;
using BeastBreaker.UI;

namespace BeastBreaker.StatusEffects
{
    public class StatusEffectDetailView : VoBehaviour
    {
        public StatusEffect effect { get; private set; }

        [RequireReference]
        public TMP_Text title;
        [RequireReference]
        public Image icon;
        [RequireReference]
        public HoverText description;

        public HoverPopup hoverPopup { get; private set; }


        void Awake ()
        {
            hoverPopup = GetComponent<HoverPopup>();
        }


        public void SetEffect (StatusEffect effect)
        {
            this.effect = effect;
            title.text = effect.def.displayName;
            icon.sprite = effect.def.icon;
            description.SetText(effect.GetDisplayString(effect.def.displayDesc));
        }

        public void ClearEffect ()
        {
            // Drops only the reference; the text and icon shown stay as they were.
            this.effect = null;
        }
    }
}
