/*
 * A food pickup: entering its cell stamps the definition's foodValue and adds it to the region's
 * food, then removes the object, so each pickup is collected once.
 */
using RSG;
using UnityEngine;

namespace BeastBreaker.RegionObjects
{
    public class FoodDefinition : RegionObjectDefinition
    {
        [Header("Food")]
        public int foodValue;
    }
    
    public class Food : RegionObject
    {
        public new FoodDefinition def => definition as FoodDefinition;

        public Food(RegionObjectDefinition definition) : base(definition)
        {
            
        }

        public override IPromise OnAvatarEnter(Region region)
        {
            base.OnAvatarEnter(region);
            
            VoSingleton<RegionViewController>.I.Stamp($"+{def.foodValue} materials!", coords);
            region.stats.food.Gain(def.foodValue);
            
            region.DestroyObject(this);
            return Promise.Resolved();
        }
    }
}
