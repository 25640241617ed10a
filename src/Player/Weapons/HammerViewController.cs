/*
 * Drives the player's turn UI for a hammer weapon: it binds resource displays and ability buttons
 * to an avatar, waits for a turn to start, then lets the player pick, aim and fire abilities until
 * the turn ends. ResolveInput opens a turn and returns a promise that PromiseEndTurn resolves when
 * the turn ends, whether from the button, the End action or running out of affordable abilities. A
 * private State value, assigned only through EnterState, decides which input is polled each frame
 * and which buttons respond. Firing spends one action and the ability's charge cost, shifts combo
 * counters between abilities, and chains avatar animations through promises before deciding
 * whether the turn continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.StatusEffects;
using RSG;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Player.Weapons {
    public class HammerViewController : WeaponViewController {
        /// <summary>
        /// When set, ResolveInput refills charge to its maximum at the start of every turn.
        /// </summary>
        public bool fillChargeEachTurn = false;
        /// <summary>
        /// When set, FireAbility hands ResolveShoot a time factor derived from the ability's cost
        /// instead of 1.
        /// </summary>
        public bool scaleMovementSpeedByCost = false;

        public int discountPerTurn = 20;

        /// <summary>
        /// Actions restored by ResolveInput each turn; each fired ability spends one, and at zero
        /// CanAfford refuses every ability.
        /// </summary>
        public int maxActions = 3;
        /// <summary>
        /// Upper bound of the combo resource that EquipTo creates for each ability.
        /// </summary>
        public int maxCombo = 5;

        [RequireReference] public List<HammerAbilityView> abilityViews;
        [RequireReference] public Button endTurnButton;

        [RequireReference] public ResourceView actionsDisplay;
        [RequireReference] public ResourceView healthDisplay;
        [RequireReference] public ResourceView blockDisplay;
        [RequireReference] public ResourceView chargeDisplay;
        [RequireReference] public EntityStatusEffectsView statusEffectsView;
        [RequireReference] public CanvasGroup canvasGroup;

        [RequireReference] public List<PlayerAbilityDefinition> playerAbilityDefs;

        /// <summary>
        /// Current phase of the turn; Update reads it to choose what to poll, and DeselectAbility's
        /// deferred callback reads it to decide whether to refresh the buttons.
        /// </summary>
        private State state;
        /// <summary>
        /// Created by ResolveInput and resolved by PromiseEndTurn; isInputting is true only while
        /// it is pending.
        /// </summary>
        private Promise inputPromise;
        /// <summary>
        /// Chain for the ability being fired; while it is pending OnClickEndTurn does nothing, so a
        /// turn cannot end mid-shot.
        /// </summary>
        private Promise abilityPromise;

        private List<PlayerAbility> playerAbilities;
        private PlayerHammerAbility selectedAbility;

        public Avatar avatar { get; private set; }

        private bool isInputting => inputPromise != null && inputPromise.IsPending();
        private bool isResolvingAbility => abilityPromise != null && abilityPromise.IsPending();
        /// <summary>
        /// True only with at least one action left and some ability whose cost fits the current
        /// charge.
        /// </summary>
        private bool canAffordAnyAbility => avatar.actions > 0 && playerAbilities.Any(a => CanAfford(a as PlayerHammerAbility));

        /// <summary>
        /// Pairs the i-th definition with the i-th view. With four views and three definitions,
        /// view 3 is hidden. Each ability gets a fresh combo resource from 0 up to maxCombo, and
        /// the panel starts in WaitingForTurn with every button locked until ResolveInput.
        /// </summary>
        public override void EquipTo(Avatar avatar) {
            this.avatar = avatar;
            this.avatar.weapon = this;

            actionsDisplay.SetResource(this.avatar.actions);
            healthDisplay.SetResource(this.avatar.entity.health);
            blockDisplay.SetResource(this.avatar.entity.block);
            chargeDisplay.SetResource(this.avatar.charge);
            statusEffectsView.SetEntity(this.avatar.entity);

            playerAbilities = new List<PlayerAbility>();

            for (int i = 0; i < abilityViews.Count; i++) {
                if (i < playerAbilityDefs.Count) {
                    var ability = playerAbilityDefs[i].GetNewInstance(this.avatar.gameObject) as PlayerHammerAbility;
                    ability.combo = new Resource(0, maxCombo, false);
                    playerAbilities.Add(ability);
                    abilityViews[i].gameObject.SetActive(true);
                    abilityViews[i].SetAbility(ability);
                    abilityViews[i].SetKeyHint(i);
                    abilityViews[i].onClickAbility += OnClickAbility;
                } else {
                    abilityViews[i].gameObject.SetActive(false);
                }
            }

            EnterState(State.WaitingForTurn);
        }

        /// <summary>
        /// Removes the handlers EquipTo added, so a later EquipTo does not register OnClickAbility
        /// twice on the same view.
        /// </summary>
        public override void Unequip() {
            foreach (HammerAbilityView av in abilityViews) {
                av.onClickAbility -= OnClickAbility;
                av.ClearAbility();
            }
            avatar = null;
        }

        /// <summary>
        /// Starts a turn by resetting actions to maxActions, for example back to 3 after all were
        /// spent, then returns a fresh promise that stays pending until the turn ends.
        /// </summary>
        public override IPromise ResolveInput() {
            avatar.actions.SetAmount(maxActions);
            if (fillChargeEachTurn) {
                avatar.charge.FillToMax();
            }
            inputPromise = new Promise();
            EnterState(State.WaitingForInput);
            return inputPromise;
        }

        /*
        MonoBehaviour Methods
        */

        private void OnEnable() {
            // Each enable adds this handler, and each disable removes every runtime listener on
            // the button.
            endTurnButton.onClick.AddListener(OnClickEndTurn);
        }

        private void OnDisable() {
            endTurnButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Applies the side effects of the new phase before recording it. WaitingForInput
        /// re-evaluates which buttons look affordable, ResolvingAbility and WaitingForTurn darken
        /// and lock every button, and WaitingForResolve and WaitingForTurn also make the whole
        /// canvas group non-interactable.
        /// </summary>
        private void EnterState(State enteringState) {
            switch (enteringState) {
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
        /// Keys are polled only while choosing or aiming, and the pointer only while aiming, so
        /// input during animations or outside the turn is ignored.
        /// </summary>
        private void Update() {
            if (state == State.Aiming || state == State.WaitingForInput) {
                UpdateControls();
            }
            if (state == State.Aiming) {
                UpdateAiming();
            }
        }

        /// <summary>
        /// Maps the four ability actions to views 0 to 3 by index, so abilityViews needs at least
        /// four entries. Only the first pressed action in this order is handled in a frame.
        /// </summary>
        private void UpdateControls() {
            Rewired.Player player = ReInput.players.GetPlayer(0);
            if (player.GetButtonDown(RewiredConsts.Action.AU0)) {
                OnClickAbility(abilityViews[0].ability);
            } else if (player.GetButtonDown(RewiredConsts.Action.AU1)) {
                OnClickAbility(abilityViews[1].ability);
            } else if (player.GetButtonDown(RewiredConsts.Action.AU2)) {
                OnClickAbility(abilityViews[2].ability);
            } else if (player.GetButtonDown(RewiredConsts.Action.AU3)) {
                OnClickAbility(abilityViews[3].ability);
            } else if (player.GetButtonDown(RewiredConsts.Action.End)) {
                OnClickEndTurn();
            }
        }

        /// <summary>
        /// With a mouse, the aim follows the cursor every frame, and a left click fires only when
        /// the cursor gave a valid aim. Without a mouse, an ongoing slide updates the aim and the
        /// end of the slide fires.
        /// </summary>
        private void UpdateAiming() {
            if (DeviceManager.I.hasMouse) {
                if (AimAbility(Input.mousePosition) && Input.GetMouseButtonDown(0)) {
                    FireAbility();
                }
            } else {
                Vo.Slide slide = SingletonManager<Vo.VoInput>.I.GetSlide();
                if (slide != null) {
                    if (slide.state == Vo.SlideState.End) {
                        FireAbility();
                    } else {
                        AimAbility(slide.curPos);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false and drops the aim when the point is over a UI canvas or off screen.
        /// Otherwise it converts the point to world space, takes the direction from the avatar, and
        /// rebuilds it from its angle as a vector of length 1 before passing it on.
        /// </summary>
        private bool AimAbility(Vector2 screenPoint) {
            if (Vo.VoInput.IsOverlappingCanvas(screenPoint) || !Vo.VoInput.IsOnScreen(screenPoint)) {
                avatar.StopAiming();
                return false;
            } else {
                Vector2 aim = Vo.VoHelp2D.GetVector(Vo.VoHelp2D.GetAngle(VoSingleton<WorldCamera>.I.GetWorldPos(screenPoint) - avatar.transform.position), 1);
                avatar.AimProjectiles(aim);
                return true;
            }
        }

        /// <summary>
        /// The promise chain runs, in order, the start animation, the shot, the end animation, the
        /// combo gain and then MaybeEndTurn. A failure at any step skips the remaining steps and is
        /// logged.
        /// </summary>
        private void FireAbility() {
            // don't move this up, or it will infinitely loop.
            EnterState(State.ResolvingAbility);

            // pay resources from other abilities
            foreach (PlayerAbility pa in playerAbilities) {
                // With abilities A, B and C and A fired, B and C each lose 1 combo now, while A
                // gains 1 only after its shot and end animation finish.
                if (pa != selectedAbility) {
                    (pa as PlayerHammerAbility).combo.Lose(1);
                }
            }
            avatar.actions.Lose(1);
            if (selectedAbility.cost > 0) {
                avatar.charge.Lose(selectedAbility.cost);
            }

            // With scaling on, a cost of 5 gives a factor of 1, a cost of 10 gives 0.5; a cost of
            // 0 counts as 1.
            float timeFactor = scaleMovementSpeedByCost ? 5f / Mathf.Max(1, selectedAbility.cost) : 1f;

            selectedAbility.usedThisTurn = true;
            abilityPromise = avatar.StartAbility()
                .Then(() => VoSingleton<FightManager>.I.avatar.ResolveShoot(timeFactor))
                .Then(() => avatar.EndAbility())
                .Then(() => { selectedAbility.combo.Gain(1); })
                .Then(() => MaybeEndTurn())
                .Catch(e => { Debug.LogError(e); }) as Promise;
        }

        /*
        Callbacks
        */

        private void OnClickEndTurn() {
            if (isResolvingAbility) {
                return;
            }
            // When no turn is open, PromiseEndTurn resolves without changing anything, so pressing
            // End outside a turn has no effect.
            PromiseEndTurn()
                .Catch(e => { Debug.LogError(e); });
        }

        /// <summary>
        /// Acts as a toggle. Clicking the selected ability again, or a view without an ability,
        /// only deselects. A different ability replaces the current one unless its cost exceeds the
        /// charge; then the charge display flashes and nothing stays selected.
        /// </summary>
        private void OnClickAbility(PlayerAbility ability) {
            HammerAbilityView view = GetAbilityView(ability);
            bool selectingNewAbility = selectedAbility != ability && ability != null;

            if (selectedAbility != null) {
                DeselectAbility(selectedAbility);
            }

            if (selectingNewAbility) {
                if (ability.cost > avatar.charge) {
                    chargeDisplay.Flash();
                } else {
                    SelectAbility(ability);
                }
            }
        }

        /// <summary>
        /// Marks the view and stores the ability. Only when CanAfford passes does it lock the panel
        /// in WaitingForResolve and move to Aiming after the avatar's ready animation. With zero
        /// actions left, the ability stays marked but aiming never starts.
        /// </summary>
        private void SelectAbility(PlayerAbility ability) {
            var view = GetAbilityView(ability);
            if (view != null) {
                view.animator.SetBool("StaySelected", true);
            }

            selectedAbility = ability as PlayerHammerAbility;
            if (CanAfford(ability as PlayerHammerAbility)) {
                EnterState(State.WaitingForResolve);
                avatar.ReadyAbility(ability)
                    .Then(() => { EnterState(State.Aiming); })
                    .Catch(e => { Debug.LogError(e); });
            }
        }

        /// <summary>
        /// Clears the StaySelected flag, the stored selection and the current aim immediately,
        /// before the unready animation plays.
        /// </summary>
        private void DeselectAbility(PlayerAbility ability) {
            var view = GetAbilityView(ability);
            if (view != null) {
                view.animator.SetBool("StaySelected", false);
            }

            selectedAbility = null;
            avatar.StopAiming();
            // WaitingForInput is entered twice: at once so buttons update, and again when the
            // unready animation finishes if nothing has moved the panel on by then.
            EnterState(State.WaitingForInput);
            avatar.UnreadyAbility(ability)
                .Then(() => { if (state == State.WaitingForInput) EnterState(State.WaitingForInput); })
                .Catch(e => { Debug.LogError(e); });
        }

        /*
        Helpers
        */

        private void EnableAffordableAbilities() {
            // Views holding an ability stay clickable even when unaffordable and are only
            // darkened, so a click can still reach OnClickAbility and flash the charge display.
            foreach (HammerAbilityView av in abilityViews) {
                if (av.ability != null) {
                    av.SetDark(!CanAfford(av.ability as PlayerHammerAbility));
                    av.button.interactable = true;
                }
            }
        }

        /// <summary>
        /// Darkens and locks every view, including hidden ones and views without an ability.
        /// </summary>
        private void DisableAbilities() {
            foreach (HammerAbilityView av in abilityViews) {
                av.SetDark(true);
                av.button.interactable = false;
            }
        }

        /// <summary>
        /// Affordable means at least one action left and a cost no higher than the charge; for
        /// example, a charge of 4 allows a cost of 4 but not 5.
        /// </summary>
        private bool CanAfford(PlayerHammerAbility ability) {
            if (avatar.actions == 0) {
                return false;
            }
            if (ability.cost > avatar.charge) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null for a null ability, otherwise the one view holding this instance.
        /// SingleOrDefault throws if two views hold it.
        /// </summary>
        private HammerAbilityView GetAbilityView(PlayerAbility ability) {
            if (ability == null) {
                return null;
            }
            return abilityViews.SingleOrDefault(v => v.ability == ability);
        }

        /// <summary>
        /// If no turn is open, resolves at once without changing state. Otherwise it locks the
        /// panel in WaitingForTurn, waits 0.25 seconds, then resolves the promise from ResolveInput
        /// so the caller's turn sequence moves on.
        /// </summary>
        private IPromise PromiseEndTurn() {
            if (!isInputting) {
                Debug.Log("inputting");
                return Promise.Resolved();
            }
            EnterState(State.WaitingForTurn);
            return PromiseClock.Wait(0.25f).Then(() => { inputPromise.Resolve(); });
        }

        /// <summary>
        /// Runs after each fired ability. The ability is deselected and, if anything is still
        /// affordable, reselected so it can be fired again straight away. If the reselected ability
        /// itself no longer fits, it is only marked. With nothing affordable, the turn ends by
        /// itself.
        /// </summary>
        private IPromise MaybeEndTurn() {
            PlayerAbility ability = selectedAbility;
            DeselectAbility(ability);

            if (canAffordAnyAbility) {
                EnterState(State.WaitingForInput);
                SelectAbility(ability);
                return Promise.Resolved();
            } else {
                return PromiseEndTurn();
            }
        }

        /// <summary>
        /// WaitingForResolve covers the ready animation, Aiming accepts aim and fire input,
        /// ResolvingAbility covers a firing chain, and WaitingForTurn lies outside the player's
        /// turn.
        /// </summary>
        private enum State {
            WaitingForResolve,
            WaitingForInput,
            Aiming,
            ResolvingAbility,
            WaitingForTurn
        }
    }
}
