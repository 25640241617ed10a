/*
 * Runs a moving damage ball whose move distance comes from the spawn magnitude. Its warning zone
 * shows during the player's turn and hides at turn end, when the ball resolves its movement. When
 * the ball touches an entity it queues damage to that entity, followed by its own death. Any
 * entity death reported to it queues its unspawn.
 */
using BeastBreaker.DamageZones;
using BeastBreaker.Records;
using BeastBreaker.StatusEffects;
using RSG;
using UnityEngine;

namespace BeastBreaker.SpawnEffects {

    public class DamageBallDefinition : SpawnEffectDefinition {
        [Header("DamageBall Definition")]
        public DamageZoneDefinition damageZone;
        public int baseDamage = 1;
    }
    public class DamageBall : SpawnEffect {
        private DamageBallInstance ball;
        public DamageBall(SpawnEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }
        public DamageBallDefinition def { get { return definition as DamageBallDefinition; } }

        public override void OnSpawned(Spawnable spawnable) {
            ball = spawnable.GetComponent<DamageBallInstance>();
            // A magnitude of 4 sets a move distance of 4.
            ball.SetMoveDistance((int) magnitude);
            // The warning zone starts hidden and first appears at the next player turn start.
            ball.warningZone.Hide();
        }

        public override void OnPlayerTurnStart() {
            ball.warningZone.Show();
        }

        public override void OnPlayerTurnEnd() {
            ball.warningZone.Hide();
            ball.ResolveMovement();
        }

        public override void OnEntityImpacted(Entity entity, ImpactRecord impact) {
            // The entity damaged is the impacting projectile's entity, not the entity parameter.
            DamageTouchedEntity(impact.projectile.entity, impact);
        }

        // in case it killed an entity while still moving, unspawn
        public override void OnEntityDied(Entity entity, DeathRecord death) {
            // The unspawn is queued as a reaction, so it follows reactions already in the queue.
            FightManager.I.AddReaction(() => {
                return targetSpawnable.PromiseUnspawn();
            }, "DamageBall: Unspawn");
        }

        /// <summary>
        /// impact defaults to null for callers that have no impact record.
        /// </summary>
        public void DamageTouchedEntity(Entity touchedEntity, ImpactRecord impact = null) {

            FightManager.I.AddReaction(() => {
                // Damage uses baseDamage, which defaults to 1, and is credited to the ball's
                // entity.
                return touchedEntity.Damage(def.baseDamage, ball.entity, impact);
            }, "DamageBall: Damage touching entity");

            FightManager.I.AddReaction(() => {
                // This is queued after the damage so the ball dies only once the hit is dealt. The
                // touched entity is passed as the cause, with fromTouch true.
                return ball.entity.Die(touchedEntity, fromTouch: true);
            }, "DamageBall: Die after hit");
        }
    }
}
