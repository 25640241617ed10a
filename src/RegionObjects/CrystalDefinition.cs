/*
 * A crystal marks its region buff as discovered the first time the avatar steps on it or it
 * becomes visible; the beast eats crystals to gain the buff itself.
 */
using RSG;

namespace BeastBreaker.RegionObjects
{
    public class CrystalDefinition : RegionObjectDefinition
    {
      
    }
    
    public class Crystal : RegionObject
    {
        public new CrystalDefinition def => definition as CrystalDefinition;
        
        public int crystalIndex { get; set; }
        
        public Crystal(RegionObjectDefinition definition) : base(definition)
        {
            
        }

        public override IPromise OnAvatarEnter(Region region)
        {
            var buff = region.stats.beastBuffs[crystalIndex];
            
            // This flag makes discovery happen once: later visits and sightings skip the
            // notification and the stamp.
            if (!buff.wasDiscovered)
            {
                buff.wasDiscovered = true;
                    
                region.stats.onUpdateBuffs?.Invoke();
                VoSingleton<RegionViewController>.I.Stamp($"Learned Bonus!", coords);
            }

            return Promise.Resolved();
        }

        public override IPromise OnBecomeVisible(Region region)
        {
            return OnAvatarEnter(region);
        }
    }
}
