/*
 * Fires two arrows in a narrow spread and shapes their area of effect into a triangle between the
 * avatar and both arrows. Readying replaces the avatar's loaded projectiles with two new arrows at
 * three quarters of the starting speed; only the second carries the definition's aoeData. When the
 * area spawns, its TrigonAreaOfEffect takes the avatar's position and the two arrows' current
 * positions as corners. Overlaps then take the damage variable and freeze on a hit. Unreadying
 * restores the avatar's projectile and destroys both arrows.
 */
using System.Collections.Generic;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities
{
    public class SpellbookDeathTri : PlayerBowAbility
    {
        /// <summary>
        /// Arrows from the last readying; entries 0 and 1 supply the triangle's two far corners.
        /// </summary>
        private List<Projectile> arrows;
        /// <summary>
        /// Gathers each projectile's position when it ends its move; recreated empty on every
        /// readying.
        /// </summary>
        private List<Vector3> arrowPositions;
        
        //CONSTRUCTOR
        public SpellbookDeathTri(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

        //INTERNAL HELPER PROPERTIES
        //Use these helper properties to shortcut getting the ability definition rather than casting it every time
        public SpellbookDeathTriDefinition def => definition as SpellbookDeathTriDefinition;

        //PROPERTY CALCULATION LOGIC
        public override Variable GetVariable(string variableName)
        {
            switch (variableName)
            {
                case "damage":
                    return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
                default:
                    return base.GetVariable(variableName);
            }
        }
        
        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            // Multishot: This causes multiple projectiles to be fired by adding to the loadedProjectiles list.
            avatar.loadedProjectiles.Clear();

            var arrowCount = 2;

            // Offsets are centred on the aim: two arrows with spreadPerArrow 15 start at -7.5,
            // giving -7.5 and +7.5.
            var startingAngle = -(arrowCount - 1) * def.spreadPerArrow * .5f;

            arrows = new List<Projectile>();
            for (var i = 0; i < arrowCount; i++)
            {
                var newArrow = Object.Instantiate(def.arrowPrefab);
                newArrow.speed.SetAmount(avatar.startingSpeed * .75f);
                // Only the second arrow carries aoeData; the first flies without an area.
                if (i == 1)
                {
                    newArrow.aoeData = def.aoeData;
                }
                newArrow.shootModifications.angleOffset = startingAngle + (def.spreadPerArrow * i);
                newArrow.transform.position = avatar.transform.position;
                avatar.loadedProjectiles.Add(newArrow);
                arrows.Add(newArrow);
                
                AddTarget(newArrow.gameObject);
            }

            arrowPositions = new List<Vector3>();
        }
        
        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            avatar.loadedProjectiles.Clear();
            avatar.loadedProjectiles.Add(avatar.projectile);

            foreach (var arrow in arrows)
            {
                try
                {
                    // Arrows are destroyed whether or not they have moved; an exception for one
                    // arrow is swallowed and the loop continues.
                    RemoveTarget(arrow.gameObject);
                    Object.Destroy(arrow.gameObject);
                } catch {}
            }
        }
        
        public override void OnProjectileAOESpawn(Projectile projectile, AreaOfEffect aoe, MovePath path)
        {
            Shake(def.damageShake);
            
            var triAoe = aoe.GetComponent<TrigonAreaOfEffect>();

            var pointArr = new List<Vector3>();
            // Corner order is avatar, first arrow, second arrow, each read at the moment the area
            // spawns.
            pointArr.Add(targetAvatar.transform.position);
            pointArr.Add(arrows[0].transform.position);
            pointArr.Add(arrows[1].transform.position);

            triAoe.SetPoints(pointArr);
        }
        
        public override void OnProjectileAOEOverlap(Projectile projectile, List<Entity> hitEntities, MovePath path)
        {
            if (Damage(hitEntities, GetVariable("damage"), AttackTarget.Default))
            {
                FreezeFrame(def.pauseTime);
            }

        }
        
        public override void OnProjectileEndMove(Projectile projectile, MovePath path)
        {
            arrowPositions.Add(projectile.transform.position);
        }
    }
}
