/*
 * Runs the player's turn panel for a sword. EquipTo binds the resource displays, creates one
 * ability and one pooled button per definition plus a separate end-turn ability, and hooks the
 * button list's focus events. ResolveInput refills resources and returns a promise that stays
 * pending until PromiseEndTurn resolves it. Focusing a button selects its ability. If it is
 * affordable, the avatar readies it and the panel aims; firing then spends costs and runs the
 * start, shoot and end chain before reselecting or ending the turn. The state field picks
 * per-frame work and which buttons accept input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.StatusEffects;
using BeastBreaker.UI;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vo;

namespace BeastBreaker.Player.Weapons
{
	public class SwordViewController3 : WeaponViewController
	{
		/// <summary>
		/// When set, every fire spends one action, and nothing is affordable once actions reach
		/// zero.
		/// </summary>
		public bool hasActions;
		public bool fillChargeEachTurn;
		/// <summary>
		/// When set, FireAbility passes a shoot time factor taken from the ability's cost instead
		/// of 1.
		/// </summary>
		public bool scaleMovementSpeedByCost;

		/// <summary>
		/// Within a turn: WaitingForInput, then WaitingForResolve while the avatar readies, Aiming
		/// until fire, and ResolvingAbility while the fire chain runs. WaitingForTurn holds between
		/// turns.
		/// </summary>
		enum State
		{
			WaitingForResolve,
			WaitingForInput,
			Aiming,
			ResolvingAbility,
			WaitingForTurn,
		}

		[RequireReference] public ButtonList abilityList;
		[RequireReference] public PrefabPool abilityButtonPool;
		[RequireReference] public Button endTurnButton;
		public TMP_Text secondsDisplay;

		public Avatar avatar { get; private set; }

		[RequireReference] public ResourceView actionsDisplay;
		[RequireReference] public ResourceView healthDisplay;
		[RequireReference] public ResourceView blockDisplay;
		[RequireReference] public ResourceView chargeDisplay;
		[RequireReference] public ResourceView speedDisplay;
		[RequireReference] public EntityStatusEffectsView statusEffectsView;

		[RequireReference] public CanvasGroup canvasGroup;

		State state;

		/// <summary>
		/// Created by ResolveInput and returned to its caller; resolving it ends the player's turn.
		/// </summary>
		RSG.Promise inputPromise;
		/// <summary>
		/// Holds the fire chain; while it is pending, end-turn clicks are ignored.
		/// </summary>
		RSG.Promise abilityPromise;

		bool isInputting
		{
			get
			{
				return inputPromise != null && inputPromise.IsPending();
			}
		}

		bool isResolvingAbility
		{
			get
			{
				return abilityPromise != null && abilityPromise.IsPending();
			}
		}

		/// <summary>
		/// Checks only playerAbilities, so the end-turn ability never keeps the turn going.
		/// </summary>
		bool canAffordAnyAbility
		{
			get
			{
				if (hasActions && avatar.actions <= 0)
				{
					return false;
				}
				return playerAbilities.Any(a => a.cost <= avatar.charge);
			}
		}

		[RequireReference] public PlayerAbilityDefinition endTurnDef;
		[RequireReference] public List<PlayerAbilityDefinition> playerAbilityDefs;
		List<PlayerAbility> playerAbilities;
		List<PlayerAbilityView> abilityViews;
		PlayerAbility selectedAbility;
		PlayerAbility endTurnAbility;

		public override void EquipTo(Avatar avatar)
		{
			this.avatar = avatar;
			avatar.weapon = this;
			if (hasActions)
			{
				actionsDisplay.SetResource(avatar.actions);
			}
			healthDisplay.SetResource(avatar.entity.health);
			blockDisplay.SetResource(avatar.entity.block);
			chargeDisplay.SetResource(avatar.charge);
			speedDisplay.SetResource(avatar.projectile.speed);
			statusEffectsView.SetEntity(avatar.entity);

			playerAbilities = new List<PlayerAbility>();
			foreach (PlayerAbilityDefinition def in playerAbilityDefs)
			{
				PlayerAbility playerAbility = def.GetNewInstance(avatar.gameObject);
				playerAbilities.Add(playerAbility);
			}

			abilityButtonPool.DespawnAll();
			abilityViews = new List<PlayerAbilityView>();
			foreach (PlayerAbility playerAbility in playerAbilities)
			{
				var abilityView = abilityButtonPool.Spawn<PlayerAbilityView>();
				abilityView.SetAbility(playerAbility);
				abilityView.onClickAbility += OnClickAbility;
				abilityViews.Add(abilityView);

				// Buttons enter the list in definition order, and the end-turn button is appended
				// last below.
				abilityList.buttons.Add(abilityView.button);
			}

			endTurnAbility = endTurnDef.GetNewInstance(avatar.gameObject);
			// A sibling index beyond the child count moves the end-turn button after all spawned
			// ability buttons.
			endTurnButton.transform.SetSiblingIndex(Int32.MaxValue);

			abilityList.buttons.Add(endTurnButton);

			EnterState(State.WaitingForTurn);
			ButtonList.pendingFocusList = abilityList;

			abilityList.onChangeFocus += OnChangeButtonFocus;
			abilityList.onLoseFocus += OnLoseButtonFocus;
		}

		public override void Unequip()
		{
			foreach (PlayerAbilityView abilityView in abilityViews)
			{
				abilityView.onClickAbility -= OnClickAbility;
				abilityView.ClearAbility();
			}
			playerAbilities.Clear();
			abilityViews.Clear();
			abilityList.buttons.Clear();
			abilityButtonPool.DespawnAll();

			abilityList.onChangeFocus -= OnChangeButtonFocus;
			abilityList.onLoseFocus -= OnLoseButtonFocus;

			avatar = null;
		}

		/// <summary>
		/// Refilling before WaitingForInput lets EnableAffordableAbilities judge the refilled
		/// actions and charge.
		/// </summary>
		public override IPromise ResolveInput()
		{
			if (hasActions)
			{
				avatar.actions.SetAmount(avatar.actions.max);
			}
			if (fillChargeEachTurn)
			{
				avatar.charge.FillToMax();
			}
			
			inputPromise = new RSG.Promise();
			EnterState(State.WaitingForInput);

			return inputPromise;
		}

		private void OnEnable()
		{
			endTurnButton.onClick.AddListener(OnClickEndTurn);
		}

		private void OnDisable()
		{
			endTurnButton.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// WaitingForResolve locks the whole panel while readying. ResolvingAbility keeps the panel
		/// on but disables each ability button, so only the end-turn button stays clickable, and
		/// OnClickEndTurn ignores it then.
		/// </summary>
		void EnterState(State enteringState)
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

		void Update()
		{
			switch (state)
			{
				case State.Aiming:
					UpdateAiming();
					break;
				case State.ResolvingAbility:
					UpdateSecondsTimer();
					break;
			}
		}

		/// <summary>
		/// With a mouse, a left press fires only when this frame's pointer gave a valid aim. On
		/// touch, a moving slide aims and the slide's end fires.
		/// </summary>
		void UpdateAiming()
		{
			if (DeviceManager.I.hasMouse)
			{
				if (AimAbility(Input.mousePosition))
				{
					if (Input.GetMouseButtonDown(0))
					{
						FireAbility();
					}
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
		/// Points over UI or off screen stop aiming and return false. Only the angle of delta feeds
		/// the aim, so the pointer's distance from the avatar does not change it.
		/// </summary>
		bool AimAbility(Vector2 screenPoint)
		{
			if (VoInput.IsOverlappingCanvas(screenPoint) || !VoInput.IsOnScreen(screenPoint))
			{
				avatar.StopAiming();
				return false;
			}

			Vector2 delta = VoSingleton<WorldCamera>.I.GetWorldPos(screenPoint) - avatar.transform.position;
			Vector2 aim = VoHelp2D.GetVector(VoHelp2D.GetAngle(delta), 1f);
			avatar.AimProjectiles(aim);

			return true;
		}

		void FireAbility()
		{
			// Entering ResolvingAbility first disables the ability buttons so no other pick
			// happens while this one resolves.
			EnterState(State.ResolvingAbility);
			if (hasActions)
			{
				avatar.actions.Lose(1);
			}
			// Charge is spent only for positive costs, truncated to int by the cast.
			if (selectedAbility.cost > 0)
			{
				avatar.charge.Lose((int)selectedAbility.cost);
			}
			float timeFactor = 1f;
			if (scaleMovementSpeedByCost)
			{
				// Cost 5 gives a factor of 1 and cost 1 gives 5; a cost of 0 counts as 1.
				timeFactor = 5f / Mathf.Max(1, (int)selectedAbility.cost);
			}
			// The shoot step runs on the FightManager singleton's avatar, not the avatar field;
			// errors in the chain are only logged.
			abilityPromise = avatar.StartAbility()
				.Then(() => { return VoSingleton<FightManager>.I.avatar.ResolveShoot(timeFactor); })
				.Then(() => { return avatar.EndAbility(); })
				.Then(() => { return MaybeEndTurn(); })
				.Catch(e => { Debug.LogError(e); }) as RSG.Promise;
		}

		/// <summary>
		/// Shows the projectile's remaining steps on the selected ability's overlay, such as "3
		/// steps", and blanks it at zero. The end-turn ability is skipped because it has no view.
		/// </summary>
		void UpdateSecondsTimer()
		{
			if (selectedAbility == endTurnAbility)
			{
				return;
			}
			if (avatar.projectile.stepsRemaining > 0)
			{
				GetAbilityView(selectedAbility).textOverlay.text = $"{avatar.projectile.stepsRemaining} steps";
			}
			else
			{
				GetAbilityView(selectedAbility).textOverlay.text = "";
			}
		}

		/// <summary>
		/// Toggles focus on the end-turn button; focusing it makes OnChangeButtonFocus select the
		/// end-turn ability.
		/// </summary>
		void OnClickEndTurn()
		{
			if (isResolvingAbility)
			{
				return;
			}
			if (abilityList.selectedButton == endTurnButton)
			{
				abilityList.LoseFocus(true);
			}
			else
			{
				abilityList.Focus(endTurnButton);
			}
		}

		void OnClickAbility(PlayerAbility ability)
		{
			PlayerAbilityView abilityView = GetAbilityView(ability);
			if (abilityList.selectedButton == abilityView.button)
			{
				abilityList.LoseFocus(true);
			}
			else
			{
				abilityList.Focus(abilityView.button);
			}
		}

		/// <summary>
		/// Maps the focused button to its ability. An unaffordable pick flashes the charge display
		/// but is still selected, and refocusing the selected ability only deselects it.
		/// </summary>
		void OnChangeButtonFocus()
		{
			PlayerAbility ability = null;
			Button button = abilityList.selectedButton as Button;
			if (button == endTurnButton)
			{
				ability = endTurnAbility;
			}
			else
			{
				ability = button.GetComponentInParent<PlayerAbilityView>().ability;
			}

			if (ability.cost > avatar.charge)
			{
				chargeDisplay.Flash();
			}
			if (selectedAbility != null)
			{
				bool thisWasAlreadySelected = selectedAbility == ability;
				DeselectAbility(selectedAbility);
				if (thisWasAlreadySelected)
				{
					return;
				}
			}
			if (ability != null)
			{
				SelectAbility(ability);
			}
		}

		void OnLoseButtonFocus()
		{
			if (selectedAbility != null)
			{
				DeselectAbility(selectedAbility);
			}
		}

		/// <summary>
		/// The null-conditional covers the end-turn ability, which has no view. An unaffordable
		/// ability stays selected without being readied.
		/// </summary>
		void SelectAbility(PlayerAbility ability)
		{
			GetAbilityView(ability)?.animator.SetBool("StaySelected", true);
			selectedAbility = ability;
			if (CanAfford(ability))
			{
				EnterState(State.WaitingForResolve);
				avatar.ReadyAbility(ability)
					.Then(() => { EnterState(State.Aiming); })
					.Catch(e => { Debug.LogError(e); });
			}
		}

		void DeselectAbility(PlayerAbility ability)
		{
			GetAbilityView(ability)?.animator.SetBool("StaySelected", false);
			selectedAbility = null;
			avatar.StopAiming();
			// Input is enabled at once, and again when unreadying finishes if the panel still waits
			// for input then, so the panel never waits on the animation.
			EnterState(State.WaitingForInput);
			avatar.UnreadyAbility(ability)
				.Then(() => { if (state == State.WaitingForInput) EnterState(State.WaitingForInput); })
				.Catch(e => { Debug.LogError(e); });
		}

		/// <summary>
		/// Unaffordable abilities are darkened but still clickable, so picking one can flash the
		/// charge display.
		/// </summary>
		void EnableAffordableAbilities()
		{
			foreach (PlayerAbilityView abilityView in abilityViews)
			{
				abilityView.SetDark(!CanAfford(abilityView.ability));
				abilityView.button.interactable = true;
			}
		}

		void DisableAbilities()
		{
			foreach (PlayerAbilityView abilityView in abilityViews)
			{
				abilityView.SetDark(true);
				abilityView.button.interactable = false;
			}
		}

		/// <summary>
		/// Example: cost 3 with 2 charge returns false, and with hasActions set and 0 actions every
		/// ability returns false.
		/// </summary>
		bool CanAfford(PlayerAbility ability)
		{
			if (hasActions && avatar.actions == 0)
			{
				return false;
			}
			if (ability.cost > avatar.charge)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns null for abilities without a view, such as the end-turn ability; SingleOrDefault
		/// throws if two views hold the same ability.
		/// </summary>
		PlayerAbilityView GetAbilityView(PlayerAbility ability)
		{
			return abilityViews.SingleOrDefault(v => v.ability == ability);
		}

		/// <summary>
		/// Without a pending input promise this resolves at once and changes nothing. Otherwise it
		/// locks the panel now and resolves the input promise once a 0.25 wait completes.
		/// </summary>
		IPromise PromiseEndTurn()
		{
			if (!isInputting)
			{
				Debug.Log("inputting");
				return Promise.Resolved();
			}
			EnterState(State.WaitingForTurn);

			return PromiseClock.Wait(0.25f).Then(() =>
			{
				inputPromise.Resolve();
			});
		}

		/// <summary>
		/// After each ability other than end turn the same ability is reselected while anything is
		/// still affordable; otherwise the turn ends.
		/// </summary>
		IPromise MaybeEndTurn()
		{
			// Captured first because DeselectAbility clears selectedAbility.
			PlayerAbility previousAbility = selectedAbility;
			DeselectAbility(previousAbility);

			if (previousAbility != endTurnAbility && canAffordAnyAbility)
			{
				EnterState(State.WaitingForInput);
				SelectAbility(previousAbility);
				return Promise.Resolved();
			}
			return PromiseEndTurn();
		}
	}
}
