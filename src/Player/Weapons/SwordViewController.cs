/*
 * Drives the player's turn UI for one equipped avatar. It binds the resource and status displays,
 * spawns one ability button per configured definition, and runs a small state machine that decides
 * which controls respond. A turn starts when ResolveInput hands out a pending promise. Clicking an
 * affordable ability readies it and enters aiming, where Update turns mouse or touch input into an
 * aim direction and fires. Firing spends charge, chains the avatar's start, shoot and end steps,
 * deselects the ability and ends the turn, which resolves the input promise after a short delay.
 * EquipTo must run before any other call, since every path reads avatar and the ability lists.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.StatusEffects;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vo;

namespace BeastBreaker.Player.Weapons
{
public class SwordViewController : WeaponViewController
{
  /// <summary>
  /// UI modes. EnterState applies the control settings for each one, and Update acts only in Aiming
  /// and ResolvingAbility.
  /// </summary>
  private enum State
  {
    WaitingForResolve,
    WaitingForInput,
    Aiming,
    ResolvingAbility,
    WaitingForTurn
  }

  [SerializeField, RequireReference]
  public PrefabPool abilityButtonPool;
  [SerializeField, RequireReference]
  public Button endTurnButton;
  [SerializeField, RequireReference]
  public CanvasGroup endTurnGroup;
  [SerializeField]
  public TMP_Text secondsDisplay;
  [SerializeField, RequireReference]
  public ResourceView healthDisplay;
  [SerializeField, RequireReference]
  public ResourceView blockDisplay;
  [SerializeField, RequireReference]
  public ResourceView chargeDisplay;
  [SerializeField, RequireReference]
  public ResourceView speedDisplay;
  [SerializeField, RequireReference]
  public EntityStatusEffectsView statusEffectsView;
  [SerializeField, RequireReference]
  public CanvasGroup canvasGroup;
  [SerializeField]
  public StatusEffectValue startingStatus;
  [SerializeField]
  public List<PlayerAbilityDefinition> playerAbilityDefs;

  public Avatar avatar { get; private set; }

  /// <summary>
  /// Current mode, written only at the end of EnterState after its controls are applied.
  /// </summary>
  private State state;
  /// <summary>
  /// Replaced by each ResolveInput call and resolved by PromiseEndTurn; while it is pending, the
  /// player is taking a turn.
  /// </summary>
  private Promise inputPromise;
  /// <summary>
  /// Chain built by FireAbility; isResolvingAbility reports whether it is still pending.
  /// </summary>
  private Promise abilityPromise;
  private List<PlayerAbility> playerAbilities;
  private List<PlayerAbilityView> abilityViews;
  /// <summary>
  /// Null when no ability is selected. FireAbility and UpdateSecondsTimer read it and rely on a
  /// selection being in place.
  /// </summary>
  private PlayerAbilityView selectedAbilityView;

  private bool isInputting         => this.inputPromise   != null && PromiseHelpers.IsPending(this.inputPromise);
  private bool isResolvingAbility  => this.abilityPromise != null && PromiseHelpers.IsPending(this.abilityPromise);

  /// <summary>
  /// Binds the displays to the avatar's resources, builds a fresh instance of every ability
  /// definition on the avatar's GameObject, then spawns one pooled button per ability in the same
  /// order. DespawnAll first returns buttons left from an earlier equip. Controls stay locked in
  /// WaitingForTurn until ResolveInput starts a turn.
  /// </summary>
  public override void EquipTo(Avatar avatar)
  {
    this.avatar = avatar;
    avatar.weapon = this;
    this.healthDisplay.SetResource(avatar.entity.health);
    this.blockDisplay.SetResource(avatar.entity.block);
    this.chargeDisplay.SetResource(avatar.charge);
    this.speedDisplay.SetResource(avatar.projectile.speed);
    this.statusEffectsView.SetEntity(avatar.entity);

    playerAbilities = new List<PlayerAbility>();
    foreach (var playerAbilityDef in playerAbilityDefs)
    {
      var playerAbility = playerAbilityDef.GetNewInstance(avatar.gameObject);
      playerAbilities.Add(playerAbility);
    }

    abilityButtonPool.DespawnAll();
    abilityViews = new List<PlayerAbilityView>();
    foreach (var ability in playerAbilities)
    {
      var button = abilityButtonPool.Spawn<PlayerAbilityView>();
      button.SetAbility(ability);
      button.onClickAbility += OnClickAbility;
      abilityViews.Add(button);
    }

    EnterState(State.WaitingForTurn);
  }

  /// <summary>
  /// Unsubscribes each button before despawning, so a pooled button reused later no longer calls
  /// back into this controller.
  /// </summary>
  public override void Unequip()
  {
    foreach (var button in abilityViews)
    {
      button.onClickAbility -= OnClickAbility;
      button.ClearAbility();
    }
    playerAbilities.Clear();
    abilityViews.Clear();
    abilityButtonPool.DespawnAll();

    avatar = null;
  }

  /// <summary>
  /// Each turn gets a new promise. The caller waits on it, and PromiseEndTurn resolves it, either
  /// from the end-turn button or after an ability finishes.
  /// </summary>
  public override IPromise ResolveInput()
  {
    inputPromise = new Promise();
    EnterState(State.WaitingForInput);
    return inputPromise;
  }

  private void OnEnable()
  {
    endTurnButton.onClick.AddListener(EndTurn);
  }

  private void OnDisable()
  {
    // RemoveAllListeners drops every listener on this button, not only EndTurn.
    endTurnButton.onClick.RemoveAllListeners();
  }

  /// <summary>
  /// Setting CanvasGroup.interactable to false blocks input on every child control, so
  /// WaitingForResolve and WaitingForTurn lock the panel. Aiming leaves the ability buttons as
  /// WaitingForInput set them, so the selected ability can still be clicked to cancel.
  /// </summary>
  private void EnterState(State enteringState)
  {
    switch (enteringState)
    {
      case State.WaitingForResolve:
        this.canvasGroup.interactable = false;
        break;
      case State.WaitingForInput:
        this.canvasGroup.interactable = true;
        this.EnableAffordableAbilities();
        this.EnableNextTurnButton();
        break;
      case State.Aiming:
        this.canvasGroup.interactable = true;
        this.DisableNextTurnButton();
        break;
      case State.ResolvingAbility:
        this.canvasGroup.interactable = true;
        this.DisableAbilities();
        this.DisableNextTurnButton();
        break;
      case State.WaitingForTurn:
        this.canvasGroup.interactable = false;
        this.DisableAbilities();
        this.DisableNextTurnButton();
        break;
    }
    this.state = enteringState;
  }

  private void Update()
  {
    switch (this.state)
    {
      case State.Aiming:
        this.UpdateAiming();
        break;
      case State.ResolvingAbility:
        this.UpdateSecondsTimer();
        break;
    }
  }

  /// <summary>
  /// With a mouse, a left click fires only on a frame where the cursor gives a valid aim. On touch,
  /// releasing the slide fires at once without checking the last aim, and any other slide phase
  /// only updates the aim.
  /// </summary>
  private void UpdateAiming()
  {
    if (DeviceManager.I.hasMouse)
    {
      if (this.AimAbility(Input.mousePosition) && Input.GetMouseButtonDown(0))
      {
        this.FireAbility();
      }
    }
    else
    {
      var slide = VoInput.I.GetSlide();
      if (slide != null)
      {
        if (slide.state == SlideState.End)
        {
          this.FireAbility();
          return;
        }
        this.AimAbility(slide.curPos);
      }
    }
  }

  /// <summary>
  /// Returns false and stops aiming when the point is over UI or off screen. Otherwise it aims
  /// along the unit vector from the avatar to the point's world position, with z dropped by the
  /// Vector2 cast: an avatar at (0,0) and a point at (3,4) give roughly (0.6, 0.8).
  /// </summary>
  private bool AimAbility(Vector2 screenPoint)
  {
    if (VoInput.IsOverlappingCanvas(screenPoint) || !VoInput.IsOnScreen(screenPoint))
    {
      this.avatar.StopAiming();
      return false;
    }
   
    var fireDir = VoHelp2D.GetVector(
      angle:  VoHelp2D.GetAngle((Vector2)(WorldCamera.I.GetWorldPos(screenPoint) - this.avatar.transform.position)), 
      length: 1f
    );
    this.avatar.AimProjectiles(fireDir);
    return true;
  }

  /// <summary>
  /// Entering ResolvingAbility first disables the ability and end-turn controls before charge is
  /// spent. The chain runs start, shoot and end, then deselects and ends the turn. A rejection at
  /// any step skips the remaining steps and is logged.
  /// </summary>
  private void FireAbility()
  {
    this.EnterState(State.ResolvingAbility);
    this.avatar.charge.Lose((int)this.selectedAbilityView.ability.cost);
    this.abilityPromise = this.avatar.StartAbility()
      .Then(() => FightManager.I.avatar.ResolveShoot())
      .Then(() => this.avatar.EndAbility())
      .Then(() => {
        return this.DeselectAbility(this.selectedAbilityView.ability);
      })
      .Then(() => PromiseEndTurn())
      .Catch(e => {
        Debug.LogError(e);
      }) as Promise;
  }

  /// <summary>
  /// Shows the remaining projectile steps on the selected button while resolving, so 3 gives "3
  /// steps"; zero or less clears the text.
  /// </summary>
  private void UpdateSecondsTimer()
  {    
    if (this.avatar.projectile.stepsRemaining > 0)
      this.selectedAbilityView.textOverlay.text = $"{this.avatar.projectile.stepsRemaining} steps";
    else
      this.selectedAbilityView.textOverlay.text = "";
  }

  /// <summary>
  /// Flashes the charge display for an unaffordable click but carries on. A click on the selected
  /// ability only deselects it. A click on another ability first deselects the current one, then
  /// selects the new one if charge covers it.
  /// </summary>
  private void OnClickAbility(PlayerAbility ability)
  {
    if (ability.cost > this.avatar.charge)
    {
      this.chargeDisplay.Flash();
    }

    if (this.selectedAbilityView != null)
    {
      var isSameAbility = this.selectedAbilityView.ability == ability;
      this.DeselectAbility(this.selectedAbilityView.ability);

      if (isSameAbility) 
      {
        return;
      }
    }

    if (this.CanAfford(ability))
    {
      this.SelectAbility(ability);
    }
  }

  /// <summary>
  /// Marks the button, locks the panel while the avatar readies the ability, and switches to Aiming
  /// once that promise resolves.
  /// </summary>
  private void SelectAbility(PlayerAbility ability)
  {
    var view = this.GetAbilityView(ability);
    view.animator.SetBool("StaySelected", true);
    this.selectedAbilityView = view;

    this.EnterState(State.WaitingForResolve);
    this.avatar.ReadyAbility(ability)
      .Then(() => EnterState(State.Aiming))
      .Catch((e) => Debug.LogError(e));
  }

  /// <summary>
  /// Returns the unready promise so FireAbility can wait for it. The panel returns to
  /// WaitingForInput when it resolves, and errors are logged here rather than passed on.
  /// </summary>
  private IPromise DeselectAbility(PlayerAbility ability)
  {
    var view = this.GetAbilityView(ability);
    view.animator.SetBool("StaySelected", false);
    this.selectedAbilityView = null;

    this.EnterState(State.WaitingForResolve);
    return this.avatar.UnreadyAbility(ability)
      .Then(() => EnterState(State.WaitingForInput))
      .Catch((e) => Debug.LogError(e));
  }

  /// <summary>
  /// Every button stays clickable, and only unaffordable ones are darkened, so clicking one still
  /// reaches OnClickAbility and its charge flash.
  /// </summary>
  private void EnableAffordableAbilities()
  {
    foreach (var abilityView in this.abilityViews)
    {
      abilityView.SetDark(!CanAfford(abilityView.ability));
      abilityView.button.interactable = true;
    }
  }

  private void DisableAbilities()
  {
    foreach (var abilityView in this.abilityViews)
    {
      abilityView.SetDark(true);
      abilityView.button.interactable = false;
    }
  }

  private void EnableNextTurnButton()
  {
    this.endTurnButton.interactable = true;
    this.endTurnGroup.alpha = 1f;
  }

  private void DisableNextTurnButton()
  {
    this.endTurnButton.interactable = false;
    this.endTurnGroup.alpha = 0.25f;
  }

  /// <summary>
  /// A cost equal to the charge is affordable: cost 3 with charge 3 passes, while cost 3 with
  /// charge 2 fails.
  /// </summary>
  private bool CanAfford(PlayerAbility ability)
  {
    if (ability.cost > this.avatar.charge)
      return false;
    return true;
  }

  /// <summary>
  /// SingleOrDefault returns null when no view holds the ability and throws if more than one does,
  /// so each ability must sit on exactly one button.
  /// </summary>
  private PlayerAbilityView GetAbilityView(PlayerAbility ability)
  {
    return this.abilityViews.SingleOrDefault(v => v.ability == ability);
  }

  private void EndTurn()
  {
    PromiseEndTurn()
      .Catch(e => Debug.LogError(e));
  }

  /// <summary>
  /// Outside a turn it returns an already resolved promise, so the FireAbility chain still
  /// completes. Otherwise it locks the controls, waits a quarter second, then resolves the turn's
  /// input promise.
  /// </summary>
  private IPromise PromiseEndTurn()
  {
    if (!isInputting)
    {
      Debug.Log("inputting");
      return Promise.Resolved();
    }

    this.EnterState(State.WaitingForTurn);
    return PromiseClock.Wait(0.25f)
      .Then(() => this.inputPromise.Resolve());
  }
}
}
