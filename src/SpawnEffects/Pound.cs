/*
 * Runs a one-shot area effect that deals 1 damage to each entity it overlaps on the target mask,
 * then queues its own unspawn. The freeze frame and shake fire once, immediately, if at least one
 * entity overlaps.
 */
using BeastBreaker.Beasts;
using RSG;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.SpawnEffects {
    public class PoundDefinition : SpawnEffectDefinition {
        [Header("Pound Definition")]
        public float pauseTime = 0.1f;
        public LayerMask targetMask;
        public ShakeDefinition shakeDef;
    }

    public class Pound : SpawnEffect {
        public Pound(SpawnEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }
        public PoundDefinition def { get { return definition as PoundDefinition; } }

        public override Variable GetVariable(string variableName) {
            return base.GetVariable(variableName);
        }

        public override void OnSpawned(Spawnable target) {
            // The integer magnitude sets the size: magnitude 2 doubles the scale on every axis.
            target.transform.localScale = Vector3.one * (int)magnitude;
            // SyncTransforms makes the 2D colliders use the new scale before the overlap query.
            Physics2D.SyncTransforms();
            List<Entity> entities = target.tile.GetEntityOverlaps(def.targetMask, target.creator.team);
            foreach (Entity entity in entities) {
                FightManager.I.AddReaction(() => {
                    // Damage is fixed at 1 and credited to the creator; magnitude affects only the
                    // size.
                    return entity.Damage(1, target.creator);
                }, "Pound: Dealing AOE Damage");
            }
            // Unlike Cleave, the feedback runs at once rather than inside a reaction, and only
            // once however many entities overlap.
            if (entities.Count > 0) {
                FreezeFrame(def.pauseTime);
                Shake(def.shakeDef);
            }
            // The unspawn is queued after all the damage reactions.
            FightManager.I.AddReaction(() => {
                return target.PromiseUnspawn();
            }, "Pound: Unspawning AOE");
        }
    }
}
