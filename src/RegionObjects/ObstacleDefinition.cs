/*
 * An obstacle adds no behaviour to RegionObject; any effect it has comes from the inherited base
 * and its definition's settings.
 */
using RSG;

namespace BeastBreaker.RegionObjects
{
    public class ObstacleDefinition : RegionObjectDefinition
    {
      
    }
    
    public class Obstacle : RegionObject
    {
        public new ObstacleDefinition def => definition as ObstacleDefinition;

        public Obstacle(RegionObjectDefinition definition) : base(definition)
        {
            
        }
    }
}
