/*
 * Moves a damage ball forward over moveTime and damages each entity it newly covers on the way.
 * SetMoveDistance should come first: it sets the distance and sizes the warning zone's line shape
 * to match. ResolveMovement then shows the ball and starts a coroutine that lerps it one frame at
 * a time. After each step the coroutine re-checks the warning zone's candidate entities against
 * the collider radius and waits while FightManager resolves the reactions that follow. Completed
 * moves add up, and once the total reaches the step limit a death reaction is queued for the
 * ball's own Entity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BeastBreaker.Beasts;
using BeastBreaker.SpawnEffects;

namespace BeastBreaker
{
    public class DamageBallInstance : MonoBehaviour
    {
        [Header("Tweaks")]
        public int maxSteps = 100;
        public float moveTime = 1f;

        public Spawnable spawnable { get; private set; }
        public Entity entity { get; private set; }
        public BeastAttack warningZone;
        public CircleCollider2D circleCollider;
        public GameObject graphicObject;
        public List<Entity> overlappingEntities { get; private set; }

        /// <summary>
        /// World units for one ResolveMovement, set by SetMoveDistance; it stays zero until that is
        /// called, so the ball would not move.
        /// </summary>
        private float moveDistance;
        private float totalDistTraveled;
        /// <summary>
        /// Raised by each coroutine start; a running coroutine compares its captured copy to this
        /// and stops once a newer move has begun.
        /// </summary>
        private int animId;
        /// <summary>
        /// Example: maxSteps 100 with stepSize 0.5 gives 50 world units.
        /// </summary>
        private float maxMoveDistance => maxSteps * GameSettings.I.stepSize;
        private DamageBall activeEffect => spawnable.activeEffect as DamageBall;

        // Setup

        void Awake()
        {
            spawnable = GetComponent<Spawnable>();
            entity = GetComponent<Entity>();
            overlappingEntities = new List<Entity>();
        }

        void OnEnable()
        {
            DisableBall();
        }

        void OnDisable()
        {
            overlappingEntities.Clear();
        }

        // Overlap

        void EvaluateAllOverlappingEntities()
        {
            var newOverlappingEntities = new List<Entity>();
            // Candidates come from the warning zone, not from physics contacts; only the
            // collider's radius is read.
            foreach (var entity in warningZone.GetAllPossibleEntities())
            {
                if (Vo.VoHelp2D.IsPointInCircle(entity.transform.position, transform.position, circleCollider.radius))
                {
                    // Damage fires only on entry. An entity still inside from the last check is
                    // skipped, but one that leaves and comes back is hit again.
                    if (!overlappingEntities.Contains(entity)) OnEntityOverlap(entity);
                    
                    newOverlappingEntities.Add(entity);
                }
            }
            // Replacing the list forgets entities that left the circle, which lets them count as
            // new if they return.
            overlappingEntities = newOverlappingEntities;
        }

        // Movement

        public void SetMoveDistance(int steps)
        {
            // Example: 3 steps at stepSize 0.5 gives 1.5; the warning zone's line gets the same
            // length so it covers the path.
            moveDistance = steps * GameSettings.I.stepSize;
            warningZone.GetComponent<Beasts.Tiles.TileShape_Line>().length = moveDistance;
            warningZone.RefreshShape();
        }

        public void ResolveMovement()
        {
            EnableBall();
            FightManager.I.AddMiscResolve(moveTime);
            StartCoroutine(ResolveMovementCo());
        }
        
        public void DisableBall()
        {
            circleCollider.enabled = false;
            graphicObject.SetActive(false);
        }

        public void EnableBall()
        {
            circleCollider.enabled = true;
            graphicObject.SetActive(true);
        }

        // Events

        void OnEntityOverlap(Entity entity)
        {
            activeEffect.DamageTouchedEntity(entity, null);
        }

        // Coroutines

        IEnumerator ResolveMovementCo()
        {
            Vector3 startPos = transform.position;
            // The path runs along the ball's local up axis.
            Vector3 endPos = transform.position + transform.up * moveDistance;

            animId++;
            int id = animId;

            float t = 0f;
            while (t < moveTime)
            {
                t += World.deltaTime;
                // The clamp makes the last frame land exactly on endPos. With moveTime 1 and t at
                // 1.02, percent is 1.
                float percent = Mathf.Clamp01(t / moveTime);
                transform.position = Vector3.Lerp(startPos, endPos, percent);

                // Evaluate all overlapping entities
                EvaluateAllOverlappingEntities();
                // Each step's hits are resolved before moving on. Frames spent waiting here do not
                // add to t, so the motion's length counts only moving frames.
                FightManager.I.ResolveReactionTree();
                while (FightManager.I.isResolvingReactionTree)
                {
                    yield return null;
                }

                yield return null;
                // A newer ResolveMovement has taken over, so this run ends without adding its
                // distance.
                if (id != animId) yield break;
            }

            // Only a completed move counts toward the limit.
            totalDistTraveled += moveDistance;

            // Example: with a limit of 100 steps and moves of 40 steps, the third move brings the
            // total to 120 and queues death. Death is queued as a reaction, not applied here.
            if (totalDistTraveled >= maxMoveDistance)
            {
                FightManager.I.AddReaction(() =>
                {
                    return entity.Die(null, false);
                }, "DamageBall: die because moved max distance");
            }
        }
    }
}
