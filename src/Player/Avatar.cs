/*
 * Ties a player character's Entity and Projectile into a fight and runs its ability, aim, shoot
 * and turn steps as promises. JoinFight resets the resources and hooks damage, death and
 * projectile-tick handlers, and LeaveFight unhooks them. An ability is readied, started, ended and
 * unreadied in turn, and each step waits on FightManager.I.ResolveReactionTree. AimProjectiles and
 * ResolveShoot read the readied ability's steps, so ReadyAbility has to come first. After a shot,
 * LeaveOverlap pushes the avatar out of any collider it ended inside, and `phase` records which of
 * these stages is running.
 */
using System.Collections.Generic;
using System.Linq;
using Vo;
using BeastBreaker.Records;
using RSG;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Resources;

using System;
using System.Collections;
using UnityEngine;

namespace BeastBreaker.Player
{
    /// <summary>
    /// The required components let Awake fetch Entity and Projectile with GetComponent.
    /// </summary>
    [RequireComponent(typeof(Entity))]
    [RequireComponent(typeof(Projectile))]
    [SelectionBase]
    public class Avatar : MonoBehaviour_EventListener
    {
        // Events
        public Action<PlayerAbility> onAbilityReady;
        public Action<PlayerAbility> onAbilityStart;
        public Action<PlayerAbility> onAbilityEnd;
        public Action<PlayerAbility> onAbilityUnready;
        public Action<Projectile> onProjectileLoaded;
        public Action onLeaveOverlapStart;
        public Action onLeaveOverlapStop;

        // Polish
        [Header("Polish")]
        public ShakeDefinition damageShake;
        public ShakeDefinition blockedShake;

        // Gameplay
        [Header("Gameplay")]
        public int startingHealth = 3;
        public int startingSpeed = 10;
        public int startingActions = 2;
        public int startingAmmo = 3;
        public int startMaxCharge = 50;
        public int pickupRadius = 5;

        // Runtime
        [Header("Runtime")]
        public float projectileSpread = 0;
        /// <summary>
        /// JoinFight resets this list to hold only the avatar's own projectile. Collision
        /// modifiers, aiming and shooting act on every projectile in it.
        /// </summary>
        public List<Projectile> loadedProjectiles = new List<Projectile>();
        /// <summary>
        /// Set by ReadyAbility and cleared only when UnreadyAbility is given this same ability.
        /// </summary>
        PlayerAbility readiedAbility;

        // Properties
        public WeaponViewController weapon { get; set; }
        public Entity entity { get; private set; }
        public Projectile projectile { get; private set; }
        public Resource actions { get; private set; }
        public Resource ammo { get; private set; }
        public Resource charge { get; private set; }
        public int addDamage { get; set; }
        public int addSteps { get; set; }
        public Vector2 leaveOverlapDir { get; private set; }
        public Phase phase { get; private set; }
        public bool isAlive { get { return entity.isAlive; } }
        public bool isLeavingOverlap { get { return phase == Phase.RESOLVING_OVERLAP; } }
        public bool isResolving
        {
            get
            {
                return phase == Phase.RESOLVING_INPUT || phase == Phase.RESOLVING_OVERLAP;
            }
        }
        public bool isAiming { get; private set; }
        public bool projectilesResolving
        {
            // True if any loaded projectile is resolving, and false when the list is empty.
            get { return loadedProjectiles.Any(p => p.isResolving)
        ; }
        }

        /// <summary>
        /// Shared by every instance. An avatar is in it only while enabled, because OnEnable adds
        /// it and OnDisable removes it.
        /// </summary>
        public static List<Avatar> allAvatars = new List<Avatar>();

        /// <summary>
        /// IDLE is the first value, so `phase` starts there before any resolve sets it.
        /// </summary>
        public enum Phase
        {
            IDLE,
            AIMING,
            RESOLVING_INPUT,
            RESOLVING_OVERLAP
        }

        void Awake()
        {

            entity = GetComponent<Entity>();
            projectile = GetComponent<Projectile>();
        }

        private void OnEnable()
        {
            allAvatars.Add(this);
        }

        private void OnDisable()
        {
            allAvatars.Remove(this);
        }

        public void JoinFight()
        {
            // Sets and fills health to startingHealth, then sets projectile speed to
            // startingSpeed.
            entity.health.SetMax(startingHealth, ResourceMaxBehaviour.FillToMax);
            projectile.speed.SetAmount(startingSpeed);
            actions = new Resource(startingActions, startingActions, true);
            ammo = new Resource(startingAmmo, startingAmmo, true);
            // Charge starts empty against a maximum of startMaxCharge, for example 0 of 50.
            charge = new Resource(0, startMaxCharge);
            loadedProjectiles.Clear();
            loadedProjectiles.Add(projectile);
            // Each call adds one more subscription to each of these three events, and LeaveFight
            // removes one of each, so calls should alternate.
            entity.onDamaged += OnDamaged;
            entity.onDie += OnDied;
            projectile.onUpdate += OnProjectileTick;
        }

