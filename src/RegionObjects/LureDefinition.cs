/*
 * A lure has no behaviour of its own; beasts head for the closest lure or crystal.
 */
using RSG;

namespace BeastBreaker.RegionObjects
{
    public class LureDefinition : RegionObjectDefinition
    {
      
    }
    
    public class Lure : RegionObject
    {
        public new LureDefinition def => definition as LureDefinition;

        public Lure(RegionObjectDefinition definition) : base(definition)
        {
            
        }
    }
}
