/*
 * Drives one region run: it generates the map, the beast and the crystal buffs, asks the opening
 * equipment and companion choices, turns taps into moves, and scores the final fight. Each game
 * step is queued as a labelled entry on the ReactionTree singleton and run by ResolveReactionTree,
 * with HandleException turning a RegionCompleteException into the end screen. GotoCoords queues
 * leave, enter, recon, object and beast steps for each move, and input is ignored while the tree
 * is resolving. Other code can take over taps through onClickCoords and hear moves through
 * onAvatarLeaveCell.
 */
using BeastBreaker.Beasts;
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;
using BeastBreaker;
using Vo;
using System.Linq;
using BeastBreaker.UI;
using BeastBreaker.RegionObjects;
using TMPro;
using UnityEngine.SceneManagement;
using BeastBreaker.Resources;

public class RegionViewController : VoSingleton<RegionViewController>
{
    public RegionView view;
    public RegionStatsView statsView;
    public RegionGenerator generator;
    public BeastStatsView beastStatsView;
    public CrystalBonusView bonusView;
    public RegionChoiceViewController choice;
    public CompanionViewController companions;
    public FightOverViewController gameOver;
    public Camera regionCamera;
    public Transform avatar;
    public RegionObjectDefinition settlementDef;
    public RegionObjectDefinition beastDef;
    public RegionObjectDefinition crystalDef;

    [Header("Settings")]
    public List<BeastBreaker.Beasts.Beast> possibleBeasts;
    public List<BeastElement> possibleElements;
    public List<CompanionDefinition> availableCompanions;
    public int beastLevel;

    /// <summary>
    /// Set only inside the queued Enter Hex step, so leave steps queued earlier in the same move
    /// still read the previous position.
    /// </summary>
    public Vector3 avatarCoords { get; private set; }
    public Region region { get; private set; }
    public RegionStats stats { get; private set; }
    public BeastBreaker.RegionObjects.Beast beast { get; private set; }
    public BeastBreaker.Beasts.Beast beastPrefab { get; private set; }
    public BeastStats beastStats { get; private set; }

    /// <summary>
    /// When set, a tap on a cell goes to this handler instead of moving the avatar.
    /// </summary>
    public Action<Region, Vector3> onClickCoords;
    /// <summary>
    /// Invoked through PromiseHelpers as the first queued step of every move after the initial
    /// placement, before the old neighbours are hidden.
    /// </summary>
    public Action onAvatarLeaveCell;

    /// <summary>
    /// Beast details not yet learned through recon; rebuilt on each successful Generate.
    /// </summary>
    private VoDeck<RevealDetail> revealDeck;
    /// <summary>
    /// Makes the first PerformRecon call reveal the stats panel before showing any detail.
    /// </summary>
    private bool firstReveal;
    private List<CompanionDefinition> chosenCompanions;

    private enum RevealDetail
    {
        None,
        Element,
        Modifier1,
        Modifier2,
    }

    public override void Awake()
    {
        // Generation runs straight after base setup, so a region exists before the first Update.
        base.Awake();
        Generate();
    }

    void Update()
    {
        // While queued steps are resolving, neither keys nor taps are read, so a move or
        // regeneration cannot start partway through a sequence.
        if(VoSingleton<ReactionTree>.I.isResolving)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // The arrow keys grow or shrink the generator's grid by one and regenerate; Space
            // regenerates at the current size.
            generator.gridSize++;
            Generate();
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            generator.gridSize--;
            Generate();
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Generate();
        }

