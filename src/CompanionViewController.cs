/*
 * Links the companion panel to the region. SetCompanions builds fresh companion instances from
 * definitions. A click selects one, binds it to region clicks and shows its prompt, and its
 * deselect returns the panel to the list. Selected companions collect in activeCompanions until
 * the avatar leaves its cell; each then gets OnAvatarLeaveCell and the list is emptied.
 * SetCompanions must run before any click, since it creates activeCompanions.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompanionViewController : MonoBehaviour
{
    public CompanionView view;
    public RegionViewController region;

    public List<Companion> companions { get; private set; }
    public Companion selectedCompanion { get; private set; }

    private List<Companion> activeCompanions;

    private void OnEnable()
    {
        region.onAvatarLeaveCell += OnAvatarLeaveCell;
        view.onClickCompanion += OnClickCompanion;
        view.onClickCancel += OnClickCancel;
    }

    private void OnDisable()
    {
        region.onAvatarLeaveCell -= OnAvatarLeaveCell;
        view.onClickCompanion -= OnClickCompanion;
        view.onClickCancel -= OnClickCancel;
    }

    public void SetCompanions(List<CompanionDefinition> companionDefs)
    {
        companions = new List<Companion>();
        foreach (var companionDef in companionDefs)
        {
            companions.Add(companionDef.GetNewInstance());
        }
        view.ShowCompanions(companions);

        activeCompanions = new List<Companion>();
    }

    void OnClickCompanion(Companion companion)
    {
        // The handler is removed again on deselect, so each selection subscribes exactly once.
        selectedCompanion = companion;
        selectedCompanion.onDeselect += OnDeselectActiveCompanion;

        // Kept until the avatar leaves its cell, even after it is used, so leave-cell effects
        // still run.
        activeCompanions.Add(selectedCompanion);
        view.ShowPrompt(companion);
        companion.Select(region);

        region.ResolveReactionTree();
    }

    void OnDeselectActiveCompanion()
    {
        selectedCompanion.onDeselect -= OnDeselectActiveCompanion;
        // A companion cancelled without being spent leaves the active list here.
        if (!selectedCompanion.wasUsed) activeCompanions.Remove(selectedCompanion);
        // Redraws the list, so a just-spent companion now appears struck through and disabled.
        view.ShowCompanions(companions);
    }

    void OnClickCancel()
    {
        // Needs a current selection; the companion's Deselect then calls back into
        // OnDeselectActiveCompanion.
        selectedCompanion.Deselect(false);
    }

    void OnAvatarLeaveCell()
    {
        foreach (var comp in activeCompanions)
        {
            comp.OnAvatarLeaveCell(region.region);
        }
        activeCompanions = new List<Companion>();
    }
}
