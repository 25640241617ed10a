/*
 * Runs a one-shot area effect that kills every entity it overlaps on the target mask, then removes
 * itself. Each kill, a final hit pause and the unspawn are queued as separate fight manager
 * reactions, in that order.
 */
using BeastBreaker.Beasts;
using RSG;
using UnityEngine;

namespace BeastBreaker.SpawnEffects {
    public class CleaveDefinition : SpawnEffectDefinition {
        [Header("Cleave Definition")]
        public float pauseTime = 0.1f;
        public LayerMask targetMask;
        public ShakeDefinition shakeDef;
    }

    public class Cleave : SpawnEffect {
        public Cleave(SpawnEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }
        public CleaveDefinition def { get { return definition as CleaveDefinition; } }

        public override Variable GetVariable(string variableName) {
            return base.GetVariable(variableName);
        }

        public override void OnSpawned(Spawnable target) {
            // The integer magnitude sets the size: magnitude 3 scales by 3 on every axis.
            target.transform.localScale = Vector3.one * (int)magnitude;
            // SyncTransforms pushes the new scale to the 2D physics colliders, so the overlap
            // query below sees the new size rather than the old one.
            Physics2D.SyncTransforms();
            foreach (Entity entity in target.tile.GetEntityOverlaps(def.targetMask, target.creator.team)) {
                // Each iteration captures its own entity, so each reaction kills a different
                // target.
                FightManager.I.AddReaction(() => {
                    // The freeze and shake run inside each kill reaction, so they repeat for every
                    // entity hit.
                    FreezeFrame(def.pauseTime);
                    Shake(def.shakeDef);
                    // Die receives the creator, so the entity is killed outright instead of
                    // damaged as in Pound.
                    return entity.Die(target.creator, false);
                }, "Cleave: Dealing Damage");
            }
            FightManager.I.AddReaction(() => {
                // After all kills, one more wait of pauseTime (default 0.1) runs before the
                // unspawn.
                return PromiseClock.Wait(def.pauseTime);
            }, "Cleave: Hit Pause");
            FightManager.I.AddReaction(() => {
                return target.PromiseUnspawn();
            }, "Cleave: Unspawn AOE");
        }
    }
}
