/*
 * Runs one fight between a player avatar and a beast. StartFight spawns both, wires up their
 * events and starts a promise chain that loops round after round until an end condition is set.
 * Each phase fires its event and then drains a reaction tree: a queue of promise callbacks where
 * reactions added while one runs become its children and resolve depth first. Ending the fight is
 * itself a queued reaction that rejects with FightCompleteException, which HandlePromiseException
 * catches to reset the tree and finish. Phases also wait on a counter of timed misc resolutions
 * and on the avatar's own resolving flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Player;
using BeastBreaker.Player.Weapons;
using RSG;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker
{
    public class FightManager : VoSingleton<FightManager>
    {
        public Arena arena;

        /// <summary>
        /// Each of these events except onFightEnd is followed by a ResolveReactionTree call, so
        /// reactions that listeners queue in response run before the phase moves on.
        /// </summary>
        public Action onFightStart;
        public Action<EndCondition> onFightEnd;
        public Action onRoundStart;
        public Action onPlayerTurnStart;
        public Action onPlayerTurnEnd;
        public Action onRoundEnd;

        /// <summary>
        /// Counts completed rounds, and rises only after EndRound's reactions have finished.
        /// </summary>
        public int fullTurnCount { get; private set; }
        public Avatar avatar { get; private set; }
        public Beast beast { get; private set; }
        public List<ActiveEffect> activeEffects { get; private set; }
        /// <summary>
        /// Seeded from the beast's aggro. EndBeastTurn calls Lose on it once per round, and its
        /// zero event queues a BeastFlee end.
        /// </summary>
        public Resources.Resource flee { get; private set; }
        public List<Dagger> pickups { get; private set; }

        /// <summary>
        /// Root of the reaction tree. It has no callback and no parent, and its queue holds
        /// reactions added while no walk is running.
        /// </summary>
        Reaction reactionTree = new Reaction(null, 0f, null, null, null);
        /// <summary>
        /// The reaction whose queue receives new reactions during a walk. It moves down and back up
        /// the tree as the walk runs, and is null when no walk is running.
        /// </summary>
        Reaction resolvingReaction;

        /// <summary>
        /// Number of AddMiscResolve timers still running.
        /// </summary>
        int miscObjectsResolving = 0;

        public bool isFightOver => endCondition != EndCondition.None;
        public bool isResolvingReactionTree => resolvingReaction != null;
        public bool isResolvingMiscObjects => miscObjectsResolving > 0;
        public string currentReactionDesc => isResolvingReactionTree ? resolvingReaction.description : "None";
        /// <summary>
        /// Reads avatar, so it is only usable after StartFight has spawned one.
        /// </summary>
        public bool isResolving => isResolvingMiscObjects || avatar.isResolving;
        public EndCondition endCondition { get; private set; }

        public void StartFight(Avatar avatarPrefab, WeaponViewController weapon, Beast beastPrefab, BeastStats stats)
        {
            // Once setup is done, the chain first resolves reactions queued during setup, then
            // fires onFightStart and resolves what its listeners queued, and only then enters the
            // turn loop. The final Catch ends the fight or logs the error if the chain rejects.
            Log("Phase: BEGIN");
            
            endCondition = EndCondition.None;
            activeEffects = new List<ActiveEffect>();
            pickups = new List<Dagger>();
            
            flee = new Resources.Resource((int)stats.aggro, (int)stats.aggro, true);
            flee.onBecomeZero += OnFlee;
            
            //Setup beast
            beast = Instantiate(beastPrefab);
            // The handlers are subscribed before beast.Setup runs, so they are already in place
            // during setup.
            beast.stats = stats;
            beast.transform.SetParent(arena.transform);
            beast.transform.localPosition = Vector3.zero;
            beast.transform.localRotation = Quaternion.identity;
            beast.onGoldScaleDestroyed += OnGoldScaleDestroyed;
            beast.onDie += OnBeastDie;
            beast.Setup();
            
            //Setup avatar
            avatar = Instantiate(avatarPrefab);
            // The beast is spawned first because the avatar's position comes from the beast's
            // spawn points, and the arena size comes from the beast.
            avatar.transform.position = beast.avatarSpawnPoints.GetRandom();
            avatar.JoinFight();
            weapon.EquipTo(avatar);
            
            //Setup arena
            arena.SetArenaSize(beast.arenaSize);
            
            //Reposition FightView's camera
            UI.FightViewController.I.AlignCameraToArena();

            //Setup to show pregame reactions
            ResolveReactionTree()
                .Then(() => onFightStart?.Invoke())
                .Then(() => ResolveReactionTree())
                
                //Start the turn loop
                .Then(() => ResolveNextTurn())
                
                //Catch any exceptions that broke the loop
                .Catch(HandlePromiseException);
        }

        public void EndFight(EndCondition endCondition)
        {
            // The reaction rejects instead of resolving, so the walk stops at it. Reactions queued
            // before it run first, and whatever is still queued is discarded when
            // HandlePromiseException resets the tree. If it is queued while no walk is running, it
            // waits on the root until the next ResolveReactionTree call.
            AddReaction(() => Promise.Rejected(new FightCompleteException(endCondition)), "Ending Fight");
            Log($"Queued End Fight Reaction: {endCondition}");
        }

        void EndFightInternal(EndCondition endCondition)
        {
            Log("Phase: END");
            // Setting this makes isFightOver true, so from now on ResolveNextTurn returns at once
            // and ResolveReactionTree returns a promise that never settles, which stops the turn
            // chain and whatever else waits on the tree.
            this.endCondition = endCondition;
            // Once unsubscribed, these handlers no longer queue anything after the fight has
            // ended.
            flee.onBecomeZero -= OnFlee;
            beast.onGoldScaleDestroyed -= OnGoldScaleDestroyed;
            beast.onDie -= OnBeastDie;
            
            onFightEnd?.Invoke(endCondition);
        }

        public void StartActiveEffect(ActiveEffect effect)
        {
            if (activeEffects.Contains(effect)) Debug.LogError("ERROR: Trying to start ActiveEffect that was already started");
            activeEffects.Add(effect);                 
            effect.StartEffect(this);
        }

        public void StopActiveEffect(ActiveEffect effect)
        {
            if (!activeEffects.Contains(effect)) Debug.LogError("ERROR: Trying to stop ActiveEffect that was not started");
            activeEffects.Remove(effect);
            effect.StopEffect();
        }

        /// <summary>
        /// Each round is a chain that ends by calling ResolveNextTurn again. The loop therefore
        /// runs through promise continuations, and it stops when isFightOver makes this return an
        /// already resolved promise.
        /// </summary>
        IPromise ResolveNextTurn()
        {
            if (isFightOver) return Promise.Resolved();
            // The one-frame wait and Physics2D.SyncTransforms push the transforms moved by the
            // setup animations into the 2D physics scene before the player turn. The closing Catch
            // ends the fight on FightCompleteException or logs any other error, and in either case
            // the loop stays stopped.
            return
                //Start Round
                StartRound()
                .Then(() => RegrowBeastParts())
                
                //Start Beast Turn
                .Then(() => StartBeastTurn())
                .Then(() => PlanBeastTurn())
                .Then(() => PlayBeastSetupAnimations())
                .Then(() => PromiseClock.WaitOneFrame())
                .Then(() => Physics2D.SyncTransforms())

                //Start Player Turn
                .Then(() => StartPlayerTurn())
                .Then(() => ResolveAvatarTurn(avatar))
                .Then(() => EndPlayerTurn())
                
                //End Beast Turn
                .Then(() => PlayBeastResolveAnimations())
                .Then(() => EndBeastTurn())
                
                //End Round
                .Then(() => EndRound())
                .Then(() => fullTurnCount += 1)
                
                //Start next turn
                .Then(() => ResolveNextTurn())
                
                //Catch any exceptions that broke the loop
                .Catch(HandlePromiseException);
        }

        void HandlePromiseException(Exception exception)
        {
            if (exception is FightCompleteException fightComplete)
            {
                // Replacing the root drops every reaction still queued, including siblings queued
                // after the end reaction.
                reactionTree = new Reaction(null, 0f, null, null, null);
                resolvingReaction = null;
                EndFightInternal(fightComplete.endCondition);
                return;
            }

            // Other errors are only logged, and the broken chain is not restarted; the reaction
            // tree is freed so later resolutions run what is queued.
            if (isResolvingReactionTree)
            {
                Debug.LogError($"(In Reaction Tree: {resolvingReaction.description})\n{exception}");
                resolvingReaction = null;
                return;
            }

            Debug.LogError(exception);
            return;
        }
        
        #region Turn Phases
        public IPromise StartRound()
        {
            onRoundStart?.Invoke();
            return ResolveReactionTree();
        }

        public IPromise StartPlayerTurn()
        {
            onPlayerTurnStart?.Invoke();
            return ResolveReactionTree().Then(() => avatar.LeaveOverlap());
        }

        public IPromise EndPlayerTurn()
        {
            onPlayerTurnEnd?.Invoke();
            return ResolveReactionTree();
        }

        public IPromise EndRound()
        {
            onRoundEnd?.Invoke();
            return ResolveReactionTree();
        }

        public IPromise RegrowBeastParts()
        {
            return beast.PromiseRegrowParts();
        }

        #region Beast

        public IPromise StartBeastTurn()
        {
            // The list holds factories that Promise.Sequence starts one after another, so the
            // team's entities start their turn only after the beast's own start has settled.
            var list = PromiseHelpers.GetNewSequence();
            list.Add(() => beast.PromiseStartTurn());
            list.Add(() => Entity.StartTurnForTeam(EntityTeam.BEAST_1));
            return Promise.Sequence(list);
        }

        public IPromise EndBeastTurn()
        {
            // Lose runs before the beast's end-of-turn work. If it empties flee, only the end
            // reaction is queued, and it runs when the tree is next resolved, at the latest in
            // EndRound.
            flee.Lose();
            var list = PromiseHelpers.GetNewSequence();
            list.Add(() => beast.PromiseEndTurn());
            list.Add(() => Entity.EndTurnForTeam(EntityTeam.BEAST_1));
            return Promise.Sequence(list);
        }

        public IPromise PlanBeastTurn()
        {
            Log("Phase: Plan Beast Turn");
            return beast.PlanTurn();
        }

        public IPromise PlayBeastSetupAnimations()
        {
            Log("Phase: Resolve Beast Movement");
            // Reactions queued during planning run before the setup animation starts, and those
            // the animation raises run before the player turn.
            return ResolveReactionTree()
                .Then(() => beast.PlaySetupAnimation())
                .Then(() => ResolveReactionTree());
        }

        #endregion

        #region Avatar

        #endregion

        #region Player

        /// <summary>
        /// The parameter shadows the avatar property. After the team's turn ends, this waits until
        /// no misc timers run and the avatar stops resolving, then drains the reactions.
        /// </summary>
        public IPromise ResolveAvatarTurn(Avatar avatar)
        {
            Log("Phase: Resolve Avatar Turn");
            return Entity.StartTurnForTeam(EntityTeam.PLAYERS)
                .Then(() => avatar.ResolveTurn())
                .Then(() => Entity.EndTurnForTeam(EntityTeam.PLAYERS))
                .Then(() => WaitUntilDoneResolving())
                .Then(() => ResolveReactionTree());
        }
        
        #endregion

        #region Beast

        public IPromise PlayBeastResolveAnimations()
        {
            Log("Phase: Resolve Beast Attack");

            // The wait before the final drain means reactions raised by the attack run only after
            // both resolving flags clear.
            return ResolveReactionTree()
                .Then(() => beast.PlayResolveAnimation())
                .Then(() => WaitUntilDoneResolving())
                .Then(() => ResolveReactionTree());
        }

        #endregion
        
        #endregion

        void OnFlee(Resources.ResourceChangeRecord record)
        {
            Debug.Log("Flee?");
            
            // This only queues the end; the fight ends when the walk reaches that reaction.
            EndFight(EndCondition.BeastFlee);
        }

        void OnBeastDie(BeastDeathRecord record)
        {
            EndFight(EndCondition.BeastDefeated);
        }

        void OnGoldScaleDestroyed(BeastScale scale)
        {
            // Each destroyed gold scale calls Gain on the avatar's actions and ammo, then stamps a
            // yellow label at the scale's position.
            avatar.actions.Gain();
            avatar.ammo.Gain();
            SingletonManager<VoStampManager>.I.Stamp("+1 Action!", Color.yellow, scale.transform.position, VisualSettings.I.genericStamp);
        }
        
        #region Reactable

        /// <summary>
        /// Once the fight is over, this returns a promise that never settles. It returns an already
        /// resolved promise when a walk is running or nothing is queued, so a nested call from
        /// inside a reaction never starts a second walk; the running walk picks up anything newly
        /// queued.
        /// </summary>
        public Promise ResolveReactionTree()
        {
            if (isFightOver) return new Promise();
            if (isResolvingReactionTree)
            {
                return Promise.Resolved() as Promise;
            }

            if (reactionTree.reactions.Count == 0)
            {
                return Promise.Resolved() as Promise;
            }
            
            resolvingReaction = reactionTree;
            // If the fight ended during the walk, a pending promise is returned, so the caller's
            // chain halts.
            return ResolveNextReaction().Catch(HandlePromiseException).Then(() => isFightOver ? new Promise() : Promise.Resolved()) as Promise;
        }

        /// <summary>
        /// Depth-first walk, one reaction per step: dequeue the next child of the current reaction,
        /// run its callback, climb to the nearest ancestor with queued children, and repeat.
        /// Example: the root holds A and B, and A's callback queues A1. The order is A, A1, B,
        /// after which climbing past the root leaves resolvingReaction null and the next step
        /// resolves.
        /// </summary>
        IPromise ResolveNextReaction()
        {
            if (resolvingReaction == null)
            {
                return Promise.Resolved();
            }
            
            var list = PromiseHelpers.GetNewSequence();
            
            if (resolvingReaction.reactions.Count > 0)
            {
                resolvingReaction = resolvingReaction.reactions.Dequeue();
                GameManager.Log(resolvingReaction.description, LogFilter.ReactionTree, resolvingReaction.context);
                // The lambda reads the field when the sequence runs it, which happens before
                // GetNextReaction moves the field, so it calls the reaction just dequeued.
                list.Add(() => resolvingReaction.promiseCallback());
            }
            
            list.Add(GetNextReaction);
            list.Add(ResolveNextReaction);
            return Promise.Sequence(list);
        }
        
        IPromise GetNextReaction()
        {
            // Climbs while the current reaction has nothing queued; stepping past the root to its
            // null parent ends the walk.
            while (resolvingReaction != null && resolvingReaction.reactions.Count == 0)
            {
                //Complete this level
                resolvingReaction = resolvingReaction.parent;
            }

            return Promise.Resolved();
        }
        
        /// <summary>
        /// This is for things in ReactionTree Response to an Event
        /// </summary>
        public void AddReaction(Func<IPromise> callbackToQueue, string description, UnityEngine.Object context = null)
        {
            // While a walk runs, new reactions become children of the running reaction, so they
            // resolve before its queued siblings.
            if (resolvingReaction == null)
            {
                reactionTree.reactions.Enqueue(new Reaction(callbackToQueue, 0f, reactionTree, description, context));
            }
            else
            {
                resolvingReaction.reactions.Enqueue(new Reaction(callbackToQueue, 0f, resolvingReaction, description, context));
            }
        }

        #endregion

        public IPromise WaitUntilDoneResolving()
        {
            // Polls the condition through PromiseClock until neither misc timers nor the avatar
            // are resolving.
            return PromiseClock.WaitUntil(() => !isResolving);
        }
        
        #region Misc Resolving
        
        public void AddMiscResolve(float duration)
        {
            StartCoroutine(AddMiscResolveCo(duration));
        }

        IEnumerator AddMiscResolveCo(float duration)
        {
            // Overlapping calls stack. Durations 0.5 and 1.0 started together keep
            // isResolvingMiscObjects true for 1.0, as World.WaitForSeconds measures it.
            miscObjectsResolving++;
            yield return new World.WaitForSeconds(duration);
            miscObjectsResolving--;
        }
        
        #endregion

        public void Log(string log)
        {
            GameManager.Log(log, LogFilter.Game, null);
        }
    }
}
