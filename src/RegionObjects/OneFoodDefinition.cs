/*
 * A Food variant with no code of its own; its amount is its definition's foodValue.
 */
namespace BeastBreaker.RegionObjects
{
    public class OneFoodDefinition : FoodDefinition
    {
      
    }
    
    public class OneFood : Food
    {
        public OneFood(RegionObjectDefinition definition) : base(definition)
        {
            
        }
    }
}
