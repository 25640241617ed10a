/*
 * A companion that opens the settlement's menu when sent to a cell whose object uses the
 * configured settlement definition.
 */
namespace BeastBreaker.Companions
{
    public class CourierDefinition : CompanionDefinition
    {
        public RegionObjectDefinition settlementDef;
    }
    
    public class Courier : Companion
    {
        public new CourierDefinition def => definition as CourierDefinition;

        public Courier(CompanionDefinition definition) : base(definition)
        {
            
        }
        
        public override void OnClickCoords(Region region, UnityEngine.Vector3 coords)
        {
            var cell = region.GetCell(coords);

            if (cell.regionObject != null && cell.regionObject.definition == def.settlementDef)
            {
                // The deselect and the shop run later as one reaction, and that reaction's promise
                // is the settlement's own OnAvatarEnter menu.
                VoSingleton<ReactionTree>.I.Add(() =>
                {
                    Deselect(true);
                    return cell.regionObject.OnAvatarEnter(region);
                }, "Courier: Open shop");
            }
            else
            {
                ShowError("Courier must be sent to the settlement!");
            }
        }
    }
}