        public void LeaveFight(EndCondition endCondition)
        {
            entity.onDamaged -= OnDamaged;
            entity.onDie -= OnDied;
            projectile.onUpdate -= OnProjectileTick;
        }

        /// <summary>
        /// The ability is stored and its effect started before onAbilityReady fires, so listeners
        /// see it as readied. Collision modifiers are added only after the reaction tree resolves.
        /// </summary>
        public IPromise ReadyAbility(PlayerAbility ability)
        {
            readiedAbility = ability;
            FightManager.I.StartActiveEffect(ability);
            if (onAbilityReady != null) onAbilityReady(ability);
            return FightManager.I.ResolveReactionTree().Then(() => ApplyAbilityCollision(ability));
        }

        public IPromise StartAbility()
        {
            if (onAbilityStart != null) onAbilityStart(readiedAbility);
            return FightManager.I.ResolveReactionTree();
        }

        public IPromise EndAbility()
        {
            if (onAbilityEnd != null) onAbilityEnd(readiedAbility);
            return FightManager.I.ResolveReactionTree();
        }

        /// <summary>
        /// A null ability, or one that is not the readied one, resolves at once and changes
        /// nothing. Otherwise this reverses ReadyAbility, removing the collision modifiers last.
        /// </summary>
        public IPromise UnreadyAbility(PlayerAbility ability)
        {
            if (ability == null) return Promise.Resolved();
            if (ability != readiedAbility) return Promise.Resolved();
            readiedAbility = null;
            if (onAbilityUnready != null) onAbilityUnready(ability);
            FightManager.I.StopActiveEffect(ability);
            return FightManager.I.ResolveReactionTree().Then(() => RemoveAbilityCollision(ability));
        }

        private IPromise ApplyAbilityCollision(PlayerAbility ability)
        {
            // The same modifier goes onto each projectile loaded at this moment, and
            // RemoveAbilityCollision takes it off each projectile loaded when it runs.
            if (ability.def.doesModifyCollision)
            {
                foreach (Projectile projectile in loadedProjectiles)
                {
                    projectile.collision.AddModifier(ability.def.collisionModifier);
                }
            }
            return Promise.Resolved();
        }

        private IPromise RemoveAbilityCollision(PlayerAbility ability)
        {
            if (ability.def.doesModifyCollision)
            {
                foreach (Projectile projectile in loadedProjectiles)
                {
                    projectile.collision.RemoveModifier(ability.def.collisionModifier);
                }
            }
            return Promise.Resolved();
        }

        /// <summary>
        /// The returned promise resolves when LeaveOverlapCo finishes, which is at least one frame
        /// later.
        /// </summary>
        public Promise LeaveOverlap()
        {
            Promise promise = new Promise();
            StartCoroutine(LeaveOverlapCo(promise));
            return promise;
        }

        IEnumerator LeaveOverlapCo(Promise promise)
        {
            leaveOverlapDir = Vector2.zero;
            // The earlier phase is saved and put back at the end, so isLeavingOverlap holds only
            // while this runs.
            Phase lastPhase = phase;
            phase = Phase.RESOLVING_OVERLAP;
            Collider2D overlap = Physics2D.OverlapCircle(transform.position, projectile.radius.amount, GameSettings.I.avatarCollisionMask);
            float radius = 0;
            if (overlap != null)
            {
                if (onLeaveOverlapStart != null) onLeaveOverlapStart();
                // Grows the search radius by half the projectile radius per ring and picks the
                // first direction in surroundDirs whose displaced circle is clear. With radius 20,
                // the rings are tested at 10, 20, 30 and so on. The search runs inside one frame.
                while (leaveOverlapDir == Vector2.zero)
                {
                    radius += projectile.radius.amount * 0.5f;
                    foreach (Vector2 dir in VoHelp2D.surroundDirs)
                    {
                        if (Physics2D.OverlapCircle(transform.position + (Vector3)dir * radius, projectile.radius.amount, GameSettings.I.avatarCollisionMask) == null)
                        {
                            leaveOverlapDir = dir;
                            break;
                        }
                    }
                }
                // Moves 1000 units per second along the chosen direction, so 20 units when
                // World.deltaTime is 0.02. It rechecks after each move and waits a fixed update
                // between moves.
                while (overlap != null)
                {
                    transform.position += (Vector3)leaveOverlapDir * 1000 * World.deltaTime;
                    overlap = Physics2D.OverlapCircle(transform.position, projectile.radius.amount, GameSettings.I.avatarCollisionMask);
                    yield return new WaitForFixedUpdate();
                }
                if (onLeaveOverlapStop != null) onLeaveOverlapStop();
            }

            // Waits one frame even when nothing overlapped, so the phase is restored and the
            // promise resolves on a later frame.
            yield return null;
            phase = lastPhase;

            promise.Resolve();
        }

