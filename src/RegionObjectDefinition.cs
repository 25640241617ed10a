/*
 * Asset for one kind of map object. It holds display data, the game rules read by pathfinding and
 * cell visibility, and the spawn distance rules used during generation. It also creates its object
 * instance through reflection.
 */
using BeastBreaker;
using System;
using System.Collections.Generic;
using UnityEngine;
using Vo;

[CreateAssetMenu(fileName = "NewRegionObject", menuName = "Beast Breaker/Region Object", order = -20)]
public class RegionObjectDefinition : ScriptableData
{
    [Serializable]
    public class SpawnRelationship
    {
        public int minDist;
        public RegionObjectDefinition otherObject;
    }

    public Sprite icon;
    public Color color;
    public string displayName;

    [Header("Game Rules")]
    public bool blocksPath;
    public bool alwaysVisible;

    [Header("Generation Rules")]
    public List<SpawnRelationship> relationships;

    public override string scriptName { get { return VoHelp.RemoveWhitespace(name); } }
    public string definitionName { get { return scriptName + "Definition"; } }
    public Type definitionClass { get { return Type.GetType(namespaceName + "." + definitionName); } }
    public override string scriptFileName { get { return definitionName + ".cs"; } }
    public override string namespaceName { get { return "BeastBreaker.RegionObjects"; } }
    public override Type baseClass { get { return typeof(RegionObjectDefinition); } }

    /// <summary>
    /// A cell qualifies when it's empty and no related object lies within minDist - 1 of it. So
    /// minDist 3 needs the other object at least 3 cells away, while minDist 0 or 1 adds no limit
    /// beyond emptiness.
    /// </summary>
    public bool IsValidCell(RegionCell cell, Region region)
    {
        var coords = cell.coords;

        if (cell.regionObject != null) return false;

        foreach (var relationship in relationships)
        {
            if (region.IsObjectInRange(coords, relationship.minDist - 1, relationship.otherObject))
                return false;
        }

        return true;
    }

    /// <summary>
    /// scriptClass must take this definition in its constructor; a result that isn't a RegionObject
    /// gives null.
    /// </summary>
    public RegionObject GetNewInstance()
    {
        return Activator.CreateInstance(scriptClass, new object[] { this }) as RegionObject;
    }

}
