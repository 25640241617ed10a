/*
 * One hex of the map, holding at most one object and tracking what the player has seen. canSee is
 * set from outside, isVisible also counts always-visible objects, and wasVisible and
 * lastVisibleObjDef remember earlier sightings. Changes are announced through onChangeVisibility
 * and onChangeObject.
 */
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;
using Vo;

public class RegionCell
{
    public Action onChangeVisibility;
    public Action onChangeObject;

    public Region region { get; private set; }
    public Vector3 coords { get; private set; }
    public List<RegionCell> neighbors { get; private set; }
    public RegionObject regionObject { get; private set; }
    public bool canSee { get; private set; } = false;
    public bool isVisible { get { return canSee || (regionObject != null && regionObject.definition.alwaysVisible); } }
    /// <summary>
    /// Once true it stays true, because SetVisible only ORs new visibility into it.
    /// </summary>
    public bool wasVisible { get; private set; } = false;
    public RegionObjectDefinition lastVisibleObjDef { get; private set; } = null;

    public RegionCell(Region region, Vector3 coords)
    {
        this.region = region;
        this.coords = coords;
        this.neighbors = new List<RegionCell>();
    }

    /// <summary>
    /// The become-visible reaction is queued only the first time the cell is visible, if it holds
    /// an object then.
    /// </summary>
    public void SetVisible(bool visible)
    {
        canSee = visible;
        if (isVisible && !wasVisible && regionObject != null)
        {
            VoSingleton<BeastBreaker.ReactionTree>.I.Add(() => regionObject.OnBecomeVisible(region), "RegionCell: Object Visible");
        }
        // Remembers the object as last seen even when visible is false.
        lastVisibleObjDef = regionObject != null ? regionObject.definition : null;
        wasVisible = wasVisible || isVisible;
        onChangeVisibility?.Invoke();
    }

    public void SetObject(RegionObject regionObject)
    {
        // The object's coords are moved to this cell; a null object leaves the previous object's
        // coords untouched.
        this.regionObject = regionObject;
        if (regionObject != null)
        {
            this.regionObject.coords = coords;
        }
        // While the cell is hidden, the remembered definition keeps showing what was there when
        // last seen.
        if (isVisible) lastVisibleObjDef = regionObject != null ? regionObject.definition : null;
        onChangeObject?.Invoke();
        // Visibility is re-announced too, since isVisible depends on whether the new object is
        // always visible.
        onChangeVisibility?.Invoke();
    }

    public Vector2 GetPixelPosition()
    {
        // z is left out because in cube coordinates it is fixed by x and y.
        return Vector2.zero + VoHelp2D.GetVector(120f, coords.x) + VoHelp2D.GetVector(60f, coords.y);
    }
}