        public void AimProjectiles(Vector2 dir)
        {
            if (readiedAbility == null) Debug.LogError("Aiming without readied ability??");
            foreach (Projectile projectile in loadedProjectiles)
            {
                // The cast drops any fraction, so 3.7 steps becomes 3.
                projectile.stepsRemaining = (int)readiedAbility.steps;
                projectile.Aim(dir);
            }
            isAiming = true;
        }

        public void StopAiming()
        {
            foreach (Projectile projectile in loadedProjectiles)
            {
                projectile.StopAiming();
            }
            isAiming = false;
        }

        /// <summary>
        /// Each loaded projectile shoots from the entity with the given time factor. Once all shots
        /// resolve, LeaveOverlap frees the avatar from any collider it landed in.
        /// </summary>
        public IPromise ResolveShoot(float timeFactor = 1)
        {
            if (readiedAbility == null) Debug.LogError("Shooting without readied ability??");
            isAiming = false;
            List<IPromise> shotPromises = new List<IPromise>();
            foreach (Projectile projectile in loadedProjectiles)
            {
                projectile.stepsRemaining = (int)readiedAbility.steps;
                shotPromises.Add(projectile.Shoot(entity, timeFactor));
            }
            return Promise.All(shotPromises).Then(() => LeaveOverlap());

        }

        public IPromise ResolveTurn()
        {
            phase = Phase.RESOLVING_INPUT;
            // `phase` stays RESOLVING_INPUT until the weapon's input promise resolves, then
            // returns to IDLE. `weapon` has to be assigned first.
            return weapon.ResolveInput().Then(() => phase = Phase.IDLE);
        }

        void OnDamaged(DamageRecord record)
        {
            // Damage taken while dead is ignored. Otherwise the feedback is queued as a named
            // reaction rather than shown at once.
            if (!isAlive) return;
            FightManager.I.AddReaction(() =>
            {
                // The stamp appears 50 units from the avatar in a random direction.
                Vector3 pos = transform.position + (Vector3)VoHelp2D.GetRandomDir() * 50;
                // Positive damage shows a red "-N", shakes the camera with damageShake and freezes
                // for 0.01. Zero damage shows "Blocked!" with blockedShake and no freeze.
                if (record.damageRecieved > 0)
                {
                    SingletonManager<VoStampManager>.I.Stamp("-" + record.damageRecieved.ToString(), Color.red, pos, VisualSettings.I.genericStamp);
                    VoSingleton<WorldCamera>.I.shaker.Shake(damageShake, record.damageApplied);
                    return World.PromiseFreezeFrame(0.01f);
                }
                else
                {
                    SingletonManager<VoStampManager>.I.Stamp("Blocked!", Color.white, pos, VisualSettings.I.genericStamp);
                    VoSingleton<WorldCamera>.I.shaker.Shake(blockedShake, record.damageApplied);
                    return Promise.Resolved();
                }

            }, "Avatar: Take Damage");
        }

        void OnDied(DeathRecord record)
        {
            // Any death of this avatar ends the fight with AvatarDied.
            FightManager.I.EndFight(EndCondition.AvatarDied);
        }

        void OnProjectileTick(MovePath path)
        {
            // Loops over a copy, so the loop is not affected if HandlePickup changes the pickups
            // collection.
            foreach (Dagger dagger in FightManager.I.pickups.ToList())
            {
                if (IsInPickupRange(dagger.transform.position))
                {
                    dagger.HandlePickup();
                }
            }
        }

        public bool IsInPickupRange(Vector3 pos)
        {
            // Squared distances are compared, so no square root is needed. With pickupRadius 5 and
            // stepSize 10, the range is 50 units (2500 squared). A dagger 40 units away gives
            // 1600, which is in range, and the boundary counts as in range.
            float sqrRange = Mathf.Pow(pickupRadius * GameSettings.I.stepSize, 2);
            return (pos - transform.position).sqrMagnitude <= sqrRange;
        }
    }
}
