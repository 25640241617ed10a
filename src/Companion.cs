/*
 * Base for a companion ability driven by region clicks. Select hooks OnClickCoords to the given
 * controller's click event and Deselect unhooks it, optionally marking the companion spent.
 * Subclasses react by overriding the two virtual hooks.
 */
using System;
using RSG;
using BeastBreaker;
using UnityEngine;

public class Companion
{
    public Action onSelect;
    public Action onDeselect;

    public bool wasUsed { get; private set; } = false;
    public CompanionDefinition definition { get; private set; }

    protected RegionViewController rvc;

    public Companion(CompanionDefinition definition)
    {
        this.definition = definition;
    }

    public virtual void Select(RegionViewController rvc)
    {
        this.rvc = rvc;
        this.rvc.onClickCoords += OnClickCoords;
        onSelect?.Invoke();
    }

    /// <summary>
    /// Must follow Select, because rvc is only set there.
    /// </summary>
    public virtual void Deselect(bool exhausted)
    {
        // Only an exhausting deselect sets wasUsed, and nothing here clears it again.
        if (exhausted) wasUsed = true;
        rvc.onClickCoords -= OnClickCoords;
        onDeselect?.Invoke();
    }

    /// <summary>
    /// Queues a one-button dialog on the reaction tree, then deselects without spending the
    /// companion.
    /// </summary>
    protected void ShowError(string message)
    {
        RegionChoice choice = new RegionChoice(message);
        choice.AddOption("OK", () => Promise.Resolved());
        VoSingleton<ReactionTree>.I.Add(() => VoSingleton<RegionViewController>.I.choice.ResolveChoice(choice), "Companion: Error");
        Deselect(false);
    }

    public virtual void OnClickCoords(Region region, Vector3 coords) { }
    public virtual void OnAvatarLeaveCell(Region region) { }
}
