/*
 * Button slot for one player ability, showing icon, colour, cost, step count and a key hint. A
 * click forwards the ability through onClickAbility. Hovering summons a detail popup, which is
 * created on first hover and then reused; only dismissal happens on exit, and the instance is
 * destroyed with the view. Update polls the step count each frame, rewriting the text only when
 * the whole number changes.
 */
using BeastBreaker.Arenas;
using BeastBreaker.Effects;
using BeastBreaker.Resources;
using RSG;
using System;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Vo;

namespace BeastBreaker.Player.Ability
{
    public class PlayerAbilityView : VoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Action<PlayerAbility> onClickAbility;
        
        [RequireReference]
        public Image icon;

        [RequireReference]
        public Image background;
        
        [RequireReference]
        public Button button;

        [RequireReference]
        public Animator animator;
        
        [RequireReference]
        public ResourceView costView;
        
        [RequireReference]
        public GameObject costContainer;

        [RequireReference]
        public GameObject darkOverlay;

        [RequireReference]
        public TMP_Text textOverlay;

        [RequireReference]
        public TMP_Text stepCountField;
        
        [RequireReference]
        public PlayerAbilityDetailView popupPrefab;
        
        [RequireReference]
        public Transform hoverAttachPoint;

        public TMP_Text nameField;

        public TMP_Text keyHint;

        public PlayerAbility ability { get; private set; }

        /// <summary>
        /// Created on first hover and reused afterwards; OnDestroy removes it.
        /// </summary>
        private PlayerAbilityDetailView popup;
        
        /// <summary>
        /// Whole-step count last written to the field, so Update can skip identical rewrites.
        /// </summary>
        private int showingSteps;
        
        /// <summary>
        /// Looked up again on every access, so the popup follows whichever canvas contains the slot
        /// at that moment.
        /// </summary>
        private Canvas canvas => GetComponentInParent<Canvas>();
        
        
        #region UNITY
        
        private void OnEnable()
        {
            button.onClick.AddListener(OnClickButton);
        }

        private void OnDisable()
        {
            button.onClick.RemoveListener(OnClickButton);
        }

        private void OnDestroy()
        {
            if (popup != null)
            {
                Destroy(popup.gameObject);
            }
        }
        
        /// <summary>
        /// Steps are polled here because nothing in this view is notified when they change.
        /// </summary>
        private void Update()
        {
            if (ability == null)
            {
                return;
            }

            UpdateStepField();
        }
        
        #endregion

        
        #region CONTROL
        
        /// <summary>
        /// Subscribes to the new ability's cost without unsubscribing the old one, so ClearAbility
        /// must run before another ability is assigned.
        /// </summary>
        public virtual void SetAbility(PlayerAbility ability)
        {
            this.ability = ability;
            this.ability.cost.onChangeAmount += OnCostChange;

            // Setup display fields
            if (nameField != null)
            {
                nameField.text = this.ability.def.displayName;
            }

            costView.SetResource(this.ability.cost);

            // Visibility follows the cost at assignment time only; later cost changes do not
            // toggle it here.
            costContainer.SetActive(ability.cost.amount > 0);

            // Forced because showingSteps may still hold a matching value from a previous ability.
            UpdateStepField(true);

            icon.sprite = ability.def.icon;
            background.color = ability.def.bgColor;

            SetDark(false);
            UpdateCost();
        }

        /// <summary>
        /// Does nothing on a view that shows no ability, such as a hidden slot.
        /// </summary>
        public virtual void ClearAbility()
        {
            if (ability == null)
            {
                return;
            }
            costView.ClearResource();
            ability.cost.onChangeAmount -= OnCostChange;
            ability = null;
        }

        /// <summary>
        /// Indexes 0 to 3 map to Q, W, E and R; any other index leaves the hint text unchanged.
        /// </summary>
        public void SetKeyHint(int abilityIndex)
        {
            switch (abilityIndex)
            {
                case 0: keyHint.text = "Q"; break;
                case 1: keyHint.text = "W"; break;
                case 2: keyHint.text = "E"; break;
                case 3: keyHint.text = "R"; break;
            }
        }
        

        public void SetDark(bool dark)
        {
            darkOverlay.SetActive(dark);
        }

        /// <summary>
        /// The cast to int means fractional changes do not refresh the text. If GetSteps went from
        /// 4.2 to 4.8, the whole count stays 4 and the text is not rewritten.
        /// </summary>
        private void UpdateStepField(bool forceUpdate = false)
        {
            var wholeSteps = (int) ability.GetSteps();

            if (showingSteps != wholeSteps || forceUpdate)
            {
                stepCountField.text = ability.GetSteps().GetDisplayString() + " steps";
                showingSteps = wholeSteps;
            }
        }

        #endregion
        
        
        #region EVENTS

        private void OnCostChange(ResourceChangeRecord record)
        {
            UpdateCost();
        }
        
        private void UpdateCost()
        {
        }
            
        private void OnClickButton()
        {
            onClickAbility?.Invoke(ability);
        }

        #endregion


        #region IPointerEnterHandler, IPointerExitHandler Implementation

        public void OnPointerEnter(PointerEventData pointerData)
        {
            SpawnPopup();
        }

        public void OnPointerExit(PointerEventData pointerData)
        {
            DestroyPopup();
        }

        #endregion
        
        
        #region Popup
        
        /// <summary>
        /// The popup is parented to the enclosing canvas with its scale reset and attached to
        /// hoverAttachPoint once; after that it is only refilled and summoned.
        /// </summary>
        private void SpawnPopup()
        {
            if (ability == null)
            {
                return;
            }

            if (popup == null)
            {
                popup = Instantiate(popupPrefab);
                popup.transform.SetParent(canvas.transform);
                popup.transform.localScale = Vector3.one;
                
                popup.hoverPopup.AttachTo(hoverAttachPoint);
            }
            
            popup.SetAbility(ability);
            popup.hoverPopup.Summon();
        }

        /// <summary>
        /// Only dismisses the popup; the instance is kept for the next hover.
        /// </summary>
        private void DestroyPopup()
        {
            if (popup == null)
            {
                return;
            }

            popup.hoverPopup.Dismiss();
        }
        
        #endregion
    }
}
