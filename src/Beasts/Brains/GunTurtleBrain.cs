/*
 * Controls a turret beast. After each setup it spawns one projectile effect at a fixed transform,
 * passing bulletSpeed as the spawn magnitude. Its other turn hooks and the custom-event handler
 * have empty bodies.
 */
using BeastBreaker.Beasts;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Brains
{
    public class GunTurtleBrain : BeastBrain
    {
        public SpawnEffects.SpawnEffectDefinition bulletDef;
        public Transform singleBulletSpawn;
        /// <summary>
        /// Passed as Spawn's magnitude argument, not used as a speed here.
        /// </summary>
        public int bulletSpeed = 5;
        public override void PlanTurn()
        {

        }

        public override void SetupTurn()
        {

        }

        public override void ResolveTurn()
        {

        }

        protected override void OnStartTurn()
        {

        }

        protected override void OnEndTurn()
        {

        }

        protected override void OnPreSetup()
        {

        }

        /// <summary>
        /// Runs once per post-setup, so each turn's setup spawns exactly one projectile.
        /// </summary>
        protected override void OnPostSetup()
        {
            Spawn(bulletDef, singleBulletSpawn, bulletSpeed);
        }

        protected override void OnPreResolve()
        {

        }

        protected override void OnPostResolve()
        {

        }
        protected override void OnCustomEvent(string eventName)
        {

        }
    }

}
