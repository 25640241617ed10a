/*
 * Detail panel for one ability, showing its title, effect text and movement section. Hovering a
 * link inside either description loads the linked status effect or ability definition from
 * Resources. That definition is shown as a nested popup of this same kind. At most one nested
 * popup exists at a time, and this view destroys it when the next link is hovered, when the
 * ability is cleared or when the view is destroyed.
 */
using BeastBreaker.Arenas;
using BeastBreaker.Beasts;
using BeastBreaker.Effects;
using BeastBreaker.Resources;
using BeastBreaker.StatusEffects;
using BeastBreaker.UI;
using Rewired;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vo;

namespace BeastBreaker.Player.Ability
{
    public class PlayerAbilityDetailView : VoBehaviour
    {
        [RequireReference]
        public TMP_Text title;

        [RequireReference]
        public Image titleBG;

        [Header("Effect")]
        
        [RequireReference]
        public GameObject effectContainer;

        [RequireReference]
        public HoverText effectDescription;
        
        [Header("Movement")]
        
        [RequireReference]
        public GameObject movementContainer;

        [RequireReference]
        public TMP_Text durationText;
        
        [RequireReference]
        public HoverText impactDescription;

        [Header("Popup")]
        
        [RequireReference]
        public PlayerAbilityDetailView abilityPopupPrefab;
        
        [RequireReference]
        public StatusEffectDetailView statusPopupPrefab;
        
        [RequireReference]
        public Transform hoverAttachPointRight;
        
        [RequireReference]
        public Transform hoverAttachPointTop;
        
        /// <summary>
        /// Taken from this GameObject; owners use it to attach, summon and dismiss this panel.
        /// </summary>
        public HoverPopup hoverPopup { get; private set; }

        /// <summary>
        /// Nested popup created by this view for a hovered link, which this view must destroy
        /// itself.
        /// </summary>
        private HoverPopup activePopup;

        public PlayerAbility ability { get; private set; }


        #region Unity

        private void Awake()
        {
            hoverPopup = GetComponent<HoverPopup>();
        }

        /// <summary>
        /// Clearing here destroys any nested popup along with the panel.
        /// </summary>
        private void OnDestroy()
        {
            ClearAbility();
        }

        /// <summary>
        /// Link events are wired only while enabled, and OnDisable removes exactly the same four
        /// handlers.
        /// </summary>
        private void OnEnable()
        {
            effectDescription.onPointerEnterLink += OnPointerEnterLink;
            effectDescription.onPointerExitLink += OnPointerExitLink;
            impactDescription.onPointerEnterLink += OnPointerEnterLink;
            impactDescription.onPointerExitLink += OnPointerExitLink;
        }

        private void OnDisable()
        {
            effectDescription.onPointerEnterLink -= OnPointerEnterLink;
            effectDescription.onPointerExitLink -= OnPointerExitLink;
            impactDescription.onPointerEnterLink -= OnPointerEnterLink;
            impactDescription.onPointerExitLink -= OnPointerExitLink;
        }

        #endregion
        
        
        #region Set Up / Tear Down

        /// <summary>
        /// The effect section is hidden when its text is empty; the impact text lives inside the
        /// movement section, so it shows only for abilities with movement.
        /// </summary>
        public void SetAbility(PlayerAbility ability)
        {
            this.ability = ability;
            title.text = ability.def.displayName;
            titleBG.color = ability.def.bgColor;

            if (!string.IsNullOrEmpty(ability.def.effectDescription))
            {
                effectContainer.SetActive(true);
                effectDescription.SetText(ability.GetDisplayString(ability.def.effectDescription));
            }
            else
            {
                effectContainer.SetActive(false);
            }

            if (ability.def.hasMovement)
            {
                movementContainer.SetActive(true);
                
                if (!string.IsNullOrEmpty(ability.def.impactDescription))
                {
                    impactDescription.gameObject.SetActive(true);
                    impactDescription.SetText(ability.GetDisplayString(ability.def.impactDescription));
                }
                else
                {
                    impactDescription.gameObject.SetActive(false);
                }
            }
            else
            {
                movementContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Destroys any nested popup and dismisses this panel's own hover popup; activePopup itself
        /// is not reset here.
        /// </summary>
        public void ClearAbility()
        {
            ability = null;

            if (activePopup != null)
            {
                // Manually destroy the status effect detail view. We created it, so we need to dispose of it.
                Destroy(activePopup.gameObject);

                hoverPopup.Dismiss();
            }
        }

        #endregion

        
        #region Events 
        
        /// <summary>
        /// The link id serves as both the type test and the Resources path. A link containing
        /// "StatusEffects" is checked first, so an id containing both markers opens a status effect
        /// popup.
        /// </summary>
        private void OnPointerEnterLink(string linkId)
        {
            // Destroy the active popup if one exists, because we're about to make a new one.
            if (activePopup != null)
            {
                Destroy(activePopup.gameObject);
                activePopup = null;
            }

            // Find the type of definition we moused over.
            if (linkId.Contains("StatusEffects"))
            {
                var statusInstance = Instantiate(statusPopupPrefab);
                statusInstance.SetEffect(UnityEngine.Resources.Load<StatusEffectDefinition>(linkId).GetNewInstance());
                activePopup = statusInstance.hoverPopup;
            }
            else if (linkId.Contains("PlayerAbilities"))
            {
                var abilityInstance = Instantiate(abilityPopupPrefab);
                // The linked ability is instanced against the same target object as the ability
                // shown here.
                abilityInstance.SetAbility(UnityEngine.Resources.Load<PlayerAbilityDefinition>(linkId).GetNewInstance(ability.target.gameObject));
                activePopup = abilityInstance.hoverPopup;
            }
            else
            {
                Debug.LogWarning($"Hovered over link with unknown data type: {linkId}");
            }
            
            if (activePopup != null)
            {
                // Placed beside this panel under the same parent; the scale is reset because
                // SetParent keeps the world scale by default.
                activePopup.transform.SetParent(transform.parent);
                activePopup.transform.localScale = Vector3.one;
                activePopup.attachDirection = hoverPopup.attachDirection;
                // A panel attached on the left side gets its nested popup at the right-hand point;
                // any other direction uses the top point.
                activePopup.AttachTo(hoverPopup.attachDirection ==
                                    HoverPopup.AttachDirection.LeftSide
                    ? hoverAttachPointRight
                    : hoverAttachPointTop);

                activePopup.Summon();
            }
        }

        /// <summary>
        /// Leaving a link does nothing, so the nested popup stays until another link is hovered or
        /// the ability is cleared.
        /// </summary>
        private void OnPointerExitLink()
        {
        }

        #endregion
    }
}
