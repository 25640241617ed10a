/*
 * Runs the same turn UI and state machine as a card hand. Ability instances go into a shuffled
 * deck, six are drawn into a hand shown on six fixed pooled buttons, and each fired ability is
 * discarded and replaced. The selection is an index into the button list rather than a view
 * reference, which also lets W and S move it from the keyboard. After an ability resolves,
 * FireAbility deselects it, DiscardAbility moves it to the discard pile, and RefreshAbilities
 * draws back up to six before the turn ends, refilling the deck from the discards when it runs
 * out.
 */
using System;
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
public class SwordViewController2 : WeaponViewController
{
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

  private State state;
  private Promise inputPromise;
  private Promise abilityPromise;
  /// <summary>
  /// Draw pile. RefreshAbilities draws from it and refills it from abilityDiscards when it is
  /// empty.
  /// </summary>
  private VoDeck<PlayerAbility> abilityDeck;
  /// <summary>
  /// Fired abilities waiting to be shuffled back into the deck.
  /// </summary>
  private List<PlayerAbility> abilityDiscards;
  /// <summary>
  /// The current hand. After each RefreshAbilities, its order matches abilityViews index for index.
  /// </summary>
  private List<PlayerAbility> playerAbilities;
  private List<PlayerAbilityView> abilityViews;
  /// <summary>
  /// -1 means nothing is selected, and selectedAbilityView then yields null.
  /// </summary>
  private int selectedAbilityIndex = -1;

  private bool isInputting         => this.inputPromise   != null && PromiseHelpers.IsPending(this.inputPromise);
  private bool isResolvingAbility  => this.abilityPromise != null && PromiseHelpers.IsPending(this.abilityPromise);
  private PlayerAbilityView selectedAbilityView => (selectedAbilityIndex != -1 ? abilityViews[selectedAbilityIndex] : null);

  /// <summary>
  /// Logs an error when fewer than six definitions exist, since the hand and buttons are fixed at
  /// six. It then puts one instance per definition into a shuffled deck, spawns six buttons and
  /// fills the hand.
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

    if (playerAbilityDefs.Count < 6)
    {
      Debug.LogError("Not enough abilities!");
    }
    abilityDeck = new VoDeck<PlayerAbility>();
    foreach (var playerAbilityDef in playerAbilityDefs)
    {
      abilityDeck.Add(playerAbilityDef.GetNewInstance(avatar.gameObject), 1);
    }
    abilityDeck.Shuffle();

    abilityDiscards = new List<PlayerAbility>();
    playerAbilities = new List<PlayerAbility>();

    abilityButtonPool.DespawnAll();
    abilityViews = new List<PlayerAbilityView>();
    // Buttons are spawned without abilities; RefreshAbilities assigns them.
    for (var i = 0; i < 6; i++)
    {
      var button = abilityButtonPool.Spawn<PlayerAbilityView>();
      button.onClickAbility += OnClickAbility;
      abilityViews.Add(button);
    }
    this.RefreshAbilities();

