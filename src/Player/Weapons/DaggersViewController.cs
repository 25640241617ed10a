/*
 * Runs the daggers weapon's turn UI, with the same state machine as the bow controller but
 * spending charge and per-ability dagger counts instead of ammo. EquipTo binds health, block,
 * charge, status effects and a per-turn charge display. It creates each dagger ability with its
 * own count resource. ResolveInput grants charge and opens a turn whose promise resolves when the
 * turn ends. Firing spends one dagger from a counted ability plus its charge cost, runs the
 * avatar's ability chain, and then either reselects the same ability or ends the turn. End-turn
 * requests are ignored while a shot is still resolving.
 */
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
    public class DaggersViewController : WeaponViewController
    {
        /// <summary>
        /// Charge added by ResolveInput each turn. At equip, chargePerTurnDisplay is given a
        /// separate Resource built from this value.
        /// </summary>
        public int chargePerTurn = 20;
        /// <summary>
        /// When set, charge is filled to its maximum before chargePerTurn is added in ResolveInput.
        /// </summary>
        public bool fillChargeEachTurn;
        /// <summary>
        /// When set, FireAbility scales the shot's time factor by charge cost, as in the comment
        /// there.
        /// </summary>
        public bool scaleMovementSpeedByCost;
        
        /// <summary>
        /// Slot i shows playerAbilityDefs[i]; hotkeys AU0 to AU3 read slots 0 to 3 by index.
        /// </summary>
        [RequireReference] public List<DaggerAbilityView> abilityViews;
        [RequireReference] public Button endTurnButton;
        [RequireReference] public ResourceView chargePerTurnDisplay;
        [RequireReference] public ResourceView healthDisplay;
        [RequireReference] public ResourceView blockDisplay;
        [RequireReference] public ResourceView chargeDisplay;
        [RequireReference] public EntityStatusEffectsView statusEffectsView;
        
        [RequireReference] public CanvasGroup canvasGroup;
        
        /// <summary>
        /// Definitions past abilityViews.Count are never instanced; views past the number of
        /// definitions are hidden.
        /// </summary>
        [RequireReference] public List<DaggerAbilityDefinition> playerAbilityDefs;

        /// <summary>
        /// Same states as the bow controller: readying, open input, aiming, shot in progress, and
        /// outside the player's turn.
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
        /// Created in ResolveInput and resolved only by PromiseEndTurn; isInputting reflects
        /// whether it is still pending.
        /// </summary>
        private Promise inputPromise;
        /// <summary>
        /// OnClickEndTurn checks whether this chain is still pending before it will end the turn.
        /// </summary>
        private Promise abilityPromise;
        
        private List<PlayerAbility> playerAbilities;
        
        /// <summary>
        /// Null when nothing is selected. It may hold an ability that has no daggers left, in which
        /// case no aiming starts.
        /// </summary>
        private PlayerDaggerAbility selectedAbility;

        public Avatar avatar { get; private set; }

        private bool isInputting => inputPromise != null && inputPromise.IsPending();
        private bool isResolvingAbility => abilityPromise != null && abilityPromise.IsPending();

        /// <summary>
        /// MaybeEndTurn uses this to keep the turn open while some dagger still has count and
        /// enough charge.
        /// </summary>
        private bool canAffordAnyAbility =>
            playerAbilities.Any(a => CanAfford(a as PlayerDaggerAbility));

        /// <summary>
        /// Subscribes each used view's click event, which Unequip removes. It ends in
        /// WaitingForTurn, so buttons stay locked until ResolveInput.
        /// </summary>
        public override void EquipTo(Avatar avatar)
        {
            this.avatar = avatar;
            avatar.weapon = this;
            
            chargePerTurnDisplay.SetResource(new Resource(chargePerTurn));
            healthDisplay.SetResource(avatar.entity.health);
            blockDisplay.SetResource(avatar.entity.block);
            chargeDisplay.SetResource(avatar.charge);
            statusEffectsView.SetEntity(avatar.entity);
            
            playerAbilities = new List<PlayerAbility>();

            for (var i = 0; i < abilityViews.Count; i++)
            {
                if (i < playerAbilityDefs.Count)
                {
                    // Each instance gets a fresh count Resource starting at daggerDef.baseCount,
                    // so dagger counts start over on every equip.
                    var newAbility = playerAbilityDefs[i].GetNewInstance(avatar.gameObject) as PlayerDaggerAbility;
                    newAbility.count = new Resource(newAbility.daggerDef.baseCount);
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
            foreach (DaggerAbilityView view in abilityViews)
            {
                view.onClickAbility -= OnClickAbility;
                view.ClearAbility();
            }

            avatar = null;
        }

        /// <summary>
        /// Ammo is not involved here. The turn opens after the optional fill and a gain of
        /// chargePerTurn.
        /// </summary>
        public override IPromise ResolveInput()
        {
            if(fillChargeEachTurn)
                avatar.charge.FillToMax();
            
            avatar.charge.Gain(chargePerTurn);

            inputPromise = new Promise();

            EnterState(State.WaitingForInput);

            return inputPromise;
        }

        private void OnEnable()
        {
            endTurnButton.onClick.AddListener(OnClickEndTurn);
        }

        private void OnDisable()
        {
            // RemoveAllListeners removes every listener on the button, not only OnClickEndTurn.
            endTurnButton.onClick.RemoveAllListeners();
        }
        
        /// <summary>
        /// Sets panel interactivity and button states for the state being entered, then records it.
        /// Only WaitingForInput recomputes which buttons look affordable.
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
        /// Hotkeys are read in both WaitingForInput and Aiming, so the selection can change while
        /// aiming. Aim and fire input are read only in Aiming.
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
            // Player 0's input only, with at most one action per frame, taken in the order AU0 to
            // AU3 and then End.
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
        /// A mouse click fires only when the cursor gives a valid aim. A slide aims while it moves
        /// and fires when it ends.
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
        /// Points over UI or off screen stop aiming and return false. Otherwise the
        /// avatar-to-world-point direction goes through an angle and back to a vector for
        /// AimProjectiles.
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
        /// Locks the buttons by entering ResolvingAbility before spending anything. A counted
        /// dagger loses one from its own count, and a positive charge cost is taken from the
        /// avatar.
        /// </summary>
        private void FireAbility()
        {
            EnterState(State.ResolvingAbility);

            if (selectedAbility.daggerDef.hasCount)
            {
                selectedAbility.count.Lose(1);
            }

            if (selectedAbility.cost > 0)
            {
                avatar.charge.Lose(selectedAbility.cost);
            }

            // With scaling on, a cost of 5 gives factor 1 and a cost of 2 gives 2.5; a zero cost
            // counts as 1.
            float timeFactor = scaleMovementSpeedByCost ? 5f / Mathf.Max(1, selectedAbility.cost) : 1f;
           
            // Runs StartAbility, ResolveShoot, EndAbility and MaybeEndTurn in order, logging any
            // error. It is kept so OnClickEndTurn can tell that a shot is still in progress.
            abilityPromise = avatar.StartAbility()
                .Then(() => FightManager.I.avatar.ResolveShoot(timeFactor)).Then(() => avatar.EndAbility())
                .Then(() => MaybeEndTurn())
                .Catch(e => Debug.LogError(e)) as Promise;
        }

        /// <summary>
        /// Ignored while a shot's chain is pending, so the turn cannot close mid-shot; MaybeEndTurn
        /// decides what happens once the shot ends.
        /// </summary>
        private void OnClickEndTurn()
        {
            if (isResolvingAbility) return;
            PromiseEndTurn().Catch((e) => Debug.LogError(e));
        }

        /// <summary>
        /// A second click on the selected dagger deselects it, and a click on another switches to
        /// it. If charge is short, the charge display flashes and the selection stays empty.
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
        /// Highlights and stores the ability even when its count is empty. Only when CanAfford
        /// passes does it lock the UI until ReadyAbility completes and then enter Aiming.
        /// </summary>
        private void SelectAbility(PlayerAbility ability)
        {
            GetAbilityView(ability)?.animator.SetBool("StaySelected", true);
            
            selectedAbility = ability as PlayerDaggerAbility;

            if (CanAfford(ability as PlayerDaggerAbility))
            {
                EnterState(State.WaitingForResolve);

                avatar.ReadyAbility(ability)
                    .Then(() => EnterState(State.Aiming))
                    .Catch(e => Debug.LogError(e));
            }
        }

        /// <summary>
        /// Clears the highlight, the selection and the aim, leaving the buttons shaded for the
        /// current charge and counts.
        /// </summary>
        private void DeselectAbility(PlayerAbility ability)
        {
            GetAbilityView(ability)?.animator.SetBool("StaySelected", false);
            
            selectedAbility = null;
            
            avatar.StopAiming();
            
            // Entered at once and again when unready resolves, unless the UI has moved on to
            // another state by then.
            EnterState(State.WaitingForInput);

            avatar.UnreadyAbility(ability)
                .Then(() => { if (state == State.WaitingForInput) EnterState(State.WaitingForInput); })
                .Catch(e => Debug.LogError(e));
        }

        /// <summary>
        /// Darkens unaffordable daggers but leaves every assigned button clickable, so clicks still
        /// reach OnClickAbility.
        /// </summary>
        private void EnableAffordableAbilities()
        {
            foreach (PlayerAbilityView abilityView in abilityViews)
            {
                if (abilityView.ability != null)
                {
                    abilityView.SetDark(!CanAfford(abilityView.ability as PlayerDaggerAbility));
                    abilityView.button.interactable = true;
                }
            }
        }
        
        private void DisableAbilities()
        {
            foreach (DaggerAbilityView abilityView in abilityViews)
            {
                abilityView.SetDark(true);
                abilityView.button.interactable = false;
            }
        }

        /// <summary>
        /// A counted dagger with none left is unaffordable whatever the charge. Otherwise only
        /// charge matters, and charge equal to the cost is enough.
        /// </summary>
        private bool CanAfford(PlayerDaggerAbility ability)
        {
            if (ability.daggerDef.hasCount && ability.count == 0) return false;
            if (ability.cost > avatar.charge) return false;

            return true;
        }

        /// <summary>
        /// Finds the view holding this exact ability instance, or returns null.
        /// </summary>
        private PlayerAbilityView GetAbilityView(PlayerAbility ability)
        {
            if (ability == null) return null;
            return abilityViews.SingleOrDefault(v => v.ability == ability);
        }

        /// <summary>
        /// Once inputPromise has resolved, further requests return a resolved promise without
        /// changing state. Otherwise it enters WaitingForTurn and resolves the turn promise after
        /// 0.25 seconds.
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
        /// Called after each shot. It deselects the used dagger; if any dagger is still affordable,
        /// it selects the same one again, and Aiming resumes only if that one can still be
        /// afforded. Otherwise the turn ends.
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
