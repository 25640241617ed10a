/*
 * A tower reveals cells in straight lines from its cell while the avatar stands on it, and hides
 * them when the avatar leaves; the climber companion also uses GetVisibleCells.
 */
using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace BeastBreaker.RegionObjects
{
    public class TowerDefinition : RegionObjectDefinition
    {
      
    }
    
    public class Tower : RegionObject
    {
        public new TowerDefinition def => definition as TowerDefinition;
        
        public Tower(RegionObjectDefinition definition) : base(definition)
        {
            
        }
        
        public override IPromise OnAvatarEnter(Region region)
        {
            base.OnAvatarEnter(region);
            
            foreach (var cell in GetVisibleCells(region, coords, false))
            {
                cell.SetVisible(true);
            }
            
            return Promise.Resolved();
        }

        public override IPromise OnAvatarExit(Region region)
        {
            base.OnAvatarExit(region);
            
            foreach (var cell in GetVisibleCells(region, coords, false))
            {
                cell.SetVisible(false);
            }

            return Promise.Resolved();
        }
        
        /// <summary>
        /// Walks outward along each neighbour direction until GetCell returns null or a
        /// path-blocking object stops the line. The blocking cell itself is included, except a
        /// first neighbour when includeFirstNeighbor is false.
        /// </summary>
        public static List<RegionCell> GetVisibleCells(Region region, Vector3 coords, bool includeFirstNeighbor)
        {
            List<RegionCell> cells = new List<RegionCell>();
            
            foreach (var dir in Region.neighborDirs)
            {
                var firstCell = true;
                var checkCoords = coords + dir;
                var checkCell = region.GetCell(checkCoords);
                
                while (checkCell != null)
                {
                    // For example, going right with cells +1 and +2 empty and +3 blocked, false
                    // returns +2 and +3, and true returns +1 to +3.
                    if (!firstCell || includeFirstNeighbor)
                    {
                        cells.Add(checkCell);
                    }

                    if (checkCell.regionObject != null && checkCell.regionObject.definition.blocksPath)
                    {
                        break;
                    }

                    checkCoords += dir;
                    checkCell = region.GetCell(checkCoords);

                    firstCell = false;
                }
            }

            return cells;
        }
    }
}