    EnterState(State.WaitingForTurn);
  }

  /// <summary>
  /// Unsubscribes before despawning so pooled buttons stop calling back here. The deck and discard
  /// pile are left as they are, and EquipTo builds new ones.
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
    endTurnButton.onClick.RemoveAllListeners();
  }

  /// <summary>
  /// A false CanvasGroup.interactable locks every child control. Aiming keeps the ability buttons
  /// as WaitingForInput left them, so the selection can still be changed or cancelled.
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

    // W and S step the selection up and down while controls are interactable and no ability
    // resolves; steps outside 0–5 are ignored.
    if (canvasGroup.interactable && !isResolvingAbility)
    {
      // select starts at -1, so a frame without W or S stays out of range. From no selection, W
      // gives -2 and is ignored, while S gives 0 and picks the first button. From index 5, S gives
      // 6 and is ignored.
      var select = -1;
      if (Input.GetKeyDown(KeyCode.W))
      {
        select = selectedAbilityIndex - 1;
      }
      else if (Input.GetKeyDown(KeyCode.S))
      {
        select = selectedAbilityIndex + 1;
      }
      if (select >= 0 && select <= 5) 
      {
        // DeselectAbility resets the index to -1, so the new index is stored only afterwards for
        // the selectedAbilityView lookup.
        if (selectedAbilityIndex != -1)
          DeselectAbility(selectedAbilityView.ability);
        selectedAbilityIndex = select;
        SelectAbility(selectedAbilityView.ability);
      }
    }
  }

  /// <summary>
  /// With a mouse, a left click fires only on a frame with a valid aim. On touch, ending the slide
  /// fires without checking the last aim.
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
  /// Stops aiming over UI or off screen. Otherwise it aims along the unit vector from the avatar to
  /// the world point, so an avatar at (0,0) and a point at (3,4) give roughly (0.6, 0.8).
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
  /// The fired ability is captured up front because DeselectAbility sets the index to -1 and
  /// DiscardAbility then reorders the hand, so selectedAbilityView could no longer find it in the
  /// later steps.
  /// </summary>
  private void FireAbility()
  {
    this.EnterState(State.ResolvingAbility);
    var resolvingAbility = this.selectedAbilityView.ability;
    this.avatar.charge.Lose((int)resolvingAbility.cost);
    this.abilityPromise = this.avatar.StartAbility()
      .Then(() => FightManager.I.avatar.ResolveShoot())
      .Then(() => this.avatar.EndAbility())
      .Then(() => {
        return this.DeselectAbility(resolvingAbility);
      })
      .Then(() => {
        this.DiscardAbility(resolvingAbility);
      })
      .Then(() => PromiseEndTurn())
      .Catch(e => {
        Debug.LogError(e);
      }) as Promise;
  }

  /// <summary>
  /// While resolving, shows the remaining projectile steps on the selected button, so 3 gives "3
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
  /// A click on the selected ability only deselects it. A click on another ability deselects the
  /// current one first, then selects the new one.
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
  /// Stores the button's index rather than the ability, so selectedAbilityView follows whatever
  /// ability RefreshAbilities later places in that slot.
  /// </summary>
  private void SelectAbility(PlayerAbility ability)
  {
    var index = this.GetAbilityIndex(ability);
    this.abilityViews[index].animator.SetBool("StaySelected", true);
    this.selectedAbilityIndex = index;

    this.EnterState(State.WaitingForResolve);
    this.avatar.ReadyAbility(ability)
      .Then(() => EnterState(State.Aiming))
      .Catch((e) => Debug.LogError(e));
  }

  /// <summary>
  /// Returns the unready promise so FireAbility's chain waits for it before discarding. The panel
  /// returns to WaitingForInput once it resolves.
  /// </summary>
  private IPromise DeselectAbility(PlayerAbility ability)
  {
    var index = this.GetAbilityIndex(ability);
    this.abilityViews[index].animator.SetBool("StaySelected", false);
    this.selectedAbilityIndex = -1;

    this.EnterState(State.WaitingForResolve);
    return this.avatar.UnreadyAbility(ability)
      .Then(() => EnterState(State.WaitingForInput))
      .Catch((e) => Debug.LogError(e));
  }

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

  private bool CanAfford(PlayerAbility ability)
  {
    return true;
  }

  /// <summary>
  /// Removing the ability from the hand shifts later entries down one slot. RefreshAbilities then
  /// draws a replacement into the last slot and rebinds all six buttons.
  /// </summary>
  private void DiscardAbility(PlayerAbility ability)
  {
    this.playerAbilities.Remove(ability);
    this.abilityDiscards.Add(ability);
    this.RefreshAbilities();
  }

  /// <summary>
  /// Draws until the hand holds six, first reshuffling the discards into an empty deck, and removes
  /// each drawn ability from the deck explicitly. For example, after a discard at slot 2, entries 3
  /// to 5 sit in slots 2 to 4, the new draw lands in slot 5, and the loop below rebinds each button
  /// to its slot. With exactly six definitions, the first fill empties the deck, so each later
  /// refill reshuffles only the discarded ability and draws it straight back.
  /// </summary>
  private void RefreshAbilities()
  {
    for (var i = playerAbilities.Count; i < 6; i++)
    { 
      if (abilityDeck.count == 0)
      {
        abilityDeck.AddRange(this.abilityDiscards);
        abilityDeck.Shuffle();
        abilityDiscards.Clear();
      }
      var ability = abilityDeck.Draw();
      abilityDeck.Remove(ability);
      playerAbilities.Add(ability);
    }

    for (var i = 5; i >= 0; i--) 
    {
      abilityViews[i].SetAbility(playerAbilities[i]);
    }
  }

  /// <summary>
  /// Linear search that returns the first button holding the ability, or -1 when none does.
  /// </summary>
  private int GetAbilityIndex(PlayerAbility ability)
  {
    for (var i = 0; i < abilityViews.Count; i++)
    {
      if (abilityViews[i].ability == ability)
        return i;
    }
    return -1;
  }

  private void EndTurn()
  {
    PromiseEndTurn()
      .Catch(e => Debug.LogError(e));
  }

  /// <summary>
  /// Outside a turn it returns a resolved promise so the fire chain completes. During a turn it
  /// locks the controls, waits a quarter second and resolves the turn's input promise.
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
