/*
 * Tracks have no behaviour of their own; a beast spawns one on each cell it leaves.
 */
using RSG;

namespace BeastBreaker.RegionObjects
{
    public class TracksDefinition : RegionObjectDefinition
    {
      
    }
    
    public class Tracks : RegionObject
    {
        public new TracksDefinition def => definition as TracksDefinition;

        public Tracks(RegionObjectDefinition definition) : base(definition)
        {
            
        }
    }
}
