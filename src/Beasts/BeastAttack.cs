/*
 * Defines a damage zone on a beast that, when triggered, damages entities standing inside its 2D
 * collider. Whether it may fire depends on how many of its attackingEntities are still alive;
 * their deaths are watched through onDie subscriptions made in OnEnable, and the zone's mesh is
 * hidden once too few remain. TriggerAttack first refreshes overlappingEntities from the candidate
 * set chosen by damageTarget, then queues one damage reaction per overlapping entity on the
 * FightManager and optionally shakes the camera. Awake must run before triggering, since it
 * creates the overlap list and sets the damage zone's starting magnitude.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.DamageZones;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player;
using BeastBreaker.Records;
using RSG;
using UnityEngine;
using Vo;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Beasts
{
    [RequireComponent(typeof(TileShape))]
    [RequireComponent(typeof(Collider2D))]
    public class BeastAttack : VoBehaviour
    {
        /// <summary>
        /// Cached in Awake; its OverlapPoint is the hit test used by
        /// EvaluateAllOverlappingEntities.
        /// </summary>
        public  Collider2D                collider             { get; private set; }
        public  MeshGenerator             meshGenerator        { get; private set; }
        /// <summary>
        /// Rebuilt from scratch by each EvaluateAllOverlappingEntities call, so it holds only the
        /// result of the latest evaluation.
        /// </summary>
        public  List<Entity>              overlappingEntities  { get; private set; }

        [Tooltip("If an animation has multiple attacks, this is how you differentiate them")]
        public  int                       attackIndex;

        /// <summary>
        /// Entities whose survival gates the attack; the first one, if any, is passed to Damage as
        /// the attacker.
        /// </summary>
        public  List<Entity>              attackingEntities;

        [Tooltip("The minimum number of attacking entities that have to be alive for the attack to trigger, 0 means all are required")]
        public  int                       numAttackingEntitiesNecessary;

// HIDDEN ===========================================================================================

        public  DamageZoneTarget          damageTarget         = DamageZoneTarget.AvatarsOnly;
        public  DamageZoneValue           damageZone;

        private Beast                     _beast;

// JUICE ============================================================================================

        [Header("Juice")]
        public  ShakeDefinition           attackShake;

        private MaterialPropertyBlock     _matBlock;

        private int animId;


// PUBLIC ACCESSORS =================================================================================

        public  Beast                     beast
        {
            get {
                // Looked up once from the parent hierarchy and cached, so later reads reuse the
                // reference.
                if (_beast == null)
                {
                    _beast = GetComponentInParent<Beast>();
                }
                return _beast;
            }
        }

        public  bool                      canAttack
        {
            get {
                // Example: with three attacking entities and two alive, a threshold of 0 compares
                // 2 >= 3 and fails, while a threshold of 2 passes. An empty list with threshold 0
                // passes, since 0 >= 0.
                int numAliveEntities = 0;
                if (attackingEntities != null)
                {
                    foreach (Entity entity in attackingEntities)
                    {
                        if (entity.isAlive)
                        {
                            numAliveEntities++;
                        }
                    }   
                }

                if (numAttackingEntitiesNecessary == 0)
                {
                    return numAliveEntities >= attackingEntities.Count;
                }

                return numAliveEntities >= numAttackingEntitiesNecessary;
            }
        }

        public  MaterialPropertyBlock     matBlock 
        {
            get {
                if (_matBlock == null)
                {
                    _matBlock = new MaterialPropertyBlock();
                }
                return _matBlock;
            }
        }
        
        
    
// STANDARD =========================================================================================

        private void            Reset()
        {
            // Reset runs in the editor when the component is added or reset, so a new zone lands
            // on the damage-zone layer with its tile shape's mortarSize at zero.
            gameObject.layer = (int)GameLayer.DamageZone;
            
            TileShape tileShape = GetComponent<TileShape>();
            tileShape.mortarSize    = 0f;

        }

        private void            Awake()
        {
            collider                    = GetComponent<Collider2D>();
            meshGenerator               = GetComponent<MeshGenerator>();

            overlappingEntities         = new List<Entity>();
            // The magnitude resource starts at the configured starting value each time the
            // component wakes.
            damageZone.magnitude.SetAmount(damageZone.startingMagnitude);
        }

        private void            OnEnable()
        {
            if (attackingEntities != null)
            {
                foreach (Entity entity in attackingEntities)
                {
                    // Subscriptions are paired with the removals in OnDisable, so re-enabling does
                    // not register the handler twice.
                    entity.onDie += OnAttachedEntityDie;
                }
            }
        }
        
        private void            OnDisable()
        {
            if (attackingEntities != null)
            {
                foreach (Entity entity in attackingEntities)
                {
                    entity.onDie -= OnAttachedEntityDie;
                }
            }
        }

        public  void            TriggerAttack()
        {
            if (canAttack)
            {
                // Overlaps are captured at trigger time; the damage itself runs inside the queued
                // reactions.
                EvaluateAllOverlappingEntities();
                foreach (Entity entity in overlappingEntities)
                {
                    VoSingleton<FightManager>.I.AddReaction(() => {
                        // Each reaction captures its own loop entity, since foreach variables are
                        // per iteration, and strength is read when the reaction runs, not when it
                        // is queued.
                        return entity.Damage((int) beast.stats.strength, attackingEntities.Count > 0 ? attackingEntities[0] : null, null);
                    }, "BeastAttackZone: Dealing Damage");
                }

                if (attackShake != null)
                {
                    VoSingleton<WorldCamera>.I.shaker.Shake(attackShake, 1f);
                }
            }
        }

        public  void            TriggerAttackDeprecated()
        {
            // Unlike TriggerAttack, this path skips the canAttack check and hands each overlapping
            // entity to the damage zone definition instead of dealing damage directly.
            EvaluateAllOverlappingEntities();
            foreach (Entity entity in overlappingEntities)
            {
                damageZone.def.OnEntityStopMove(entity, this, damageZone);
            }
        }

        public  List<Entity>    GetAllPossibleEntities()
        {
            // A HashSet drops any entity added twice; the order of the returned list is
            // unspecified.
            HashSet<Entity> entities = new HashSet<Entity>();

            switch (damageTarget)
            {
                case DamageZoneTarget.AvatarsOnly:

                    foreach (Avatar avatar in Avatar.allAvatars)
                    {
                        entities.Add(avatar.entity);
                    }
                    break;

                case DamageZoneTarget.ProjectilesOnly:

                    foreach (Projectile projectile in Projectile.allProjectiles)
                    {
                        entities.Add(projectile.entity);
                    }
                    break;

                case DamageZoneTarget.AvatarsAndProjectiles:

                    foreach (Avatar avatar in Avatar.allAvatars)
                    {
                        entities.Add(avatar.entity);
                    }

                    foreach (Projectile projectile in Projectile.allProjectiles)
                    {
                        entities.Add(projectile.entity);
                    }
                    break;

                case DamageZoneTarget.AllEntities:

                    entities.UnionWith(Entity.allEntities);

                    break;
                // None, or any value without a case, yields an empty list.
                case DamageZoneTarget.None: break;
            }

            return entities.ToList();
        }

        public  void            EvaluateAllOverlappingEntities()
        {
            overlappingEntities.Clear();

            foreach (Entity entity in GetAllPossibleEntities())
            {
                // Only the entity's transform position is tested, so an entity counts as inside
                // when its pivot point lies in the collider, whatever its own size.
                if (collider.OverlapPoint(entity.transform.position))
                {
                    overlappingEntities.Add(entity);
                }
            }
        }
        
        public  void            RefreshShape()
        {
            // The mesh outline is copied from the TileShape's outer outline, so call this after
            // changing the shape for the visuals to match.
            meshGenerator.outline = GetComponent<TileShape>().GetOuterOutline();
            meshGenerator.Generate();
        }

        private IEnumerator     FlashCo()
        {
            // Bumping animId makes any earlier flash coroutine stop at its next check, so only the
            // newest flash writes the property block.
            animId++;
            int id = animId;

            Color addColor = new Color(1, 0, 0, 1);
            MaterialPropertyBlock matBlock = new MaterialPropertyBlock();
            matBlock.SetColor("AddColor", addColor);
            meshGenerator.meshRenderer.SetPropertyBlock(matBlock);

            float t = 0f;
            float flashTime = 0.2f;
            while (t < flashTime)
            {
                t += Time.deltaTime;
                // Example: 0.1 seconds in, percent is 0.5 and the added colour is (0.5, 0, 0,
                // 0.5), halfway from opaque red to clear.
                float percent = Mathf.Clamp01(t / flashTime);

                matBlock.SetColor("AddColor", Color.Lerp(addColor, Color.clear, percent));
                meshGenerator.meshRenderer.SetPropertyBlock(matBlock);
                
                yield return null;

                if (id != animId)
                {
                    yield break;
                }
            }
        }

        public void Show()
        {
            // Only the renderer is toggled; the collider and overlap tests are unaffected.
            meshGenerator.meshRenderer.enabled = true;
        }

        public void Hide()
        {
            meshGenerator.meshRenderer.enabled = false;
        }

        private void OnAttachedEntityDie(DeathRecord deathRecord)
        {
            // The zone hides once deaths drop the alive count below the canAttack threshold;
            // nothing here shows it again.
            if (!canAttack)
            {
                Hide();
            }
        }
    }
}
