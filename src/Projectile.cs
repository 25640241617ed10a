/*
 * Moves a projectile through the world in fixed-size steps. Aim sends one circle cast to preview a
 * straight leg and at most one bounce. Shoot then runs a coroutine that casts forward each frame,
 * bounces off or grinds along surfaces, counts step boundaries and collects impacts, and resolves
 * the promise it returned once everything is done. After start, each step, each impact batch, each
 * frame and the end, it calls FightManager.ResolveReactionTree and waits for it to finish before
 * moving on. FollowPath replays an existing MovePath with speed ramping instead of physics casts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using Vo;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Player;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker
{
    [RequireComponent(typeof(Entity))]
    public class Projectile : MonoBehaviour
    {
        /// <summary>
        /// Pushes a hit point this many units out along the surface normal, so the projectile sits
        /// just off the surface. It is also added to the per-frame cast length when that length is
        /// capped to the remaining distance.
        /// </summary>
        public const float kRaycastFudge = 1f;

        // Events
        public Action onStartMove;
        public Action<MovePath> onUpdate;
        /// <summary>
        /// Raised once for each step boundary crossed during a shot, with the new stepsMoved count
        /// and the shot's path. The transform sits at the boundary while handlers run.
        /// </summary>
        public Action<int, MovePath> onTakeStep;
        /// <summary>
        /// Raised for each buffered impact, wall hits and new damage overlaps alike, before the hit
        /// entities get their Impact reactions.
        /// </summary>
        public Action<ImpactRecord, MovePath> onImpact;
        public Action<AreaOfEffect, MovePath> onAoeSpawn;
        public Action<List<Entity>, MovePath> onAoeOverlap;
        public Action<MovePath> onEndMove;
        public Action<AimData> onAim;
        public Action onStopAiming;

        // Gameplay
        [Header("Gameplay")]
        public int startRadius = 50; // in pixels, by default

        // Visuals
        [Header("Visuals")]
        public bool rotateTransform = true;
        [SortingLayer] public string defaultSortingLayer = "Avatar";

        // Movement
        [Header("Movement")]
        public float minSpeed = 100f;
        /// <summary>
        /// Only FollowPathCo uses minSpeed, maxSpeed, accelSpeed, decelRatio and decelDist, to ramp
        /// movePerSecond. ShootCo only sets movePerSecond to startSpeed and later to bounceSpeed.
        /// </summary>
        public float maxSpeed = 50000f;
        public float startSpeed = 5000f;
        public float accelSpeed = 10000f;
        public float decelRatio = 1f;
        public float decelDist = 500f;
        public float bounceSpeed = 5000f;

        /// <summary>
        /// Wait after path.Complete and before onEndMove, in both ShootCo and FollowPathCo.
        /// </summary>
        public float postMovePause = 0.2f;

        // Behaviour
        [Header("Behaviour")]
        public ShootModifications shootModifications;
        public AimView aimViewPrefab;

        /// <summary>
        /// OnEnable and OnDisable keep this registry of enabled projectiles in sync.
        /// </summary>
        public static List<Projectile> allProjectiles = new List<Projectile>();

        // Accessors
        public Entity entity { get; private set; }
        public Entity shooter { get; private set; }
        public Avatar avatar { get; private set; }
        public bool isAvatar { get { return avatar != null; } }

        /// <summary>
        /// Starts at 0 in Awake. ShootCo converts it with (int) and multiplies by stepSize, so it
        /// is measured in steps per scaled second of movement.
        /// </summary>
        public Resource speed { get; private set; }
        public Resource radius { get; private set; }
        public CollisionValue collision { get; private set; }

        /// <summary>
        /// True from the start of ShootCo or FollowPathCo until after its final onEndMove reactions
        /// resolve.
        /// </summary>
        public bool isResolving { get; private set; }

        public AimView aimView { get; private set; }
        public float movePerSecond { get; private set; }

        public Vector2 moveDir { get; set; }
        /// <summary>
        /// stepsMoved counts step boundaries crossed in the current shot. distanceMoved is snapped
        /// to each boundary as it fires, then the leftover is added.
        /// </summary>
        public int stepsMoved { get; private set; }
        public float distanceMoved { get; private set; }
        /// <summary>
        /// Set only by FollowPathCo, from the path's total length.
        /// </summary>
        public float goalDistance { get; private set; }
        public bool hasMoved;
        public bool isAiming { get { return aimData != null; } }
        /// <summary>
        /// Falls back to the current position when not aiming.
        /// </summary>
        public Vector2 aimTargetPos { get { return isAiming ? aimData.end : (Vector2)transform.position; } }

        public AOEData aoeData { get; set; }
        /// <summary>
        /// The step budget for a shot. stepsOverride replaces it, and OnDie and Stop set it to
        /// zero. ShootCo's outer loop ends once it is no longer positive.
        /// </summary>
        public int stepsRemaining { get; set; }

        /// <summary>
        /// Path recorded by the current shot. Every event handler and AOE overlap forward receives
        /// it.
        /// </summary>
        MovePath path;

        /// <summary>
        /// Non-null exactly while aiming. Aim creates it, and StopAiming or Shoot clears it.
        /// </summary>
        AimData aimData;

        /// <summary>
        /// True while a promise from Shoot has neither resolved nor been rejected.
        /// </summary>
        bool isShooting { get { return shootPromise != null && shootPromise.IsPending(); } }
        Promise shootPromise;

        /// <summary>
        /// Per-shot tweaks. Aim adds angleOffset to the aim angle, ShootCo waits delay before
        /// moving, and a positive stepsOverride replaces stepsRemaining in both Aim and ShootCo.
        /// </summary>
        [System.Serializable]
        public class ShootModifications
        {
            public float angleOffset;
            public float delay;
            public int shotIndex;
            public int stepsOverride;
        }

        /// <summary>
        /// Builds the runtime resources. Radius starts at startRadius. The collision value gets the
        /// base collision modifier, so its layerMask covers the default blocking layers.
        /// </summary>
        void Awake()
        {
            entity = GetComponent<Entity>();
            avatar = GetComponent<Avatar>();

            radius = new Resource(startRadius, -1, false);
            speed = new Resource(0, -1, false);

            collision = new CollisionValue();
            collision.AddModifier(GameSettings.I.baseCollision);
        }

        /// <summary>
        /// Subscriptions here are removed one for one in OnDisable. The death hook zeroes
        /// stepsRemaining so a running shot ends.
        /// </summary>
        void OnEnable()
        {
            allProjectiles.Add(this);
            onStartMove += OnStartMove;
            onUpdate += OnUpdateMove;
            onEndMove += OnEndMove;

            entity.onDie += OnDie;
        }

        void OnDisable()
        {
            allProjectiles.Remove(this);
            onStartMove -= OnStartMove;
            onUpdate -= OnUpdateMove;
            onEndMove -= OnEndMove;

            entity.onDie -= OnDie;

            // Disabling also destroys any aim preview and raises onStopAiming if aim data existed.
            StopAiming();
        }

        void OnStartMove()
        {
        }

        void OnUpdateMove(MovePath movePath)
        {
        }

        void OnEndMove(MovePath movePath)
        {
        }

        /// <summary>
        /// Lets ShootCo finish the current frame, then its outer loop stops and the end-of-move
        /// sequence runs.
        /// </summary>
        void OnDie(DeathRecord record)
        {
            stepsRemaining = 0;
        }

        /// <summary>
        /// Creates the aim view only once and reuses it. Each call replaces aimData with a fresh
        /// single-cast preview and raises onAim.
        /// </summary>
        public void Aim(Vector2 direction)
        {
            if (aimView == null)
            {
                aimView = Instantiate(aimViewPrefab);
            }
            // Preview length in world units: for example 5 steps times a stepSize of 100 gives
            // 500.
            var remainingDist = (shootModifications.stepsOverride > 0 ? shootModifications.stepsOverride : stepsRemaining) * GameSettings.I.stepSize;
            var dir = VoHelp2D.GetVector(VoHelp2D.GetAngle(direction) + shootModifications.angleOffset, 1);

            aimData = new AimData();
            aimData.start = (Vector2)transform.position;
            aimData.startDir = dir;

            // RaycastHit2D converts to true only when a collider was hit.
            var raycast = Raycast(dir, remainingDist, collision.layerMask);

            if (raycast)
            {
                aimData.doesBounce = true;
                aimData.endDir = GameManager.BounceAndSnapVectorOffOfSurface(dir, raycast.normal);
                // The leftover length goes past the bounce. For example, a 500 preview hitting at
                // distance 320 leaves 180.
                aimData.end = raycast.centroid + (raycast.normal * Projectile.kRaycastFudge);
                aimData.remainingDist = remainingDist - raycast.distance;
            }
            else
            {
                aimData.doesBounce = false;
                aimData.endDir = dir;
                aimData.end = aimData.start + (dir * remainingDist);
                aimData.remainingDist = 0;
            }

            aimData.radius = radius.amount;
            aimData.aoeData = aoeData;

            aimView.ShowAim(aimData);

            onAim?.Invoke(aimData);
        }

        /// <summary>
        /// Safe to call repeatedly. onStopAiming fires only when aim data was actually cleared.
        /// </summary>
        public void StopAiming()
        {
            if (aimView != null)
            {
                Destroy(aimView.gameObject);
                aimView = null;
            }

            if (aimData != null)
            {
                aimData = null;
                onStopAiming?.Invoke();
            }
        }

        /// <summary>
        /// Snaps distanceMoved back to the last crossed step boundary, dropping partial progress,
        /// and replaces the step budget.
        /// </summary>
        public void ResetStepsRemaining(int newRemaining)
        {
            distanceMoved = stepsMoved * GameSettings.I.stepSize;
            stepsRemaining = newRemaining;
        }

        /// <summary>
        /// Requires a prior Aim. Without aimData it logs an error, and without movement it just
        /// clears the aim. Both cases return an already resolved promise.
        /// </summary>
        public IPromise Shoot(Entity shooter, float timeFactor = 1)
        {
            if (aimData == null)
            {
                Debug.LogError("Trying to shoot without aiming first!");
                return Promise.Resolved();
            }

            if (!aimData.hasMovement)
            {
                StopAiming();
                return Promise.Resolved();
            }

            this.shooter = shooter;

            // Copied before StopAiming, because StopAiming nulls aimData.
            Vector2 startDir = aimData.startDir;

            StopAiming();

            shootPromise = new Promise();
            StartCoroutine(ShootCo(startDir, shootPromise, timeFactor));

            return shootPromise;
        }

        IEnumerator ShootCo(Vector2 startDir, Promise promise, float timeFactor)
        {
            isResolving = true;
            hasMoved = true;

            yield return new World.WaitForSeconds(shootModifications.delay);

            // The shot's distance budget is fixed here. Later changes to stepsRemaining end the
            // loop sooner but don't extend this total.
            stepsRemaining = shootModifications.stepsOverride > 0 ? shootModifications.stepsOverride : stepsRemaining;
            var totalRemainingDist = stepsRemaining * GameSettings.I.stepSize;

            stepsMoved = 0;
            distanceMoved = 0;

            path = new MovePath((Vector2)transform.position, startDir);

            movePerSecond = startSpeed;
            moveDir = startDir;

            if (rotateTransform)
            {
                transform.right = moveDir;
            }

            // A Constant AOE is parented to the projectile, so it travels with it, and it is
            // destroyed after the movement loop.
            AreaOfEffect aoe = null;
            if (aoeData != null && aoeData.behavior == AOEBehavior.Constant)
            {
                aoe = Instantiate(aoeData.prefab);
                aoe.transform.SetParent(transform);
                aoe.transform.position = transform.position;
                aoe.transform.up = moveDir;

                aoe.onAddEntities += OnAOEOverlap;
            }

            // Entities under the damage cast on the previous sub-move. An entity linked to one of
            // these counts as still overlapping, not as a new hit.
            var currentLinks = new List<Entity>();

            onStartMove?.Invoke();
            FightManager.I.ResolveReactionTree();
            while (FightManager.I.isResolvingReactionTree) { yield return null; }

            // The time multiplier grows by secondsSpeedUp per real second, so long shots move
            // faster and faster.
            var secondsSpeed = GameSettings.I.secondsPerSecond * timeFactor;
            while (stepsRemaining > 0)
            {
                secondsSpeed += GameSettings.I.secondsSpeedUp * World.deltaTime;
                var deltaTime = World.deltaTime * secondsSpeed;

                var remaining = totalRemainingDist - distanceMoved;
                // Cast length this frame. For example, speed 20, stepSize 100 and scaled deltaTime
                // 0.016 give 32. It is capped at the remaining distance plus the fudge.
                var rayDist = Mathf.Min((int)speed * GameSettings.I.stepSize * deltaTime, remaining + kRaycastFudge);
                float distTraveledThisFrame = 0;

                var impactBuffer = new List<ImpactRecord>();

                // Grinding keeps rayDist positive and casts again, so this caps the casts per
                // frame at 25.
                var slopeCheckAttempts = 25;

                while (rayDist > 0 && slopeCheckAttempts-- > 0)
                {
                    var prevTransPos = transform.position;
                    var prevMoveDir = moveDir;
                    // Blocking hits take priority. The damage mask is only acted on when nothing
                    // blocks.
                    var raycast = Raycast(moveDir, rayDist, collision.layerMask);
                    var damageRaycast = Raycast(moveDir, rayDist, GameSettings.I.damageCollisionMask);

                    if (raycast)
                    {
                        var hitEntity = raycast.collider.GetComponent<Entity>();
                        var tile = raycast.collider.GetComponent<Tile>();
                        var stepDist = (raycast.centroid - (Vector2)transform.position).magnitude;

                        // Calculate the direction of the reflected or grinded ray
                        var surfaceDir = new Vector2(-raycast.normal.y, raycast.normal.x);
                        // surfaceDir is perpendicular to the normal. It is flipped when needed so
                        // it points along the current motion.
                        if (Vector2.Dot(moveDir, surfaceDir) < 0)
                        {
                            surfaceDir = surfaceDir * -1;
                        }

                        // check if it's grindable while we're grabbing more info about the hit...
                        bool isGrind = tile != null && tile.isGrindableSurface && Vector2.Angle(moveDir, surfaceDir) < Constants.MAX_GRIND_ANGLE;

                        // A grind keeps the unused cast length and slides along the surface, while
                        // a bounce ends this frame's travel.
                        if (isGrind)
                        {
                            distTraveledThisFrame += stepDist;
                            rayDist -= stepDist;
                            moveDir = surfaceDir * moveDir.magnitude;
                        }
                        else
                        {
                            distTraveledThisFrame += stepDist;
                            rayDist = 0;
                            moveDir = GameManager.BounceAndSnapVectorOffOfSurface(moveDir, raycast.normal);
                        }

                        // Placed just off the surface so the next cast doesn't begin in contact
                        // with it.
                        transform.position = raycast.centroid + (raycast.normal * kRaycastFudge);
                        if (rotateTransform)
                        {
                            transform.right = moveDir;
                        }

                        var impactRecord = new ImpactRecord(this, (Vector2)transform.position, prevMoveDir, moveDir, raycast.normal, 1, false, isGrind);
                        impactRecord.AddEntity(hitEntity);
                        impactBuffer.Add(impactRecord);
                    }
                    else if (damageRaycast)
                    {
                        // Damage layers don't change direction. The projectile passes through, and
                        // every entity under a circle cast of up to 16 hits is gathered once, even
                        // if several colliders share an entity.
                        RaycastHit2D[] hits = new RaycastHit2D[16]; // up to 16
                        ContactFilter2D filter = new ContactFilter2D();
                        filter.SetLayerMask(GameSettings.I.damageCollisionMask);

                        var cachedEntities = new List<Entity>();

                        var hitCount = Physics2D.CircleCast(transform.position, radius.amount, moveDir, filter, hits, rayDist);
                        for (int i = 0; i < hitCount && i < 16; i++)
                        {
                            var h = hits[i];
                            var e = h.collider.GetComponent<Entity>();
                            if (e != null && !cachedEntities.Contains(e))
                            {
                                cachedEntities.Add(e);
                            }
                        }
                        transform.position += (Vector3)moveDir * rayDist;
                        distTraveledThisFrame += rayDist;
                        rayDist = 0;

                        var impactRecord = new ImpactRecord(this, (Vector2)transform.position, moveDir, moveDir, -moveDir, hitCount, true, false);
                        var newLinks = new List<Entity>();
                        // Every entity under the cast becomes next sub-move's link set, but only
                        // ones not linked to a previous link are added to the impact.
                        foreach (var h in cachedEntities)
                        {
                            newLinks.Add(h);
                            bool isOverlap = false;
                            foreach (var prevLink in currentLinks)
                            {
                                // if it's linked with an entity hit last tick, it's still overlapping
                                if (Entity.IsLinked(prevLink, h))
                                {
                                    // not hitting a new entity
                                    isOverlap = true;
                                    break;
                                }
                            }
                            if (!isOverlap)
                            {
                                impactRecord.AddEntity(h);
                            }
                        }
                        currentLinks = newLinks;

                        if (impactRecord.hitEntities.Count > 0)
                        {
                            impactBuffer.Add(impactRecord);
                        }
                    }
                    else
                    {
                        // Clearing links when nothing is touched lets the next overlap count as a
                        // fresh hit.
                        transform.position += (Vector3)moveDir * rayDist;
                        distTraveledThisFrame += rayDist;
                        rayDist = 0;

                        if (currentLinks.Count > 0)
                        {
                            currentLinks.Clear();
                        }
                    }

                    var finalTransPos = transform.position;
                    var finalMoveDir = moveDir;

                    var subMoveDist = (finalTransPos - prevTransPos).magnitude;
                    var raycastDist = subMoveDist;
                    // Each pass of this loop crosses one step boundary; e.g. stepSize 100,
                    // distanceMoved 250 and a 180 move crosses 300 and 400, so two steps fire and
                    // 30 is left over for the addition after the loop.
                    while (((stepsMoved + 1) * GameSettings.I.stepSize) < distanceMoved + raycastDist)
                    {
                        // The strict comparison means a move ending exactly on a boundary doesn't
                        // fire that step until it is exceeded.
                        stepsMoved++;
                        stepsRemaining--;
                        var deltaDist = (stepsMoved * GameSettings.I.stepSize) - distanceMoved;
                        distanceMoved += deltaDist;
                        raycastDist -= deltaDist;

                        // Moves the transform temporarily to the boundary for step events. In the
                        // 250/180 example, raycastDist drops to 130 after the first step, so the
                        // fraction is 1-130/180 ≈ 0.28, about 50 along. Position and direction are
                        // restored after the loop.
                        transform.position = prevTransPos + ((finalTransPos - prevTransPos) * (1 - (raycastDist / subMoveDist)));
                        moveDir = prevMoveDir;

                        // calc AOE and send out Every Step Event
                        if (aoeData != null && aoeData.behavior == AOEBehavior.StepInterval && stepsMoved % aoeData.stepInterval == 0)
                        {
                            FlashAoe(transform.position, moveDir);
                        }

                        onTakeStep?.Invoke(stepsMoved, path);
                        FightManager.I.ResolveReactionTree();
                        while (FightManager.I.isResolvingReactionTree)
                        {
                            yield return null;
                        }
                    };

                    distanceMoved += raycastDist;

                    transform.position = finalTransPos;
                    moveDir = finalMoveDir;
                }

                // Impacts are handled after all of the frame's sub-moves, in order, and each one's
                // reactions finish before the next.
                foreach (var impact in impactBuffer)
                {
                    path.AddImpact(impact);

                    if (aoeData != null)
                    {
                        if (aoeData.behavior == AOEBehavior.FirstBounce || aoeData.behavior == AOEBehavior.EveryBounce)
                        {
                            // FirstBounce fires only when this is the path's first recorded
                            // impact, and damage overlaps count as impacts too.
                            if (aoeData.behavior == AOEBehavior.EveryBounce || path.impacts.Count == 1)
                            {
                                FlashAoe(impact);
                            }
                        }
                    }

                    onImpact?.Invoke(impact, path);

                    foreach (var hitEntity in impact.hitEntities)
                    {

                        // The foreach variable is captured fresh on each iteration, so each
                        // reaction targets its own entity.
                        FightManager.I.AddReaction(() => hitEntity.Impact(impact), "Impact: Propogate impact to entities");
                    }

                    FightManager.I.ResolveReactionTree();
                    while (FightManager.I.isResolvingReactionTree)
                    {
                        yield return null;
                    }

                    if (impact.isBounce || impact.isGrind)
                    {
                        movePerSecond = bounceSpeed;
                    }
                }

                onUpdate?.Invoke(path);
                FightManager.I.ResolveReactionTree();
                while (FightManager.I.isResolvingReactionTree)
                {
                    yield return null;
                }

                // One frame passes for each outer iteration even when no reactions were queued.
                yield return null;
            }

            if (aoe != null)
            {
                Destroy(aoe.gameObject);
            }

            path.Complete((Vector2)transform.position, moveDir);
            yield return new World.WaitForSeconds(postMovePause);

            if (aoeData != null && aoeData.behavior == AOEBehavior.EndOfMove)
            {
                // EndOfMove AOEs get a further fixed 0.3 second wait after postMovePause.
                yield return new WaitForSeconds(0.3f);
                FlashAoe(transform.position, moveDir);
            }

            onEndMove?.Invoke(path);
            FightManager.I.ResolveReactionTree();
            while (FightManager.I.isResolvingReactionTree) { yield return null; }

            isResolving = false;
            // Settles the promise Shoot returned, only after end-of-move reactions resolve.
            promise.Resolve();
        }

        /// <summary>
        /// Returns nothing, so callers track completion through isResolving or onEndMove. No step,
        /// impact or AOE events are raised.
        /// </summary>
        public void FollowPath(MovePath path)
        {
            StartCoroutine(FollowPathCo(path));
        }

        IEnumerator FollowPathCo(MovePath path)
        {
            isResolving = true;
            hasMoved = true;

            distanceMoved = 0;
            goalDistance = path.GetTotalDist();

            movePerSecond = startSpeed;
            moveDir = path.startDir;

            if (rotateTransform)
            {
                transform.right = moveDir;
            }

            onStartMove?.Invoke();
            FightManager.I.ResolveReactionTree();
            while (FightManager.I.isResolvingReactionTree) { yield return null; }

            // Inside decelDist the speed decays by decelRatio of itself per second, floored at
            // minSpeed. For example, 5000 at ratio 1 over 0.02 s gives 4900. Outside it, the speed
            // grows by accelSpeed per second, capped at maxSpeed: 5000 + 10000 × 0.02 = 5200.
            while (distanceMoved < goalDistance)
            {
                // if we're close to the destination, apply decel
                if (goalDistance - distanceMoved < decelDist)
                {
                    var baseDecel = decelRatio * movePerSecond;
                    movePerSecond = Mathf.Max(minSpeed, movePerSecond - (baseDecel * World.deltaTime));
                }
                else
                {
                    movePerSecond = Mathf.Min(maxSpeed, movePerSecond + (accelSpeed * World.deltaTime));
                }

                distanceMoved += movePerSecond * World.deltaTime;
                transform.position = path.GetPoint(distanceMoved, out var dir);
                moveDir = dir;
                if (rotateTransform)
                {
                    transform.right = dir;
                }

                // Here the frame yields before reactions resolve, which is the reverse of
                // ShootCo's per-frame order.
                yield return null;
                FightManager.I.ResolveReactionTree();
                while (FightManager.I.isResolvingReactionTree)
                {
                    yield return null;
                }
            }

            path.Complete(transform.position, moveDir);
            yield return new World.WaitForSeconds(postMovePause);

            onEndMove?.Invoke(path);
            FightManager.I.ResolveReactionTree();
            while (FightManager.I.isResolvingReactionTree) { yield return null; }

            isResolving = false;
        }

        public bool FlashAoe(ImpactRecord impact)
        {
            return FlashAoe(impact.pos, impact.preImpactDir);
        }

        /// <summary>
        /// Returns false and spawns nothing without aoeData. Otherwise it spawns an instance,
        /// raises onAoeSpawn before subscribing to its overlaps, then calls FlashAndDie.
        /// </summary>
        public bool FlashAoe(Vector2 position, Vector2 dir)
        {
            if (aoeData == null)
            {
                return false;
            }

            var aoe = Instantiate(aoeData.prefab);
            aoe.transform.position = position;
            aoe.transform.up = dir;

            onAoeSpawn?.Invoke(aoe, path);
            aoe.onAddEntities += OnAOEOverlap;

            aoe.FlashAndDie();

            return true;
        }

        /// <summary>
        /// Forwards AOE overlaps with whatever path the projectile currently holds.
        /// </summary>
        void OnAOEOverlap(List<Entity> aoeOverlaps)
        {
            onAoeOverlap?.Invoke(aoeOverlaps, path);
        }

        /// <summary>
        /// Ends a running shot after its current frame, like death does.
        /// </summary>
        public void Stop()
        {
            stepsRemaining = 0;
        }

        /// <summary>
        /// The vector's length is the cast distance.
        /// </summary>
        RaycastHit2D Raycast(Vector2 vector, LayerMask collisionMask)
        {
            return Raycast(vector.normalized, vector.magnitude, collisionMask);
        }

        /// <summary>
        /// Every cast sweeps the current radius from the current position and returns the first hit
        /// on the mask.
        /// </summary>
        RaycastHit2D Raycast(Vector2 dir, float dist, LayerMask collisionMask)
        {
            return Physics2D.CircleCast(transform.position, radius.amount, dir, dist, collisionMask);
        }

        /// <summary>
        /// Draws startRadius, not the runtime radius resource.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, startRadius);
        }
    }
}
