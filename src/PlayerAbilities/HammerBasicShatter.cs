/*
 * Hammer ability that, on every impact, damages each struck tile plus all tiles adjacent to it on
 * the beast's TileAdjacencyMatrix. Hit tiles are merged with their neighbours in a set. Each
 * living entity in the set gets a queued damage reaction followed by a pause, and the shake is
 * scaled by the number of entities hit. When any tile was hit, the projectile is left with one
 * remaining step. Readying and unreadying both set the projectile to its full starting speed.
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
    public class HammerBasicShatter : PlayerHammerAbility
    {
        //CONSTRUCTOR
        public HammerBasicShatter(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

        //INTERNAL HELPER PROPERTIES
        //Use these helper properties to shortcut getting the ability definition rather than casting it every time
        public HammerBasicShatterDefinition def => definition as HammerBasicShatterDefinition;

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
            avatar.projectile.speed.SetAmount(avatar.startingSpeed);
        }
        
        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            avatar.projectile.speed.SetAmount(avatar.startingSpeed);
        }
        
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            var grid = FightManager.I.beast.GetComponent<TileAdjacencyMatrix>();
            var tiles = new List<Tile>();
            // Only hit entities with a Tile component count; other hits add nothing here.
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
                // Overlapping neighbourhoods collapse in the set: two adjacent hit tiles that list
                // each other as neighbours still appear once each.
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
                        FightManager.I.AddReaction(() =>
                        {
                            // The lambda captures entity, so each reaction damages its own tile's
                            // entity with the damage value read when it runs.
                            return entity.Damage(GetVariable("damage"), targetEntity);
                        }, "HammerBasicShatterDefinition: Damage");
                        FightManager.I.AddReaction(() =>
                        {
                            return PromiseClock.Wait(def.pauseTime);
                        }, "HammerBasicShatterDefinition: Freeze");
                    }
                }
                Shake(def.damageShake, hitCount);
                // A tile hit leaves the projectile one remaining step; if no Tile was hit,
                // stepsRemaining is left as it was.
                projectile.stepsRemaining = 1;
            }
        }
    }
}
