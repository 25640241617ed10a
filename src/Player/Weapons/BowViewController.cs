/*
 * Runs the bow weapon's turn UI for the player. EquipTo binds the avatar's ammo, health, block,
 * charge and status effects to their views and creates one ability for each definition slot.
 * ResolveInput refills ammo, and optionally charge, and returns a promise that resolves when the
 * turn ends. Between those calls, EnterState and Update drive a small state machine that locks and
 * unlocks the panel, reads hotkeys and aim input, and fires the selected ability. After each shot,
 * MaybeEndTurn either selects the same ability again or ends the turn. EquipTo must run before
 * ResolveInput, because the other steps read avatar and playerAbilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.StatusEffects;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Vo;

namespace BeastBreaker.Player.Weapons
{
    public class BowViewController : WeaponViewController
    {
        /// <summary>
        /// When true, ResolveInput fills charge to its maximum at the start of each turn, right
        /// after ammo is refilled.
        /// </summary>
        public bool fillChargeEachTurn;
        /// <summary>
        /// When true, FireAbility passes 5 divided by the ability's charge cost to ResolveShoot as
        /// a time factor; when false the factor is 1.
        /// </summary>
        public bool scaleMovementSpeedByCost;
        
        /// <summary>
        /// Slot i shows playerAbilityDefs[i]. UpdateControls reads slots 0 to 3 by index for
        /// hotkeys AU0 to AU3.
        /// </summary>
        [RequireReference] public List<PlayerAbilityView> abilityViews;
        [RequireReference] public Button endTurnButton;
        [RequireReference] public ResourceView ammoDisplay;
        [RequireReference] public ResourceView healthDisplay;
        [RequireReference] public ResourceView blockDisplay;
        [RequireReference] public ResourceView chargeDisplay;
        [RequireReference] public EntityStatusEffectsView statusEffectsView;
        
        /// <summary>
        /// EnterState toggles this to allow or block input on the whole panel at once.
        /// </summary>
        [RequireReference] public CanvasGroup canvasGroup;
        
        /// <summary>
        /// Only the first abilityViews.Count definitions are instanced; views past the number of
        /// definitions are hidden.
        /// </summary>
        [RequireReference] public List<BowAbilityDefinition> playerAbilityDefs;

        /// <summary>
        /// WaitingForResolve covers a pending ReadyAbility, Aiming starts once readying completes,
        /// ResolvingAbility covers a shot in progress, and WaitingForTurn covers the time outside
        /// the player's turn.
        /// </summary>
        enum State
        {
            WaitingForResolve,
            WaitingForInput,
            Aiming,
            ResolvingAbility,
            WaitingForTurn
        }

        private State state;

        /// <summary>
        /// ResolveInput creates this each turn, and PromiseEndTurn is what resolves it; isInputting
        /// reads its pending state.
        /// </summary>
        private Promise inputPromise;
        /// <summary>
        /// Holds the chain started by FireAbility, which stays pending until MaybeEndTurn has run.
        /// </summary>
        private Promise abilityPromise;
        
        private List<PlayerAbility> playerAbilities;
        
        /// <summary>
        /// Null when nothing is selected. SelectAbility can set it even when ammo is short; in that
        /// case no aiming starts.
        /// </summary>
        private PlayerBowAbility selectedAbility;

        public Avatar avatar { get; private set; }

        private bool isInputting => inputPromise != null && inputPromise.IsPending();
        private bool isResolvingAbility => abilityPromise != null && abilityPromise.IsPending();

        /// <summary>
        /// MaybeEndTurn uses this to decide whether the turn continues after a shot.
        /// </summary>
        private bool canAffordAnyAbility =>
            playerAbilities.Any(a => CanAfford(a as PlayerBowAbility));

        /// <summary>
        /// Each view's click event is subscribed here and removed in Unequip. EquipTo ends in
        /// WaitingForTurn, so nothing is clickable until ResolveInput opens the turn.
        /// </summary>
        public override void EquipTo(Avatar avatar)
        {
            this.avatar = avatar;
            avatar.weapon = this;

            ammoDisplay.SetResource(avatar.ammo);
            healthDisplay.SetResource(avatar.entity.health);
            blockDisplay.SetResource(avatar.entity.block);
            chargeDisplay.SetResource(avatar.charge);
            statusEffectsView.SetEntity(avatar.entity);
            
            playerAbilities = new List<PlayerAbility>();

            for (var i = 0; i < abilityViews.Count; i++)
            {
                if (i < playerAbilityDefs.Count)
                {
                    // A new ability instance is created from the definition on every equip and
                    // attached to the avatar's GameObject.
                    PlayerAbility newAbility = playerAbilityDefs[i].GetNewInstance(avatar.gameObject);
                    playerAbilities.Add(newAbility);

                    abilityViews[i].gameObject.SetActive(true);
                    abilityViews[i].SetAbility(newAbility);
                    abilityViews[i].SetKeyHint(i);
                    abilityViews[i].onClickAbility += OnClickAbility;
                }
                else
                {
                    abilityViews[i].gameObject.SetActive(false);
                }
            }
            
            EnterState(State.WaitingForTurn);
        }

        public override void Unequip()
        {
            foreach (PlayerAbilityView view in abilityViews)
            {
                view.onClickAbility -= OnClickAbility;
                view.ClearAbility();
            }

            avatar = null;
        }

        /// <summary>
        /// Called when the player's turn begins. The returned promise stays pending until
        /// PromiseEndTurn resolves it after its 0.25 second wait.
        /// </summary>
        public override IPromise ResolveInput()
        {
            // Resets the ammo maximum to startingAmmo and fills to it, so every turn begins with
            // full ammo no matter what was spent before.
            avatar.ammo.SetMax(avatar.startingAmmo, ResourceMaxBehaviour.FillToMax);
            if(fillChargeEachTurn)
                avatar.charge.FillToMax();

            inputPromise = new Promise();

            EnterState(State.WaitingForInput);

            return inputPromise;
        }

        private void OnEnable()
        {
            endTurnButton.onClick.AddListener(OnClickEndTurn);
        }

        /// <summary>
        /// RemoveAllListeners clears every listener on the button, not only OnClickEndTurn.
        /// </summary>
        private void OnDisable()
        {
            endTurnButton.onClick.RemoveAllListeners();
        }
        
        /// <summary>
        /// Applies the canvas and button settings for the new state before recording it.
        /// WaitingForInput re-darkens any ability the player can no longer afford. ResolvingAbility
        /// and WaitingForTurn darken and disable every button.
        /// </summary>
        private void EnterState(State enteringState)
        {
            switch (enteringState)
            {
                case State.WaitingForResolve:
                    canvasGroup.interactable = false;
                    break;
                case State.WaitingForInput:
                    canvasGroup.interactable = true;
                    EnableAffordableAbilities();
                    break;
                case State.Aiming:
                    canvasGroup.interactable = true;
                    break;
                case State.ResolvingAbility:
                    canvasGroup.interactable = true;
                    DisableAbilities();
                    break;
                case State.WaitingForTurn:
                    canvasGroup.interactable = false;
                    DisableAbilities();
                    break;
            }

            state = enteringState;
        }

        /// <summary>
        /// Hotkeys are polled while aiming as well, so the player can switch or cancel an ability
        /// mid-aim. Aim input is read only in Aiming.
        /// </summary>
        private void Update()
        {
            if (state == State.Aiming || state == State.WaitingForInput)
            {
                UpdateControls();
            }
            
            switch (state)
            {
                case State.Aiming:
                    UpdateAiming();
                    break;
            }
        }

        private void UpdateControls()
        {
            // Reads player 0 only. The else-if chain handles at most one hotkey per frame, checked
            // in the order AU0, AU1, AU2, AU3, End.
            Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
            if (player.GetButtonDown(RewiredConsts.Action.AU0))
            {
                OnClickAbility(abilityViews[0].ability);
            }
            else if (player.GetButtonDown(RewiredConsts.Action.AU1))
            {
                OnClickAbility(abilityViews[1].ability);
            }
            else if (player.GetButtonDown(RewiredConsts.Action.AU2))
            {
                OnClickAbility(abilityViews[2].ability);
            }
            else if (player.GetButtonDown(RewiredConsts.Action.AU3))
            {
                OnClickAbility(abilityViews[3].ability);
            }
            else if (player.GetButtonDown(RewiredConsts.Action.End))
            {
                OnClickEndTurn();
            }
        }
        
        /// <summary>
        /// With a mouse, the aim follows the cursor each frame, and a left click fires only when
        /// AimAbility accepted the point. Without one, a slide gesture aims while it moves and
        /// fires when it ends.
        /// </summary>
        private void UpdateAiming()
        {
            if (DeviceManager.I.hasMouse)
            {
                if (AimAbility(Input.mousePosition))
                {
                    if (Input.GetMouseButtonDown(0))
                        FireAbility();
                }
            }
            else
            {
                Slide slide = VoInput.I.GetSlide();
                if (slide != null)
                {
                    if (slide.state == SlideState.End)
                    {
                        FireAbility();
                    }
                    else
                    {
                        AimAbility(slide.curPos);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false and stops aiming when the point is over a UI canvas or off screen.
        /// Otherwise it takes the direction from the avatar to the point's world position and turns
        /// it into an angle and back into a vector before passing it to AimProjectiles.
        /// </summary>
        private bool AimAbility(Vector2 screenPoint)
        {
            if (VoInput.IsOverlappingCanvas(screenPoint) ||
                !VoInput.IsOnScreen(screenPoint))
            {
                avatar.StopAiming();
                return false;
            }
            
            var dir = (Vector2)(WorldCamera.I.GetWorldPos(screenPoint) - avatar.transform.position);
            float angle = VoHelp2D.GetAngle(dir);
            
            avatar.AimProjectiles(VoHelp2D.GetVector(angle));
            return true;
        }

        /// <summary>
        /// Enters ResolvingAbility first, so the buttons are locked before any ammo or charge is
        /// spent. With scaling on, a cost of 5 gives a time factor of 1 and a cost of 10 gives 0.5.
        /// </summary>
        private void FireAbility()
        {
            EnterState(State.ResolvingAbility);
            
            avatar.ammo.Lose(selectedAbility.ammoCost);
            if (selectedAbility.cost > 0)
            {
                avatar.charge.Lose(selectedAbility.cost);
            }

            float timeFactor = scaleMovementSpeedByCost ? 5f / selectedAbility.cost : 1f;
           
            // The chain runs StartAbility, then ResolveShoot on the fight's avatar, then
            // EndAbility, then MaybeEndTurn. Any error is logged, and the result is stored so
            // isResolvingAbility can test it.
            abilityPromise = avatar.StartAbility()
                .Then(() => FightManager.I.avatar.ResolveShoot(timeFactor)).Then(() => avatar.EndAbility())
                .Then(() => MaybeEndTurn())
                .Catch(e => Debug.LogError(e)) as Promise;
        }

        /// <summary>
        /// Ending the turn throws away the remaining ammo. If no turn is open, PromiseEndTurn
        /// returns at once.
        /// </summary>
        private void OnClickEndTurn()
        {
            avatar.ammo.LoseAll();
            PromiseEndTurn().Catch((e) => Debug.LogError(e));
        }

        /// <summary>
        /// Clicking the selected ability toggles it off. Clicking a different one deselects the
        /// current ability first, and a null ability only deselects. If the new ability costs more
        /// charge than the avatar holds, the charge display flashes and nothing is selected.
        /// </summary>
        private void OnClickAbility(PlayerAbility ability)
        {
            PlayerAbilityView view = GetAbilityView(ability);
            
            bool selectingNew = (selectedAbility != ability) && (ability != null);
            
            if (selectedAbility != null)
                DeselectAbility(selectedAbility);

            if (selectingNew)
            {
                if (ability.cost > avatar.charge)
                {
                    chargeDisplay.Flash();
                    return;
                }
                SelectAbility(ability);
            }
        }
        
        /// <summary>
        /// Highlights the view and stores the ability whether or not it is affordable. Only an
        /// affordable ability is readied, and the UI stays locked in WaitingForResolve until
        /// ReadyAbility completes and Aiming begins.
        /// </summary>
        private void SelectAbility(PlayerAbility ability)
        {
            GetAbilityView(ability)?.animator.SetBool("StaySelected", true);
            
            selectedAbility = ability as PlayerBowAbility;

            if (CanAfford(ability as PlayerBowAbility))
            {
                EnterState(State.WaitingForResolve);

                avatar.ReadyAbility(ability)
                    .Then(() => EnterState(State.Aiming))
                    .Catch(e => Debug.LogError(e));
            }
        }

        /// <summary>
        /// Clears the selection and aim and returns to WaitingForInput at once. It enters
        /// WaitingForInput again when UnreadyAbility resolves, so button darkness reflects the
        /// final resources.
        /// </summary>
        private void DeselectAbility(PlayerAbility ability)
        {
            GetAbilityView(ability)?.animator.SetBool("StaySelected", false);
            
            selectedAbility = null;
            
            avatar.StopAiming();

            EnterState(State.WaitingForInput);

            avatar.UnreadyAbility(ability)
                .Then(() => EnterState(State.WaitingForInput))
                .Catch(e => Debug.LogError(e));
        }

        /// <summary>
        /// Every assigned button stays clickable. Unaffordable ones are only darkened, so a click
        /// on them still reaches OnClickAbility.
        /// </summary>
        private void EnableAffordableAbilities()
        {
            foreach (PlayerAbilityView abilityView in abilityViews)
            {
                if (abilityView.ability != null)
                {
                    abilityView.SetDark(!CanAfford(abilityView.ability as PlayerBowAbility));
                    abilityView.button.interactable = true;
                }
            }
        }

        private void DisableAbilities()
        {
            foreach (PlayerAbilityView abilityView in abilityViews)
            {
                abilityView.SetDark(true);
                abilityView.button.interactable = false;
            }
        }

        /// <summary>
        /// Ties count as affordable: 2 ammo covers an ammoCost of 2, and charge equal to the cost
        /// is enough.
        /// </summary>
        private bool CanAfford(PlayerBowAbility ability)
        {
            if (avatar.ammo < ability.ammoCost) return false;
            if (ability.cost > avatar.charge) return false;

            return true;
        }

        /// <summary>
        /// Matches by reference and returns null when no view holds the ability.
        /// </summary>
        private PlayerAbilityView GetAbilityView(PlayerAbility ability)
        {
            if (ability == null) return null;
            return abilityViews.SingleOrDefault(v => v.ability == ability);
        }

        /// <summary>
        /// Acts only while inputPromise is pending, so an end-turn request after the turn has
        /// closed resolves at once. Otherwise it locks the UI in WaitingForTurn and resolves
        /// inputPromise after 0.25 seconds.
        /// </summary>
        private IPromise PromiseEndTurn()
        {
            if (!isInputting)
            {
                Debug.Log("inputting");
                return Promise.Resolved();
            }
            
            EnterState(State.WaitingForTurn);
            
            return PromiseClock.Wait(0.25f).Then(() => inputPromise.Resolve());
        }

        /// <summary>
        /// Runs after every shot. It deselects the ability just used; if any ability is still
        /// affordable, it selects that same ability again, and reaching Aiming again depends on
        /// SelectAbility's own affordability check. Otherwise the turn ends.
        /// </summary>
        private IPromise MaybeEndTurn()
        {
            PlayerAbility abilityToReselect = selectedAbility;
            DeselectAbility(abilityToReselect);

            if (canAffordAnyAbility)
            {
                EnterState(State.WaitingForInput);
                SelectAbility(abilityToReselect);
                return Promise.Resolved();
            }

            return PromiseEndTurn();
        }
    }
}
