/*
 * A Food variant with no code of its own; its amount is its definition's foodValue.
 */
namespace BeastBreaker.RegionObjects
{
    public class TwoFoodDefinition : FoodDefinition
    {
      
    }
    
    public class TwoFood : Food
    {
        public TwoFood(RegionObjectDefinition definition) : base(definition)
        {
            
        }
    }
}
