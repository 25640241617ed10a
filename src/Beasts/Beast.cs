/*
 * Lets a beast play its turn as a chain of promises. Each phase sets `state`, fires its callback,
 * then waits on FightManager's reaction tree. The setup and resolve phases hand control to the
 * brain and wait on `animationSignalPromise`, which the Signal_ methods resolve. Destroyed scales
 * gather in `poppedScales`, from which PromiseRegrowParts resurrects some, while ChooseGoldScale
 * picks the gold scale from the unpopped rest. Setup must run so that vital deaths reach
 * OnVitalDie, which calls Die once no vital remains alive.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using RSG;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts
{
    /// <summary>
    /// Passed to `onDie`, pairing the entity that landed the killing blow with the beast that died.
    /// </summary>
    public class BeastDeathRecord
    {
        public Entity attackingEntity;
        public Beast targetBeast;

        public BeastDeathRecord(Entity attacker, Beast target)
        {
            attackingEntity = attacker;
            targetBeast = target;
        }
    }

    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Spawnable))]
    [RequireComponent(typeof(BeastAppearance))]
    [RequireComponent(typeof(TileAdjacencyMatrix))]
    public class Beast : VoBehaviour
    {
        #region Types
        
        /// <summary>
        /// Set by the phase methods below. PromisePostResolve and PromiseCustomEvent leave it
        /// unchanged, so the beast stays in Resolving until the next phase sets it.
        /// </summary>
        public enum State
        {
            None,
            RegrowingParts,
            StartingTurn,
            SettingUp,
            Idle,
            Resolving,
            EndingTurn,
        }
        
        #endregion

        #region Fields

        [Header("Stats")]
        public string displayName = "Beast";
        /// <summary>
        /// Each per-level rate is multiplied by the level, floored and added to its base value in
        /// GenerateBaseStats.
        /// </summary>
        public int baseStr = 3;
        public float strPerLevel = .25f;
        public int baseDef = 10;
        public float defPerLevel = .25f;
        public int baseAgg = 5;
        /// <summary>
        /// A negative rate is floored away from zero, so any positive level lowers aggression: at
        /// level 1, floor(-0.1) is -1, giving 5 - 1 = 4.
        /// </summary>
        public float aggPerLevel = -.1f;
        
        [Header("Arena")]
        public float arenaSize = 5000;
        public bool showArenaOutline = true;

        /// <summary>
        /// Each callback is invoked by its phase method just before the reaction tree is resolved,
        /// so reactions queued by handlers run within that phase.
        /// </summary>
        public Action onRegrowParts;
        public Action onStartTurn;
        public Action onPreSetup;
        public Action onPostSetup;
        public Action onPreResolve;
        public Action onPostResolve;
        public Action onEndTurn;
        public Action<BeastScale> onGoldScaleDestroyed;
        public Action<string> onCustomEvent;
        public Action<BeastDeathRecord> onDie;
        
        /// <summary>
        /// The beast counts as alive while any of these entities is alive; Setup subscribes to
        /// their deaths.
        /// </summary>
        [RequireReference]
        public List<Entity> vitals;
        
        #endregion

        #region Properties

        public Animator animator { get; private set; }

        public BeastBrain brain { get; private set; }
        
        public Spawnable spawnable { get; private set; }
        
        public TileAdjacencyMatrix tileAdjacencyMatrix { get; private set; }
        
        public AvatarSpawnPoints avatarSpawnPoints { get; private set; }

        public BeastStats stats { get; set; }
        
        public State state { get; private set; }

        /// <summary>
        /// Filled by OnScaleDestroyed; PromiseRegrowParts and RemoveScale take scales out again.
        /// </summary>
        public HashSet<BeastScale> poppedScales { get; private set; }
        
        /// <summary>
        /// Pool from which the gold scale is chosen, after popped scales are excluded; RemoveScale
        /// drops a scale from both sets.
        /// </summary>
        public HashSet<BeastScale> allScales { get; private set; }

        public BeastScale goldScale { get; private set; }

        /// <summary>
        /// False for an empty vitals list, since Any finds nothing.
        /// </summary>
        public bool isAlive => vitals.Any(v => v.isAlive);
        
        #endregion

        /// <summary>
        /// Replaced with a fresh pending promise at each setup and resolve phase; Signal_TurnSetUp
        /// or Signal_TurnResolved resolves it to let the chain continue.
        /// </summary>
        private RSG.Promise animationSignalPromise;

        
        #region Unity
        
        /// <summary>
        /// Caches sibling components and creates both scale sets, which later methods read without
        /// null checks; avatarSpawnPoints is not a required component and may stay null.
        /// </summary>
        private void Awake()
        {
            animator = GetComponent<Animator>();
            brain = GetComponent<BeastBrain>();
            spawnable = GetComponent<Spawnable>();
            tileAdjacencyMatrix = GetComponent<TileAdjacencyMatrix>();
            avatarSpawnPoints = GetComponent<AvatarSpawnPoints>();
            poppedScales = new HashSet<BeastScale>();
            allScales = new HashSet<BeastScale>();

            if (brain == null)
            {
                Debug.LogError($"Beast '{name}' has no brain!", this);
            }

            brain.Setup();
        }

        #endregion
    
        /// <summary>
        /// Sets up every BeastOrgan among the children, then routes each vital's death to
        /// OnVitalDie.
        /// </summary>
        public void Setup()
        {
            var allOrgans = GetComponentsInChildren<BeastOrgan>();

            foreach (var organ in allOrgans)
            {
                organ.Setup();
            }

            foreach (var part in vitals)
            {
                part.onDie += OnVitalDie;
            }
        }

        /// <summary>
        /// Example at level 4: str 3 + floor(1.0) = 4, def 10 + floor(1.0) = 11, agg 5 +
        /// floor(-0.4) = 4.
        /// </summary>
        public BeastStats GenerateBaseStats(int level, BeastElement element)
        {
            // Scale the stats based on level.
            var rawStr  = baseStr + (int) Mathf.Floor(strPerLevel * level);
            var rawDef = baseDef + (int) Mathf.Floor(defPerLevel * level);
            var rawAgg = baseAgg + (int) Mathf.Floor(aggPerLevel * level);
            var rawLevel = level;

            var stats = new BeastStats(element, rawLevel, rawStr, rawDef, rawAgg);

            return stats;
        }
        
        /// <summary>
        /// The brain plans synchronously, so an already resolved promise is returned; a dead beast
        /// only logs an error and still plans.
        /// </summary>
        public IPromise PlanTurn()
        {
            if (!isAlive)
            {
                Debug.LogError("Trying to choose animation, but beast is dead.");
            }

            brain.PlanTurn();

            return RSG.Promise.Resolved();
        }

        /// <summary>
        /// Order: pre-setup reactions, then the brain's setup animation until the setup signal
        /// arrives, then a gold scale is chosen, then post-setup reactions.
        /// </summary>
        public IPromise PlaySetupAnimation()
        {
            return PromisePreSetup()
            .Then(() =>
            {
                animationSignalPromise = new RSG.Promise();
                brain.SetupTurn();
                return animationSignalPromise;
            })
            .Then(
                () =>
                {
                    ChooseGoldScale();
                }
            )
            .Then(
                () =>
                {
                    return PromisePostSetup();
                }
            );
        }

        /// <summary>
        /// The animator speed is restored to 1 because Signal_TurnSetUp froze it at 0 to hold the
        /// setup pose.
        /// </summary>
        public IPromise PlayResolveAnimation()
        {
            return PromisePreResolve()
            .Then(() =>
            {
                animationSignalPromise = new RSG.Promise();
                brain.ResolveTurn();
                animator.speed = 1f;
                return animationSignalPromise;
            })
            .Then(() =>
            {
                return PromisePostResolve();
            });
        }
        
        /// <summary>
        /// Unsubscribes from the vitals first, so later vital deaths cannot trigger a second death.
        /// </summary>
        public void Die(Entity attacker)
        {
            foreach (var vital in vitals)
            {
                vital.onDie -= OnVitalDie;
            }
            
            onDie?.Invoke(new BeastDeathRecord(attacker, this));
        }

        public void RemoveScale(BeastScale scale)
        {
            poppedScales.Remove(scale);
            allScales.Remove(scale);
        }

        #region Beast

        /// <summary>
        /// Sets the fight's flee resource to the beast's aggro, truncated to an int.
        /// </summary>
        public void OnCoreDie(BeastCore core, DeathRecord record)
        {
            FightManager.I.flee.SetAmount((int) stats.aggro);
        }

        #endregion
        
        #region Scales

        /// <summary>
        /// goldScale is cleared before onGoldScaleDestroyed fires, so handlers see no current gold
        /// scale.
        /// </summary>
        public void OnScaleDestroyed(BeastScale scale)
        {
            poppedScales.Add(scale);

            if (scale == goldScale)
            {
                goldScale.UnmakeGold();
                goldScale = null;
                onGoldScaleDestroyed?.Invoke(scale);
            }
        }

        /// <summary>
        /// Only the death that leaves no vital alive triggers Die.
        /// </summary>
        private void OnVitalDie(DeathRecord deathRecord)
        {
            if (!isAlive)
            {
                Die(deathRecord.attackingEntity);
            }
        }

        /// <summary>
        /// The previous gold scale is always unmade first. Example: 5 scales with 2 popped leave 3
        /// candidates; if every scale is popped, the turn has no gold scale.
        /// </summary>
        private void ChooseGoldScale()
        {
            if (goldScale != null)
            {
                goldScale.UnmakeGold();
                goldScale = null;
            }
            
            // Make one of the undamaged scales gold.
            if (allScales.Count > 0)
            {
                var validScales = new HashSet<BeastScale>(allScales);
                validScales.ExceptWith(poppedScales);
            
                if (validScales.Count > 0)
                {
                    goldScale = validScales.PickRandom();
                    goldScale.MakeGold();
                }
            }
        }
        
        #endregion

        #region Turn States

        private RSG.Promise PromisePreSetup()
        {
            state = State.SettingUp;

            onPreSetup?.Invoke();

            return FightManager.I.ResolveReactionTree();
        }
        
        private RSG.Promise PromisePostSetup()
        {
            state = State.Idle;

            onPostSetup?.Invoke();

            return FightManager.I.ResolveReactionTree();
        }
        
        private RSG.Promise PromisePreResolve()
        {
            state = State.Resolving;

            onPreResolve?.Invoke();

            return FightManager.I.ResolveReactionTree();
        }

        private RSG.Promise PromisePostResolve()
        {
            onPostResolve?.Invoke();

            return FightManager.I.ResolveReactionTree();
        }

        /// <summary>
        /// Resurrects at most stats.defense popped scales, picked at random. With defense 2 and 5
        /// popped, 2 regrow and 3 stay popped; with defense 10 and 3 popped, the loop stops after
        /// 3.
        /// </summary>
        public virtual IPromise PromiseRegrowParts()
        {
            state = State.RegrowingParts;

            for (var i = 0; i < stats.defense; i++)
            {
                if (poppedScales.Count == 0)
                {
                    break;
                }

                var randomScale = poppedScales.PickRandom();
                randomScale.entity.Resurrect(0);
                poppedScales.Remove(randomScale);
            }

            onRegrowParts?.Invoke();

            // Waits 0.05 seconds before resolving the reaction tree triggered by the regrowth and
            // onRegrowParts.
            return PromiseClock.Wait(.05f)
            .Then(() =>
            {
                return FightManager.I.ResolveReactionTree();
            });
        }

        public RSG.Promise PromiseStartTurn()
        {
            state = State.StartingTurn;

            onStartTurn?.Invoke();

            return FightManager.I.ResolveReactionTree();
        }

        public RSG.Promise PromiseEndTurn()
        {
            state = State.EndingTurn;

            onEndTurn?.Invoke();

            return FightManager.I.ResolveReactionTree();
        }

        public RSG.Promise PromiseCustomEvent(string eventName)
        {
            onCustomEvent?.Invoke(eventName);

            return FightManager.I.ResolveReactionTree();
        }

        #endregion

        #region Signals

        /// <summary>
        /// Ignored unless a setup or resolve phase is waiting. The animator is frozen here and
        /// stays still until PlayResolveAnimation sets the speed back to 1.
        /// </summary>
        private void Signal_TurnSetUp()
        {
            if (!animationSignalPromise.IsPending())
            {
                return;
            }
            
            GameManager.Log($"{name}: Received Beast Turn Set Up Signal", LogFilter.Animation, this);

            animator.speed = 0f;
            animationSignalPromise.Resolve();
        }

        /// <summary>
        /// Unlike the setup signal, this leaves the animator running.
        /// </summary>
        private void Signal_TurnResolved()
        {
            if (!animationSignalPromise.IsPending())
            {
                return;
            }
            
            GameManager.Log($"{name}: Received Beast Turn Resolved Signal", LogFilter.Animation, this);
            
            animationSignalPromise.Resolve();
        }

        /// <summary>
        /// The attack is found by name under the child path "Attacks/".
        /// </summary>
        private void Signal_TriggerAttack(string attackName)
        {
            GameManager.Log($"{name}: Received Beast Trigger Attack Signal", LogFilter.Animation, this);
            
            var attack = transform.Find($"Attacks/{attackName}").GetComponent<BeastAttack>();

            StartCoroutine(TriggerAttackCo(attack));
        }

        /// <summary>
        /// If the attack starts a reaction tree that is still resolving, the animation pauses each
        /// frame until the tree finishes, then resumes at its earlier speed.
        /// </summary>
        private IEnumerator TriggerAttackCo(BeastAttack attack)
        {
            attack.TriggerAttack();
            FightManager.I.ResolveReactionTree();

            if (FightManager.I.isResolvingReactionTree)
            {
                var savedSpeed = animator.speed;
                animator.speed = 0;

                while (FightManager.I.isResolvingReactionTree)
                {
                    yield return null;
                }
            
                animator.speed = savedSpeed;   
            }
        }

        /// <summary>
        /// The returned promise is not awaited; errors from the reaction tree are only logged.
        /// </summary>
        private void Signal_CustomEvent(string eventName)
        {
            GameManager.Log($"{name}: Received Beast Custom Event Signal", LogFilter.Animation, this);

            PromiseCustomEvent(eventName)
            .Catch(e => Debug.LogError(e));
        }
        
        #endregion

        
        #region Editor
        
        /// <summary>
        /// Edit mode only: draws the arena rectangle centred on the world origin, with the size
        /// taken from Arena.GetArenaDimensions(arenaSize).
        /// </summary>
        private void OnDrawGizmos()
        {
            if (Application.isPlaying)
            {
                return;
            }

            if (showArenaOutline)
            {
                // Determine arena outline
                var dimensions = Arena.GetArenaDimensions(arenaSize);

                var x1 = -dimensions.x / 2f;
                var x2 = +dimensions.x / 2f;
                var y1 = +dimensions.y / 2f;
                var y2 = -dimensions.y / 2f;

                Gizmos.color = Color.white;

                Gizmos.DrawLine(new Vector2(x1, y2), new Vector2(x2, y2));
                Gizmos.DrawLine(new Vector2(x2, y2), new Vector2(x2, y1));
                Gizmos.DrawLine(new Vector2(x2, y1), new Vector2(x1, y1));
                Gizmos.DrawLine(new Vector2(x1, y1), new Vector2(x1, y2));
            }
        }
        
        #endregion
    }
}
