/*
 * Builds a random region: each configured object type is placed on random valid cells, and the
 * whole map is rebuilt if any open cell can't be reached from the settlement.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegionGenerator : MonoBehaviour
{
    [System.Serializable]
    public class GenerateObject
    {
        public RegionObjectDefinition objectDef;
        public int minCount = 1;
        public int maxCount = 1;
    }

    public int gridSize = 5;
    public List<GenerateObject> objects;

    public RegionObjectDefinition settlementDef;

    public Region Generate()
    {
        var region = new Region(gridSize);

        foreach (var genObj in objects)
        {
            // Unity's integer Random.Range excludes its upper bound and returns minCount when both
            // bounds are equal, so the defaults of 1 and 1 place exactly one object.
            int count = Random.Range(genObj.minCount, genObj.maxCount);

            for (int i = 0; i < count; i++)
            {
                // Types are placed in list order, so relationship checks only see objects placed
                // earlier. When no cell qualifies, the rest of that type is skipped.
                var cell = Vo.VoHelp.PickRandom(region.allCells, c => genObj.objectDef.IsValidCell(c, region));
                if (cell == null)
                {
                    Debug.LogWarning(string.Format("Couldn't spawn {0}!", genObj.objectDef.name));
                    break;
                }
                region.SpawnObject(genObj.objectDef, cell.coords);
            }
        }

        if (!CanSettlementReachAllCells(region))
        {
            Debug.LogWarning("Regenerating!");
            // Generates a whole new region by recursing; the rejected one is dropped.
            return Generate();
        }

        return region;
    }

    bool CanSettlementReachAllCells(Region region)
    {
        var settlement = region.GetClosestObject(Vector3.zero, settlementDef);
        if(settlement == null)
        {
            Debug.LogWarning("No settlement!");
            return true;
        }

        var settlementCell = region.GetCell(settlement.coords);
        foreach (var cell in region.allCells)
        {
            // The settlement's own cell is skipped because GetPath returns null when start and end
            // match.
            if(cell != settlementCell)
            {
                if (cell.regionObject == null || !cell.regionObject.definition.blocksPath)
                {
                    var path = region.GetPath(settlementCell, cell);
                    if (path == null) return false;
                }
            }
        }

        return true;
    }
}
