/*
 * A Food variant with no code of its own; its amount is its definition's foodValue.
 */
namespace BeastBreaker.RegionObjects
{
    public class ThreeFoodDefinition : FoodDefinition
    {
      
    }
    
    public class ThreeFood : Food
    {
        public ThreeFood(RegionObjectDefinition definition) : base(definition)
        {
            
        }
    }
}
