/*
 * Runs a sword turn panel whose ability views are fixed in the scene. EquipTo fills them in order
 * from the definitions and hides the rest, and while waiting or aiming each frame polls player 0's
 * input for four ability actions and end turn. ResolveInput refills resources and returns a
 * promise that PromiseEndTurn resolves. Picking an affordable ability readies it and enters
 * Aiming, where firing spends costs and runs the start, shoot and end chain. The same ability is
 * then reselected while anything is affordable; otherwise the turn ends.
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
	public class SwordViewController4 : WeaponViewController
	{
		public bool hasActions;
		public bool fillChargeEachTurn;
		public bool scaleMovementSpeedByCost;

		enum State
		{
			WaitingForResolve,
			WaitingForInput,
			Aiming,
			ResolvingAbility,
			WaitingForTurn,
		}

		/// <summary>
		/// View i shows playerAbilityDefs[i] with key hint i; UpdateControls reads views 0 to 3
		/// directly.
		/// </summary>
		[RequireReference] public List<Ability.PlayerAbilityView> abilityViews;
		[RequireReference] public Button endTurnButton;

		public Avatar avatar { get; private set; }

		[RequireReference] public ResourceView actionsDisplay;
		[RequireReference] public ResourceView healthDisplay;
		[RequireReference] public ResourceView blockDisplay;
		[RequireReference] public ResourceView chargeDisplay;
		[RequireReference] public EntityStatusEffectsView statusEffectsView;

		[RequireReference] public CanvasGroup canvasGroup;

		State state;

		RSG.Promise inputPromise;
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

		[RequireReference] public List<PlayerAbilityDefinition> playerAbilityDefs;
		List<PlayerAbility> playerAbilities;
		PlayerAbility selectedAbility;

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
			statusEffectsView.SetEntity(avatar.entity);

			playerAbilities = new List<PlayerAbility>();

			// Example: three definitions and four views fill views 0 to 2 and hide view 3.
			// Definitions beyond the view count are never instantiated.
			for (int i = 0; i < abilityViews.Count; i ++)
			{
				if (i < playerAbilityDefs.Count)
				{
					var def = playerAbilityDefs[i];
					PlayerAbility playerAbility = def.GetNewInstance(avatar.gameObject);
					playerAbilities.Add(playerAbility);

					var view = abilityViews[i];
					view.gameObject.SetActive(true);
					view.SetAbility(playerAbility);
					view.SetKeyHint(i);
					view.onClickAbility += OnClickAbility;
				}
				else
				{
					abilityViews[i].gameObject.SetActive(false);
				}
			}

			EnterState(State.WaitingForTurn);
		}

		/// <summary>
		/// Removes the click handler from every view, hidden ones included, which does nothing for
		/// views that never had it.
		/// </summary>
		public override void Unequip()
		{
			foreach (PlayerAbilityView abilityView in abilityViews)
			{
				abilityView.onClickAbility -= OnClickAbility;
				abilityView.ClearAbility();
			}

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

		/// <summary>
		/// Controls are also polled while aiming, so a key can switch or cancel the ability
		/// mid-aim.
		/// </summary>
		void Update()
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

		const int aimPrimaryAction = RewiredConsts.Action.AU0;
		const int aimSecondaryAction = RewiredConsts.Action.AU1;
		const int aimTertiaryAction = RewiredConsts.Action.AU2;
		const int aimQuaternaryAction = RewiredConsts.Action.AU3;
		const int aimEndTurnAction = RewiredConsts.Action.End;

		/// <summary>
		/// The else-if chain handles at most one action per frame, checked from the first ability
		/// key down to end turn.
		/// </summary>
		void UpdateControls()
		{
			Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
			if (player.GetButtonDown(aimPrimaryAction))
			{
				OnClickAbility(abilityViews[0].ability);
			}
			else if (player.GetButtonDown(aimSecondaryAction))
			{
				OnClickAbility(abilityViews[1].ability);
			}
			else if (player.GetButtonDown(aimTertiaryAction))
			{
				OnClickAbility(abilityViews[2].ability);
			}
			else if (player.GetButtonDown(aimQuaternaryAction))
			{
				OnClickAbility(abilityViews[3].ability);
			}
			else if (player.GetButtonDown(aimEndTurnAction))
			{
				OnClickEndTurn();
			}
		}

		/// <summary>
		/// A mouse fires on left press only with a valid aim; on touch, a moving slide aims and its
		/// end fires.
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
		/// Over UI or off screen this stops aiming and returns false; only the angle of delta feeds
		/// the aim, so pointer distance does not matter.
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
			// Disabling the ability views first keeps new picks out while costs are spent and the
			// chain runs.
			EnterState(State.ResolvingAbility);
			if (hasActions)
			{
				avatar.actions.Lose(1);
			}
			if (selectedAbility.cost > 0)
			{
				avatar.charge.Lose((int)selectedAbility.cost);
			}
			float timeFactor = 1f;
			// Example: cost 2 gives 5 / 2 = 2.5, and cost 0 or 1 gives 5.
			if (scaleMovementSpeedByCost)
			{
				timeFactor = 5f / Mathf.Max(1, (int)selectedAbility.cost);
			}
			// The shoot step uses the FightManager singleton's avatar; any error in the chain is
			// only logged.
			abilityPromise = avatar.StartAbility()
				.Then(() => { return VoSingleton<FightManager>.I.avatar.ResolveShoot(timeFactor); })
				.Then(() => { return avatar.EndAbility(); })
				.Then(() => { return MaybeEndTurn(); })
				.Catch(e => { Debug.LogError(e); }) as RSG.Promise;
		}

		/// <summary>
		/// Ignored while an ability resolves. Otherwise actions are emptied, the current pick is
		/// dropped and the turn ends.
		/// </summary>
		void OnClickEndTurn()
		{
			if (isResolvingAbility)
			{
				return;
			}
			avatar.actions.LoseAll();
			DeselectAbility(selectedAbility);
			PromiseEndTurn().Catch(e => { Debug.LogError(e); });
		}

		/// <summary>
		/// Picking the selected ability only deselects it. Picking another one deselects the old
		/// pick, then selects the new one if charge covers its cost; otherwise it flashes the
		/// charge display and leaves nothing selected.
		/// </summary>
		void OnClickAbility(PlayerAbility ability)
		{
			PlayerAbilityView abilityView = GetAbilityView(ability);

			// Computed before DeselectAbility, which clears selectedAbility.
			bool selectingNewAbility = selectedAbility != ability && ability != null;
			if (selectedAbility != null)
			{
				DeselectAbility(selectedAbility);
			}
			if (selectingNewAbility)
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
		/// With hasActions set and no actions left, the ability is marked selected but never
		/// readied.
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
			EnterState(State.WaitingForInput);
			avatar.UnreadyAbility(ability)
				.Then(() => { if (state == State.WaitingForInput) EnterState(State.WaitingForInput); })
				.Catch(e => { Debug.LogError(e); });
		}

		void EnableAffordableAbilities()
		{
			foreach (PlayerAbilityView abilityView in abilityViews)
			{
				// Skipping views with no ability keeps CanAfford from reading a null cost.
				if (abilityView.ability != null)
				{
					abilityView.SetDark(!CanAfford(abilityView.ability));
					abilityView.button.interactable = true;
				}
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
		/// Example: cost 4 with 4 charge returns true; with hasActions set and 0 actions it returns
		/// false.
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
		/// Null maps to null, so callers can pass an empty selection.
		/// </summary>
		PlayerAbilityView GetAbilityView(PlayerAbility ability)
		{
			if (ability == null)
			{
				return null;
			}
			return abilityViews.SingleOrDefault(v => v.ability == ability);
		}

		/// <summary>
		/// Without a pending input promise this resolves at once; otherwise it locks the panel and
		/// resolves the input promise once a 0.25 wait completes.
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
		/// Reselects the ability just fired whenever any ability is still affordable, and otherwise
		/// ends the turn.
		/// </summary>
		IPromise MaybeEndTurn()
		{
			PlayerAbility previousAbility = selectedAbility;
			DeselectAbility(previousAbility);

			if (canAffordAnyAbility)
			{
				EnterState(State.WaitingForInput);
				SelectAbility(previousAbility);
				return Promise.Resolved();
			}
			return PromiseEndTurn();
		}
	}
}
