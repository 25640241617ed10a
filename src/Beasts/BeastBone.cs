/*
 * Models one breakable bone of a beast whose death cascades through its hierarchy and to linked
 * bones. Die marks the bone dead, kills every active child Entity with the record's attacker and
 * touch flag, removes any of those entities' BeastScale components from the parent Beast, hides
 * child barriers, and then calls Die on each linked bone.
 */
using System.Collections.Generic;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts
{
    [SelectionBase]
    public class BeastBone : MonoBehaviour
    {
        public bool isAlive { get { return !didDie; } }
        public bool didDie { get; private set; }

        [Tooltip("Bones that will die when this bone dies")]
        public List<BeastBone> linkedBones;

        public void     Die(DeathRecord record)
        {
            if (didDie)
            {
                return;
            }
            // The flag is set before the linked bones are visited, so cycles such as A linking B
            // and B linking A end after each bone dies once.
            didDie = true;

            Beast beast = GetComponentInParent<Beast>();

            Entity[] entities = GetComponentsInChildren<Entity>();
            foreach (Entity entity in entities)
            {
                entity.Die(record.attackingEntity, record.diedFromTouch);

                BeastScale beastScale;
                if (entity.TryGetComponent(out beastScale))
                {
                    beast.RemoveScale(beastScale);
                }
            }

            BeastBarrier[] barriers = GetComponentsInChildren<BeastBarrier>();
            foreach (BeastBarrier barrier in barriers)
            {
                barrier.Hide();
            }
            
            foreach (BeastBone bone in linkedBones)
            {
                bone.Die(record);
            }
        }

        public void     OnDrawGizmos()
        {
            Gizmos.color = Color.red.Alpha(0.25f);
            Gizmos.DrawWireSphere(transform.position, 25f);
        }
    }
}
