/*
 * A companion that reveals the straight lines of cells seen from a cell holding a path-blocking
 * object when sent there, and hides them again when the avatar leaves.
 */
namespace BeastBreaker.Companions
{
    public class ClimberDefinition : CompanionDefinition
    {
        
    }
    
    public class Climber : Companion
    {
        public new ClimberDefinition def => definition as ClimberDefinition;

        public Climber(CompanionDefinition definition) : base(definition)
        {
            
        }
        
        private UnityEngine.Vector3 coords;

        public override void OnClickCoords(Region region, UnityEngine.Vector3 coords)
        {
            // The coords are stored before the check, so a rejected click also replaces the coords
            // that OnAvatarLeaveCell later hides around.
            this.coords = coords;
            
            var cell = region.GetCell(coords);

            if (cell.regionObject != null && cell.regionObject.definition.blocksPath)
            {
                // Unlike a Tower, this includes the immediate neighbours.
                foreach (var visCell in RegionObjects.Tower.GetVisibleCells(region, coords, true))
                {
                    visCell.SetVisible(true);
                }

                Deselect(true);
            }
            else
            {
                ShowError("Climber must be sent to a high up location!");
            }
        }

        public override void OnAvatarLeaveCell(Region region)
        {
            foreach (var visCell in RegionObjects.Tower.GetVisibleCells(region, coords, true))
            {
                visCell.SetVisible(false);
            }
        }
    }
    
}
