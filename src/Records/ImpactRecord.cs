/*
 * Describes one projectile impact: where it happened, the directions before and after, the surface
 * normal, and which entities were struck. The constructor fixes the geometry and flags. Entities
 * are added afterwards through AddEntity, and the beast queries and ToString read that list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BeastBreaker.Records
{
    public class ImpactRecord
    {
        public Projectile projectile;
        public int index;
        public int bounceIndex;
        public int numObjectsHit;
        
        public Vector2 pos            { get; private set; }
        public Vector2 preImpactDir   { get; private set; }
        public Vector2 postImpactDir  { get; private set; }
        public Vector2 normalDir      { get; private set; }
        public bool    isBounce       { get; private set; }
        public bool    isPierce       { get; private set; }
        public bool    isGrind        { get; private set; }
        public List<Entity> hitEntities { get; private set; }

        /// <summary>
        /// These queries scan hitEntities and return false while the list is empty.
        /// </summary>
        public bool didHitBeast    => hitEntities.Any(e => e.isBeastComponent);
        public bool didHitCore     => hitEntities.Any(e => e.isBeastCore);
        public bool canDoDamage    => hitEntities.Any(e => e.isBeastScale || e.isBeastCore);
        public float        normalAngle   => Vo.VoHelp2D.GetAngle(normalDir);
        public float        preImpactAngle   => Vo.VoHelp2D.GetAngle(preImpactDir);
        public float        postImpactAngle => Vo.VoHelp2D.GetAngle(postImpactDir);


        public ImpactRecord(Projectile projectile, Vector2 pos, Vector2 preImpactDir,
            Vector2 postImpactDir, Vector2 normalDir, int numObjectsHit,
            bool isPierce, bool isGrind)
        {
            this.projectile = projectile;
            this.pos = pos;
            this.preImpactDir = preImpactDir;
            this.postImpactDir = postImpactDir;
            this.normalDir = normalDir;
            // A grind never counts as a bounce; otherwise any change of direction does, compared
            // with Unity's Vector2 equality, which treats nearly equal vectors as equal.
            this.isBounce = !isGrind && preImpactDir != postImpactDir;
            this.numObjectsHit = numObjectsHit;
            this.isPierce = isPierce;
            this.isGrind = isGrind;
            this.hitEntities = new List<Entity>();
        }

        public void AddEntity(Entity entity)
        {
            // Null entities are skipped, so entries added here are never null when the queries and
            // ToString read them.
            if (entity == null)
            {
                return;
            }
            hitEntities.Add(entity);
        }
        public override string ToString()
        {
            // Only the first hit entity is named, even when several were hit.
            if (hitEntities.Count == 0)
            {
                return $"({projectile.name} -> No hits)";
            }
            else
            {
                return $"({projectile.name} -> hit {hitEntities[0].name})";
            }
        }
    }
}
