/*
 * Runs the player's turn UI for a spellbook weapon, using a select, aim, fire and end-turn cycle
 * driven by a private State value and promise chains. Slots 0 and 1 hold two fixed abilities.
 * Slots 2 and 3 show a spread: a pair of consecutive ability definitions that ShuffleSpread picks
 * at random on equip and at the start of every turn. Actions are optional and governed by
 * hasActions, so without them a turn lasts until the charge covers no ability on screen or the
 * player ends it. ResolveInput's promise resolves only when the turn ends.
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
    public class SpellbookViewController : WeaponViewController {
        /// <summary>
        /// When false, actions are not displayed, not refilled each turn, not spent by firing and
        /// not required by CanAfford, so charge alone limits the turn.
        /// </summary>
        public bool hasActions = false;
        /// <summary>
        /// When set, ResolveInput refills charge to its maximum at the start of every turn.
        /// </summary>
        public bool fillChargeEachTurn = false;
        /// <summary>
        /// When set, FireAbility scales ResolveShoot's time factor by the ability's cost instead of
        /// using 1.
        /// </summary>
        public bool scaleMovementSpeedByCost = false;

        /// <summary>
        /// Needs at least four entries: views 0 and 1 hold the fixed abilities, and views 2 and 3
        /// hold the current spread.
        /// </summary>
        [RequireReference] public List<PlayerAbilityView> abilityViews;
        [RequireReference] public Button endTurnButton;

        [RequireReference] public ResourceView actionsDisplay;
        [RequireReference] public ResourceView healthDisplay;
        [RequireReference] public ResourceView blockDisplay;
        [RequireReference] public ResourceView chargeDisplay;
        [RequireReference] public EntityStatusEffectsView statusEffectsView;
        [RequireReference] public CanvasGroup canvasGroup;

        /// <summary>
        /// Entries 0 and 1 are the fixed abilities; the rest are read as consecutive pairs starting
        /// at index 2.
        /// </summary>
        [RequireReference] public List<PlayerAbilityDefinition> playerAbilityDefs;

        private State state;
        private Promise inputPromise;
        private Promise abilityPromise;

        private List<PlayerAbility> playerAbilities;
        private PlayerAbility selectedAbility;
        /// <summary>
        /// Start index of the pair shown in slots 2 and 3. It is -1 before the first shuffle, so a
        /// guaranteed-new pick may then choose any pair.
        /// </summary>
        private int onSpread = -1;

        public Avatar avatar { get; private set; }

        /// <summary>
        /// True only while the promise from ResolveInput is pending, meaning a turn is open.
        /// </summary>
        private bool isInputting => inputPromise != null && inputPromise.IsPending();
        /// <summary>
        /// True while a firing chain runs; OnClickEndTurn checks it so a turn cannot end mid-shot.
        /// </summary>
        private bool isResolvingAbility => abilityPromise != null && abilityPromise.IsPending();
        /// <summary>
        /// Looks only at abilities currently on screen, so a spread the charge cannot cover counts
        /// as unaffordable even if another pair would fit.
        /// </summary>
        private bool canAffordAnyAbility => (!hasActions || avatar.actions > 0) && abilityViews.Any(av => av.ability.cost <= avatar.charge);

        /// <summary>
        /// Creates one ability instance per definition, shows the first two in views 0 and 1 and
        /// hides the rest. ShuffleSpread then reactivates views 2 and 3 with a random pair, and the
        /// panel waits locked for ResolveInput.
        /// </summary>
        public override void EquipTo(Avatar avatar) {
            this.avatar = avatar;
            this.avatar.weapon = this;

            if (hasActions) {
                actionsDisplay.SetResource(this.avatar.actions);
            }
            healthDisplay.SetResource(this.avatar.entity.health);
            blockDisplay.SetResource(this.avatar.entity.block);
            chargeDisplay.SetResource(this.avatar.charge);
            statusEffectsView.SetEntity(this.avatar.entity);

            playerAbilities = new List<PlayerAbility>();
            foreach (PlayerAbilityDefinition def in playerAbilityDefs) {
                playerAbilities.Add(def.GetNewInstance(this.avatar.gameObject));
            }

            for (int i = 0; i < abilityViews.Count; i++) {
                if (i < 2) {
                    PlayerAbility ability = playerAbilities[i];
                    abilityViews[i].gameObject.SetActive(true);
                    abilityViews[i].SetAbility(ability);
                    abilityViews[i].SetKeyHint(i);
                    abilityViews[i].onClickAbility += OnClickAbility;
                } else {
                    abilityViews[i].gameObject.SetActive(false);
                }
            }

            ShuffleSpread(false);

            EnterState(State.WaitingForTurn);
        }

        /// <summary>
        /// Removes the handlers added by EquipTo and ShuffleSpread and clears every view, then
        /// drops the avatar.
        /// </summary>
        public override void Unequip() {
            foreach (PlayerAbilityView av in abilityViews) {
                av.onClickAbility -= OnClickAbility;
                av.ClearAbility();
            }
            avatar = null;
        }

        /// <summary>
        /// Refills actions to their own maximum only when hasActions is set, then draws a new
        /// spread that may repeat the last one, and returns a promise that stays pending until the
        /// turn ends.
        /// </summary>
        public override IPromise ResolveInput() {
            if (hasActions) {
                avatar.actions.SetAmount(avatar.actions.max);
            }
            if (fillChargeEachTurn) {
                avatar.charge.FillToMax();
            }
            ShuffleSpread(false);
            inputPromise = new Promise();
            EnterState(State.WaitingForInput);
            return inputPromise;
        }

        /// <summary>
        /// Candidate starts are even indices from 2 up to, but not including, the definition count.
        /// With six definitions they are 2 and 4, and picking 4 shows definitions 4 and 5. With
        /// guaranteeNewSpread, the current start is filtered out, so from spread 2 it must pick 4.
        /// Each pick also reads onSpread + 1, so both members of the chosen pair must exist.
        /// </summary>
        public IPromise ShuffleSpread(bool guaranteeNewSpread) {
            List<int> spreadChoices = new List<int>();
            for (int i = 2; i < playerAbilityDefs.Count; i += 2) {
                spreadChoices.Add(i);
            }

            onSpread = Vo.VoHelp.PickRandom(spreadChoices, index => guaranteeNewSpread ? index != onSpread : true);
            for (int i = 0; i < 2; i++) {
                int viewIndex = i + 2;
                abilityViews[viewIndex].gameObject.SetActive(true);
                abilityViews[viewIndex].SetAbility(playerAbilities[onSpread + i]);
                abilityViews[viewIndex].SetKeyHint(viewIndex);
                // The handler is assigned rather than added, so repeated shuffles leave one
                // subscription per view instead of stacking them.
                abilityViews[viewIndex].onClickAbility = OnClickAbility;
            }
            // All the work above is synchronous, so the returned promise is already resolved.
            return Promise.Resolved();
        }

        /*
        MonoBehaviour Methods
        */

        private void OnEnable() {
            // Each enable adds this handler; each disable strips every runtime listener from the
            // button.
            endTurnButton.onClick.AddListener(OnClickEndTurn);
        }

        private void OnDisable() {
            endTurnButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Sets canvas interactivity and button appearance for the new phase before storing it.
        /// WaitingForInput recomputes which buttons look affordable, while ResolvingAbility and
        /// WaitingForTurn darken and lock all of them.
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
        /// Ability keys are read only while choosing or aiming, and pointer aiming only while
        /// aiming.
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
        /// Reads views 0 to 3 by index, so there must be at least four. Only the first pressed
        /// action in this order is handled in a frame.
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
        /// A mouse aims every frame and fires on a left click only when the aim is valid. Touch
        /// input aims during a slide and fires when the slide ends.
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
        /// Gives up the aim and returns false over a UI canvas or off screen. Otherwise it turns
        /// the world-space offset from the avatar into a unit direction via its angle.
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
        /// Pays the cost, then chains the start animation, the shot, the end animation and
        /// MaybeEndTurn. No other ability's state changes, and a failure skips the remaining steps
        /// and is logged.
        /// </summary>
        private void FireAbility() {
            // don't move this up, or it will infinitely loop.
            EnterState(State.ResolvingAbility);

            // pay for the ability

            if (hasActions) {
                // Actions are spent only when the weapon uses them; otherwise each shot costs
                // charge alone.
                avatar.actions.Lose(1);
            }
            if (selectedAbility.cost > 0) {
                avatar.charge.Lose(selectedAbility.cost);
            }

            // With scaling on, a cost of 5 gives a factor of 1, a cost of 10 gives 0.5; a cost of
            // 0 counts as 1.
            float timeFactor = scaleMovementSpeedByCost ? 5f / Mathf.Max(1, selectedAbility.cost) : 1f;

            abilityPromise = avatar.StartAbility()
                .Then(() => VoSingleton<FightManager>.I.avatar.ResolveShoot(timeFactor))
                .Then(() => avatar.EndAbility())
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
            // Zeroes the action count before ending the turn, whether or not hasActions is set.
            avatar.actions.LoseAll();
            PromiseEndTurn()
                .Catch(e => { Debug.LogError(e); });
        }

        /// <summary>
        /// Clicking the selected ability again only deselects it. Choosing another ability whose
        /// cost exceeds the charge flashes the charge display and leaves nothing selected.
        /// </summary>
        private void OnClickAbility(PlayerAbility ability) {
            PlayerAbilityView view = GetAbilityView(ability);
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
        /// Marks the view and stores the ability. Aiming starts after the ready animation only if
        /// CanAfford passes, which with hasActions off depends on charge alone.
        /// </summary>
        private void SelectAbility(PlayerAbility ability) {
            var view = GetAbilityView(ability);
            if (view != null) {
                view.animator.SetBool("StaySelected", true);
            }

            selectedAbility = ability;
            if (CanAfford(ability)) {
                EnterState(State.WaitingForResolve);
                avatar.ReadyAbility(ability)
                    .Then(() => { EnterState(State.Aiming); })
                    .Catch(e => { Debug.LogError(e); });
            }
        }

        /// <summary>
        /// Clears the highlight, selection and aim at once. It moves to WaitingForInput immediately
        /// so the buttons update now, and the callback repeats that after the unready animation
        /// only if no later call has changed the state.
        /// </summary>
        private void DeselectAbility(PlayerAbility ability) {
            var view = GetAbilityView(ability);
            if (view != null) {
                view.animator.SetBool("StaySelected", false);
            }

            selectedAbility = null;
            avatar.StopAiming();
            EnterState(State.WaitingForInput);
            avatar.UnreadyAbility(ability)
                .Then(() => { if (state == State.WaitingForInput) EnterState(State.WaitingForInput); })
                .Catch(e => { Debug.LogError(e); });
        }

        /*
        Helpers
        */

        private void EnableAffordableAbilities() {
            // Unaffordable abilities stay clickable but darkened, so a click can still flash the
            // charge display.
            foreach (PlayerAbilityView av in abilityViews) {
                if (av.ability != null) {
                    av.SetDark(!CanAfford(av.ability));
                    av.button.interactable = true;
                }
            }
        }

        /// <summary>
        /// Darkens and locks every view, including hidden ones.
        /// </summary>
        private void DisableAbilities() {
            foreach (PlayerAbilityView av in abilityViews) {
                av.SetDark(true);
                av.button.interactable = false;
            }
        }

        /// <summary>
        /// With hasActions off, an ability costing 3 is affordable whenever the charge is at least
        /// 3, even with zero actions.
        /// </summary>
        private bool CanAfford(PlayerAbility ability) {
            if (hasActions && avatar.actions == 0) {
                return false;
            }
            if (ability.cost > avatar.charge) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the one view showing this ability instance, or null if none does.
        /// SingleOrDefault throws if two views hold it.
        /// </summary>
        private PlayerAbilityView GetAbilityView(PlayerAbility ability) {
            return abilityViews.SingleOrDefault(v => v.ability == ability);
        }

        /// <summary>
        /// If no turn is open, resolves at once. Otherwise it locks the panel, waits 0.25 seconds
        /// and resolves ResolveInput's promise so the turn sequence continues.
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
        /// After each shot, the ability is deselected and reselected if anything on screen is still
        /// affordable, so it can be fired again. If nothing is affordable, the turn ends
        /// automatically.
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
        /// WaitingForResolve covers the ready animation, Aiming takes aim and fire input,
        /// ResolvingAbility spans a firing chain, and WaitingForTurn lies outside the player's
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
