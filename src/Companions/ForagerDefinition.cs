/*
 * A companion that, when sent to any cell not blocked by an object, gathers every Food object on
 * that cell and its neighbours into the region's food stat.
 */
using System.Collections.Generic;

namespace BeastBreaker.Companions
{
    public class ForagerDefinition : CompanionDefinition
    {
        
    }
    
    public class Forager : Companion
    {
        public new ForagerDefinition def => definition as ForagerDefinition;

        public Forager(CompanionDefinition definition) : base(definition)
        {
            
        }
        
        public override void OnClickCoords(Region region, UnityEngine.Vector3 coords)
        {
            var cell = region.GetCell(coords);

            // A click on a blocking cell does nothing: no error is shown and the companion stays
            // selected.
            if (cell.regionObject == null || !cell.regionObject.definition.blocksPath)
            {
                List<RegionCell> cells = new List<RegionCell>();
                
                cells.Add(cell);
                cells.AddRange(cell.neighbors);
                
                int food = 0;
                
                foreach (var c in cells)
                {
                    if (c.regionObject != null && c.regionObject is RegionObjects.Food)
                    {
                        // Amounts come from each definition's foodValue: a 2 on the clicked cell
                        // and a 1 next to it stamp "+3 materials!". With no food found, the stamp
                        // reads +0.
                        food += (c.regionObject.definition as RegionObjects.FoodDefinition).foodValue;
                        region.DestroyObject(c.regionObject);
                    }
                }
                
                VoSingleton<RegionViewController>.I.Stamp($"+{food} materials!", coords);
                region.stats.food.Gain(food);
                
                Deselect(true);
            }
        }
    }
}
