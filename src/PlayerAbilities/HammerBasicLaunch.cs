/*
 * Hammer ability that halves the projectile's speed while readied and, from the second impact on,
 * shatters struck tiles together with their neighbours. It collects every hit Tile and merges each
 * tile's neighbours from the beast's TileAdjacencyMatrix into a set. Every living entity in that
 * set gets a damage reaction followed by a pause. The shake scales with the number of entities
 * hit, the projectile is then stopped, and damage grows with combo.
 */
using System.Collections.Generic;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities
{
    public class HammerBasicLaunch : PlayerHammerAbility
    {
        //CONSTRUCTOR
        public HammerBasicLaunch(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

        //INTERNAL HELPER PROPERTIES
        //Use these helper properties to shortcut getting the ability definition rather than casting it every time
        public HammerBasicLaunchDefinition def => definition as HammerBasicLaunchDefinition;

        //PROPERTY CALCULATION LOGIC
        public override Variable GetVariable(string variableName)
        {
            switch (variableName)
            {
                case "damage":
                    // Combo adds straight onto damage: base 1, addDamage 0 and combo 3 give 4.
                    return new Variable(def.baseDamage + targetAvatar.addDamage + combo, def.baseDamage);
                default:
                    return base.GetVariable(variableName);
            }
        }
        
        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            avatar.projectile.speed.SetAmount(avatar.startingSpeed / 2);
        }
        
        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            avatar.projectile.speed.SetAmount(avatar.startingSpeed);
        }
        
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // An impact with bounceIndex 0 returns here, so it deals no damage and Stop is not
            // called; only later impacts shatter.
            if (impact.bounceIndex < 1)
            {
                return;
            }
            var grid = FightManager.I.beast.GetComponent<TileAdjacencyMatrix>();
            var tiles = new List<Tile>();
            foreach (var entity in impact.hitEntities)
            {
                var tile = entity.GetComponent<Tile>();
                if (tile != null)
                {
                    tiles.Add(tile);
                }
            }

            if (tiles.Count > 0)
            {
                // The HashSet drops tiles shared between neighbourhoods, so each tile is damaged
                // at most once per impact.
                var tilesSet = new HashSet<Tile>();
                foreach (var tile in tiles)
                {
                    tilesSet.Add(tile);
                    var adjacentTiles = grid.GetAdjacentTiles(tile);
                    Debug.Log($"Found adjacentTiles: {adjacentTiles.Count}");
                    foreach (var adjacentTile in adjacentTiles)
                    {
                        tilesSet.Add(adjacentTile);
                    }
                }
                
                var hitCount = 0;
                foreach (var tile in tilesSet)
                {
                    var entity = tile.GetComponent<Entity>();
                    if (entity != null && entity.isAlive)
                    {
                        hitCount++;

                        // Each living entity gets two reactions, damage then a pause; GetVariable
                        // is read when the damage reaction runs, not now.
                        FightManager.I.AddReaction(() =>
                        {
                            return entity.Damage(GetVariable("damage"), targetEntity);
                        }, "HammerBasicShatterDefinition: Damage");
                        FightManager.I.AddReaction(() =>
                        {
                            return PromiseClock.Wait(def.pauseTime);
                        }, "HammerBasicShatterDefinition: Freeze");
                    }
                }
                // hitCount counts only living entities, so three live tiles pass 3.
                Shake(def.damageShake, hitCount);
            }

            projectile.Stop();
        }
    }
}
