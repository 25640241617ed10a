/*
 * Base for map objects. Each hook returns an already resolved promise, and isOccupied follows
 * avatar enter and exit. Subclasses override the hooks to add their effects.
 */
using RSG;
using UnityEngine;

public class RegionObject
{
    public RegionObjectDefinition definition { get; private set; }
    public Vector3 coords { get; set; }
    public bool isOccupied { get; private set; }

    public RegionObject(RegionObjectDefinition definition)
    {
        this.definition = definition;
    }

    public virtual IPromise OnAvatarEnter(Region region)
    {
        isOccupied = true;
        return Promise.Resolved();
    }

    public virtual IPromise OnAvatarExit(Region region)
    {
        isOccupied = false;
        return Promise.Resolved();
    }

    public virtual IPromise OnBecomeVisible(Region region)
    {
        return Promise.Resolved();
    }

    /// <summary>
    /// Destroying an occupied object first runs its exit hook, so occupancy ends along with it.
    /// </summary>
    public virtual IPromise OnDestroy(Region region)
    {
        if (isOccupied) return OnAvatarExit(region);
        return Promise.Resolved();
    }
}