        // Click
        Tap hit = SingletonManager<VoInput>.I.GetTap();
        if (hit != null)
        {
            // The tap is projected through regionCamera with -transform.forward and the origin,
            // then matched to the nearest cell within half a cell width.
            Vector3 worldPos = VoInput.WorldPos(hit.pos, -transform.forward, Vector3.zero, regionCamera);
            RegionCell resultCell = view.GetCellAtPoint(worldPos);
            if(resultCell != null)
            {
                if(onClickCoords == null)
                {
                    // With no handler set, the avatar moves to any cell whose object is absent or
                    // not path-blocking; the distance from the current cell is not checked.
                    if(resultCell.regionObject == null || !resultCell.regionObject.definition.blocksPath)
                    {
                        GotoCoords(resultCell.coords);
                    }
                }
                else
                {
                    onClickCoords.Invoke(region, resultCell.coords);
                    // The tree is resolved after the handler so that anything it queued runs.
                    ResolveReactionTree();
                }
            }
        }
    }

    private void Generate()
    {
        region = generator.Generate();

        // Generate beast
        BeastElement element = possibleElements.PickRandom();
        // The beast is a random prefab, given base stats for beastLevel and a random element.
        beastPrefab = possibleBeasts.PickRandom();
        beastStats = beastPrefab.GenerateBaseStats(beastLevel, element);

        VoDeck<BeastEffectDefinition> beastEffects = new VoDeck<BeastEffectDefinition>();
        beastEffects.AddRange(GameSettings.I.defaultBeastEffects);
        beastEffects.Shuffle();
        // Two modifiers are drawn from the shuffled default effect deck, and each has even odds of
        // being a strength or a weakness. Their order decides which one Modifier1 and Modifier2
        // reveal later.
        for(int i = 0; i < 2; i++)
        {
            var modifier = new BeastModifier();
            modifier.type = UnityEngine.Random.value < 0.5f ? BeastModifier.Type.StrongVsEffect : BeastModifier.Type.WeakVsEffect;
            modifier.effect = beastEffects.Draw();
            beastStats.modifiers.Add(modifier);
        }

        // Generate Crystals
        VoDeck<RegionStats.BeastBuffType> beastBuffTypes = new VoDeck<RegionStats.BeastBuffType>();
        // Eight buff types go into the deck before shuffling: Strength, Defense and Aggro twice
        // each, Speed and Level once each.
        beastBuffTypes.Add(RegionStats.BeastBuffType.Strength);
        beastBuffTypes.Add(RegionStats.BeastBuffType.Strength);
        beastBuffTypes.Add(RegionStats.BeastBuffType.Defense);
        beastBuffTypes.Add(RegionStats.BeastBuffType.Defense);
        beastBuffTypes.Add(RegionStats.BeastBuffType.Aggro);
        beastBuffTypes.Add(RegionStats.BeastBuffType.Aggro);
        beastBuffTypes.Add(RegionStats.BeastBuffType.Speed);
        beastBuffTypes.Add(RegionStats.BeastBuffType.Level);
        beastBuffTypes.Shuffle();
        List<RegionObject> allCrystals = region.GetAllObjectsOfType(crystalDef);
        int crystalCount = allCrystals.Count;
        region.stats.beastBuffs = new RegionStats.BeastBuff[crystalCount];
        // Crystal i gets crystalIndex i and buff slot beastBuffs[i], which ties each crystal
        // object to its buff. Every object of crystalDef must be a Crystal for the cast to work.
        for (int i = 0; i < crystalCount; i++)
        {
            (allCrystals[i] as Crystal).crystalIndex = i;
            region.stats.beastBuffs[i] = new RegionStats.BeastBuff();
            region.stats.beastBuffs[i].type = beastBuffTypes.Draw();
        }

        // Get other objects
        RegionObject settlement = region.GetClosestObject(Vector3.zero, settlementDef);
        beast = region.GetClosestObject(Vector3.zero, beastDef) as BeastBreaker.RegionObjects.Beast;

        // If either one is missing, the player is offered a plain retry or a retry with a larger
        // grid. The tree is resolved at once and the rest of setup is skipped.
        if (settlement == null || beast == null)
        {
            VoSingleton<ReactionTree>.I.Add(()=>
            {
                RegionChoice choice = new RegionChoice("Map Generation Failed");
                choice.AddOption("Try Again", () =>
                {
                    Generate();
                    return Promise.Resolved();
                });
                choice.AddOption("Increase Grid Size", () =>
                {
                    generator.gridSize++;
                    Generate();
                    return Promise.Resolved();
                });
                return VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice);
            }, "Generation Failure.");
            VoSingleton<ReactionTree>.I.Resolve(HandleException);
            return;
        }

        // RE: Land Surveying
        revealDeck = new VoDeck<RevealDetail>();
        // removeDraws is set on this deck, and GotoCoords only draws from it while count is above
        // zero.
        revealDeck.removeDraws = true;
        revealDeck.Add(RevealDetail.Element);
        revealDeck.Add(RevealDetail.Modifier1);
        revealDeck.Add(RevealDetail.Modifier2);
        revealDeck.Shuffle();

        firstReveal = true;

        // Crystals and recon are rebuilt from 0 and a total. The totals are the crystal object
        // count and 3, the size of the reveal deck before any draw.
        region.stats.crystals = new Resource(0, region.GetObjectCount(crystalDef));
        region.stats.recon = new Resource(0, revealDeck.count);

        view.ShowRegion(region);
        statsView.SetRegion(region);
        bonusView.SetRegion(region);
        // Passes false here; PerformRecon later calls RevealStats on the same view.
        beastStatsView.SetBeastStats(beastStats, beastPrefab, false);

        // Every PickCompanion closure shares this local list, so picks build up across the three
        // rounds; passing it now shows an empty companion list.
        List<CompanionDefinition> chosenCompanions = new List<CompanionDefinition>();
        companions.SetCompanions(chosenCompanions);
        // First queued opening step. Heavy gear sets baseGear to Damage, status gear picks one of
        // the six status types at random, and in both cases onUpdateItems refreshes the stats
        // view.
        VoSingleton<ReactionTree>.I.Add(() =>
        {
            RegionChoice choice = new RegionChoice("What kind of equipment do you bring with you?");
            choice.AddOption("Heavy damage equipment", () =>
            {
                region.stats.baseGear = RegionStats.EquipmentType.Damage;
                region.stats.onUpdateItems?.Invoke();
                return Promise.Resolved();
            });
            choice.AddOption("Status effect equipment", () =>
            {
                List<RegionStats.EquipmentType> equipTypes = new List<RegionStats.EquipmentType>();
                equipTypes.Add(RegionStats.EquipmentType.Stun);
                equipTypes.Add(RegionStats.EquipmentType.Slow);
                equipTypes.Add(RegionStats.EquipmentType.Burn);
                equipTypes.Add(RegionStats.EquipmentType.Scar);
                equipTypes.Add(RegionStats.EquipmentType.Weaken);
                equipTypes.Add(RegionStats.EquipmentType.Anger);
                region.stats.baseGear = equipTypes.PickRandom();
                region.stats.onUpdateItems?.Invoke();
                return Promise.Resolved();
            });
            return VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice);
        }, "Start: Pick Equipment");

        // Asks for companion number index of 3. Picking one, either at random among those not yet
        // chosen or by name, chains the next round up to index 3. Each option returns that chain,
        // so the tree waits for all rounds. Skip ends the chain early. Example: picks at 1 and 2
        // lead to PickCompanion(3), whose pick resolves without recursing.
        IPromise PickCompanion(int index)
        {
            RegionChoice choice = new RegionChoice($"Which companion will you bring along ({index}/3)");
            choice.AddOption("Random", () =>
            {
                chosenCompanions.Add(availableCompanions.PickRandom(c=>!chosenCompanions.Contains(c)));
                companions.SetCompanions(chosenCompanions);

                return index < 3 ? PickCompanion(index+1) : Promise.Resolved();
            });
            foreach(var companionDef in availableCompanions)
            {
                if (chosenCompanions.Contains(companionDef)) { continue; }

                choice.AddOption(companionDef.displayName, () =>
                {
                    chosenCompanions.Add(companionDef);
                    companions.SetCompanions(chosenCompanions);

                    return index < 3 ? PickCompanion(index+1) : Promise.Resolved();
                });
            }
            choice.AddOption("Skip", () =>
            {
                return Promise.Resolved();
            });
            return VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice);
        }
        VoSingleton<ReactionTree>.I.Add(() =>
        {
            return PickCompanion(1);
        }, "Start: Pick Companions");

        // Placing the avatar at the settlement with firstTime true queues only the enter and recon
        // steps, which resolve together with the opening choices.
        GotoCoords(settlement.coords, true);
    }

    /// <summary>
    /// The turn counter rises immediately, outside the tree, and this includes the initial
    /// placement. Steps are queued in the order leave, enter, recon, object and beast, and the
    /// leave, object and beast steps are skipped when firstTime is set.
    /// </summary>
    private void GotoCoords(Vector3 coords, bool firstTime = false)
    {
        // Increase Turn Count
        region.stats.turns.Gain(1);

        // Leave Region Step
        if (!firstTime)
        {
            VoSingleton<ReactionTree>.I.Add(() =>
            {
                // Notify leave cell
                return PromiseHelpers.Invoke(onAvatarLeaveCell);
            }, "GotoCoords: Trigger OnAvatarLeaveCell");
            // Old neighbours are hidden before the Enter Hex step reveals the new ones, so cells
            // in both ranges end up visible.
            VoSingleton<ReactionTree>.I.Add(() =>
            {
                // Leave cell
                List<RegionCell> cellsInRange = region.GetCellsInRange(avatarCoords, 1);
                foreach (RegionCell cell in cellsInRange)
                {
                    cell.SetVisible(false);
                }

                // Activate Object
                RegionObject currentCellObject = region.GetCell(avatarCoords).regionObject;
                if (currentCellObject != null)
                {
                    return currentCellObject.OnAvatarExit(region);
                }

                return Promise.Resolved();
            }, "GotoCoords: Leave Hex");
        }

        VoSingleton<ReactionTree>.I.Add(() =>
        {
            avatar.localPosition = view.CoordsToWorld(coords);
            avatarCoords = coords;
            List<RegionCell> cellsInRange = region.GetCellsInRange(coords, 1);
            foreach(RegionCell cell in cellsInRange)
            {
                cell.SetVisible(true);
            }

            return Promise.Resolved();
        }, "GotoCoords: Enter Hex");

        VoSingleton<ReactionTree>.I.Add(() =>
        {
            // This runs only when a beast object lies within one cell of the new position. It
            // makes one recon draw if details remain, and each buff that is activated but not yet
            // discovered becomes discovered, raising onUpdateBuffs once per buff. A short wait
            // follows only when recon.Gain(1) returns true.
            if (region.IsObjectInRange(avatarCoords, 1, beastDef))
            {
                if (revealDeck.count > 0)
                {
                    PerformRecon(avatarCoords);
                }

                foreach(var buff in region.stats.beastBuffs)
                {
                    if (buff.wasActivated && !buff.wasDiscovered)
                    {
                        buff.wasDiscovered = true;
                        region.stats.onUpdateBuffs?.Invoke();
                    }
                }

                if (region.stats.recon.Gain(1))
                {
                    return PromiseClock.Wait(0.2f);
                }
            }

            return Promise.Resolved();
        }, "GotoCoords: Gain Recon");

        // Collect Step
        if (!firstTime)
        {
            // Skipped on the initial placement, so the settlement's OnAvatarEnter does not fire at
            // start; after a move, the new cell's object reacts, with 0.2f passed to the tree
            // alongside the step.
            VoSingleton<ReactionTree>.I.Add(() =>
            {
                // Activate Object
                RegionObject currentCellObject = region.GetCell(avatarCoords).regionObject;
                if (currentCellObject != null)
                {
                    return currentCellObject.OnAvatarEnter(region);
                }

                return Promise.Resolved();
            }, 0.2f, "GotoCoords: Activate Object");
        }

        // Beast Step
        if (!firstTime)
        {
            // After each move except the first, the beast object reacts through PostAvatarMove as
            // the last queued step.
            VoSingleton<ReactionTree>.I.Add(() =>
            {
                return beast.PostAvatarMove(region);
            }, "GotoCoords: Move Beast");
        }

        // Check if we should run the tree.
        ResolveReactionTree();
    }

    /// <summary>
    /// Turns an end condition into the game-over text. A fight builds a score from several bonuses,
    /// and each bonus adds its own message line.
    /// </summary>
    private void CompleteRegion(RegionEndCondition endCondition)
    {
        switch (endCondition)
        {
            case RegionEndCondition.SettlementDestroyed:
            {
                gameOver.EndFight("The beast has destroyed the settlement. You lose.");
                break;
            }
            case RegionEndCondition.FightInitiated:
            {
                int score = 0;
                List<string> messages = new List<string>();

                // A stealth attack adds 2.
                if (region.stats.attackType == RegionStats.AttackType.Stealth)
                {
                    int bonus = 2;
                    messages.Add($"You take the initiative! <b>+{bonus}</b>");
                    score += bonus;
                }

                int essenceBonus = 0;
                // An essence matching the beast element's essenceMatch adds 3, and any other
                // crafted essence adds 1.
                if (region.stats.essence == beastStats.element.essenceMatch)
                {
                    essenceBonus = 3;
                    messages.Add($"You crafted the essence that this beast is weak to! <b>+{essenceBonus}</b>");
                    score += essenceBonus;
                }
                else if (region.stats.essence != RegionStats.EssenceType.None)
                {
                    essenceBonus = 1;
                    messages.Add($"You crafted an essence! <b>+{essenceBonus}</b>");
                    score += essenceBonus;
                }
                // The strong-essence bonus repeats the essence bonus; with no essence crafted
                // essenceBonus is 0 and it adds nothing.
                if (region.stats.essenceStrength > 1)
                {
                    messages.Add($"AND you crafted the strong version of that essence! <b>+{essenceBonus}</b>");
                    score += essenceBonus;
                }

                // The base gear counts once, plus one for each non-None item slot. Example: base
                // Burn with items Burn, Damage and Stun gives Burn 2, Damage 1 and Stun 1.
                Dictionary<RegionStats.EquipmentType, int> typeToCount = new Dictionary<RegionStats.EquipmentType, int>();
                typeToCount[region.stats.baseGear] = 1;
                for (int i = 0; i < 3; i++)
                {
                    RegionStats.EquipmentType type = region.stats.items[i];
                    if (type == RegionStats.EquipmentType.None) { continue; }

                    if (!typeToCount.ContainsKey(type))
                    {
                        typeToCount[type] = 1;
                    }
                    else
                    {
                        typeToCount[type]++;
                    }
                }
                foreach(var kvp in typeToCount)
                {
                    // Damage scores 4 per count and ignores the beast's modifiers.
                    if(kvp.Key == RegionStats.EquipmentType.Damage)
                    {
                        int itemBonus = kvp.Value * 4;
                        messages.Add($"You do damage with your damage items! <b>+{itemBonus}</b>");
                        score += itemBonus;
                        continue;
                    }

                    // Other non-base types score 3 per count. The bonus is doubled against a
                    // weakness or halved by integer division against a strength, so a single
                    // strong type gives 1.
                    if(kvp.Key != region.stats.baseGear)
                    {
                        int itemBonus = kvp.Value * 3;
                        if (beastStats.IsWeakVersus(kvp.Key))
                        {
                            itemBonus *= 2;
                            messages.Add($"You do damage with your {kvp.Key} items, which the beast is weak to! <b>+{itemBonus}</b>");
                        }
                        else if (beastStats.IsStrongVersus(kvp.Key))
                        {
                            itemBonus /= 2;
                            messages.Add($"You do damage with your {kvp.Key} items, but the beast is strong against it. <b>+{itemBonus}</b>");
                        }
                        else
                        {
                            messages.Add($"You do damage with your {kvp.Key} items! <b>+{itemBonus}</b>");
                        }
                        score += itemBonus;
                    }
                    else
                    {
                        // The base type combos at 4 per count, with the same doubling or halving.
                        // In the example, with a beast weak to Burn, Burn gives 2 × 4 × 2 = 16;
                        // adding Damage 4 and Stun 3 makes 23.
                        int itemBonus = kvp.Value * 4;
                        if (beastStats.IsWeakVersus(kvp.Key))
                        {
                            itemBonus *= 2;
                            messages.Add($"You use your equipment to combo with {kvp.Key}, which the beast is weak to! <b>+{itemBonus}</b>");
                            score += itemBonus;
                        }
                        else if (beastStats.IsStrongVersus(kvp.Key))
                        {
                            itemBonus /= 2;
                            messages.Add($"You use your equipment to combo with {kvp.Key}, but the beast is strong against it. <b>+{itemBonus}</b>");
                            score += itemBonus;
                        }
                        else
                        {
                            messages.Add($"You use your equipment to combo with {kvp.Key}! <b>+{itemBonus}</b>");
                            score += itemBonus;
                        }
                    }
                }

                // The crystal resource, cast to int, costs 4 per crystal: 2 crystals give -8. With
                // 0 crystals the line is skipped.
                int finalCrystalCurveFactor = -(int)region.stats.crystals * 4;

                if (finalCrystalCurveFactor < 0)
                {
                    messages.Add($"The beast gained some power. <b>{finalCrystalCurveFactor}</b>");
                    score += finalCrystalCurveFactor;
                }

                // The score line comes last, and all lines are joined with newlines under the
                // fight heading.
                messages.Add($"<b>FINAL SCORE: {score}</b>");
                string message = string.Join("\n", messages);
                gameOver.EndFight($"<b>You fight the beast!</b>\n{message}");
                break;
            }
            default:
            {
                // Any other end condition ends the game with a placeholder message.
                gameOver.EndFight("Unimplemented end condition.");
                break;
            }
        }
    }

    private void HandleException(Exception exception)
    {
        // A RegionCompleteException clears the queued steps so nothing more of the move runs, then
        // shows the result. Every other exception goes to the tree's own handler.
        if(exception is RegionCompleteException)
        {
            VoSingleton<ReactionTree>.I.Clear();
            CompleteRegion((exception as RegionCompleteException).endCondition);
        }
        else
        {
            VoSingleton<ReactionTree>.I.HandleException(exception);
        }
    }

    public void Stamp(string text, Vector3 coords)
    {
        // The region position is shifted 10 units along -forward and treated as local to this
        // transform. TransformPoint then converts it before the yellow stamp is placed.
        Vector3 worldPos = view.CoordsToWorld(coords) - Vector3.forward * 10;
        SingletonManager<VoStampManager>.I.Stamp(text, Color.yellow, transform.TransformPoint(worldPos), view.stampInfo);
    }

    public void PerformRecon(Vector3 coords)
    {
        // The caller must make sure the reveal deck still holds a detail; GotoCoords checks count
        // before calling.
        if (firstReveal)
        {
            beastStatsView.RevealStats();
            firstReveal = false;
        }

        RevealDetail detail = revealDeck.Draw();
        switch (detail)
        {
            case RevealDetail.Element:
                Stamp("Learned Element!", coords);
                beastStatsView.RevealElement();
                break;
            case RevealDetail.Modifier1:
            case RevealDetail.Modifier2:
                // Modifier1 and Modifier2 map to modifiers 0 and 1, the two added in Generate. The
                // stamp reports a strength or a weakness based on that modifier's type.
                int index = detail == RevealDetail.Modifier1 ? 0 : 1;
                BeastModifier mod = beastStats.modifiers[index];
                if(mod.type == BeastModifier.Type.StrongVsEffect)
                {
                    Stamp("Learned Strength!", coords);
                }
                else if(mod.type == BeastModifier.Type.WeakVsEffect)
                {
                    Stamp("Learned Weakness!", coords);
                }
                beastStatsView.RevealModifier(index);
                break;
        }
    }

    /// <summary>
    /// Runs the queued steps with HandleException as the error path. Update calls it after an
    /// onClickCoords handler, and GotoCoords calls it after queuing a move.
    /// </summary>
    public void ResolveReactionTree()
    {
        VoSingleton<ReactionTree>.I.Resolve(HandleException);
    }
}
