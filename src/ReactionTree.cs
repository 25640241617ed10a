using RSG;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

namespace BeastBreaker
{
	/// <summary>
	/// One node in the reaction tree; reactions queued while this node runs become its children and
	/// resolve before its later siblings.
	/// </summary>
	public class Reaction
	{
		public Reaction parent { get; private set; }
		public Queue<Reaction> reactions { get; private set; }

		public string description { get; private set; }
		public UnityEngine.Object context { get; private set; }

		public Func<IPromise> promiseCallback { get; private set; }
		public float waitSeconds { get; private set; }

		public Reaction()
		{
			reactions = new Queue<Reaction>();
		}

		public Reaction(Func<IPromise> promiseCallback, float waitSeconds, Reaction parent, string description, UnityEngine.Object context)
		{
			this.parent = parent;
			reactions = new Queue<Reaction>();

			this.promiseCallback = promiseCallback;
			this.description = description;
			this.context = context;

			this.waitSeconds = waitSeconds;
		}
	}

	/// <summary>
	/// Runs queued reactions depth first, one at a time, each waiting for the previous promise to
	/// settle.
	/// </summary>
	public class ReactionTree : VoSingleton<ReactionTree>
	{
		public bool ignoreException { get; private set; } = false;
		public Action<Exception> onException;

		public bool isResolving { get { return resolvingReaction != null; } }

		private Reaction root = new Reaction();
		private Reaction resolvingReaction = null;
		private int depth = 0;

		private StringBuilder logStringBuilder = new StringBuilder();
		public string currentReactionDesc { get { return isResolving ? resolvingReaction.description : "None"; } }

		public Promise Resolve()
		{
			return Resolve(HandleException);
		}

		/// <summary>
		/// Returns an already-resolved promise when disabled, already running or empty, so callers
		/// can always chain on the result.
		/// </summary>
		public Promise Resolve(Action<Exception> exceptionHandler)
		{
			// If the ReactionTree is disabled, just ignore the resolve call.
			// Disabled ReactionTrees don't process anything (which would add effects to queues that are never emptied)
			if (!enabled)
			{
				return Promise.Resolved() as Promise;
			}

			// If we're already resolving, don't restart.
			if (isResolving)
			{
				return Promise.Resolved() as Promise;
			}

			// If there are no effects to resolve, we don't need to do anything
			if (root.reactions.Count == 0)
			{
				return Promise.Resolved() as Promise;
			}

			// Starts at -1 because the first dequeue from the root raises it to 0, giving
			// top-level reactions no indentation.
			depth = -1;
			resolvingReaction = root;
			return ResolveNextReaction().Catch(exception =>
			{
				exceptionHandler(exception);
				resolvingReaction = null;
			}) as Promise;

		}

		private IPromise ResolveNextReaction()
		{
			if (resolvingReaction == null)
			{
				return Promise.Resolved();
			}

			var sequence = PromiseHelpers.GetNewSequence();

			if (resolvingReaction.reactions.Count > 0)
			{
				depth++;

				// resolvingReaction is switched before the callback runs, so any Add made inside
				// the callback queues a child of this reaction.
				resolvingReaction = resolvingReaction.reactions.Dequeue();
				// The lambdas read the field when the sequence reaches them, not now;
				// GetNextReaction must not run before them or they would see a different reaction.
				sequence.Add(() => Log(resolvingReaction.description, resolvingReaction.context));
				sequence.Add(() => resolvingReaction.promiseCallback());

				// Wait after completing an effect.  If the effect goes async (such as firing projectiles, the callback
				// will have returned a different promise (probably PromiseTimer.Wait()) that would allow it to be woven
				// back in.

				if (resolvingReaction.waitSeconds > 0.0f)
				{
					sequence.Add(() => PromiseClock.Wait(resolvingReaction.waitSeconds));
				}
			}

			// Climbs to the nearest ancestor with queued work before recursing; reaching null past
			// the root ends the chain.
			sequence.Add(GetNextReaction);
			sequence.Add(ResolveNextReaction);

			return Promise.Sequence(sequence);
		}

		/// <summary>
		/// Walks up through finished nodes, lowering the depth once per level so the log
		/// indentation follows the tree.
		/// </summary>
		private IPromise GetNextReaction()
		{
			while (resolvingReaction != null && resolvingReaction.reactions.Count == 0)
			{
				depth--;
				resolvingReaction = resolvingReaction.parent;
			}

			return Promise.Resolved();
		}

		public void Add(Func<IPromise> callbackToQueue, string description, UnityEngine.Object context = null)
		{
			Add(callbackToQueue, 0.0f, description, context);
		}

		/// <summary>
		/// Outside a resolve the reaction goes to the root; during one it becomes a child of the
		/// reaction now running.
		/// </summary>
		public void Add(Func<IPromise> callbackToQueue, float waitSeconds, string description, UnityEngine.Object context = null)
		{
			var parent = resolvingReaction == null ? root : resolvingReaction;
			parent.reactions.Enqueue(new Reaction(callbackToQueue, waitSeconds, parent, description, context));
		}

		/// <summary>
		/// Drops every queued reaction; a sequence already in progress finds a null
		/// resolvingReaction and stops.
		/// </summary>
		public void Clear()
		{
			root = new Reaction();
			resolvingReaction = null;
			depth = -1;
		}

		public IPromise Log(string text, UnityEngine.Object context = null)
		{
			logStringBuilder.Clear();
			// Four spaces per depth level, so depth 2 gives eight spaces before the marker.
			for (int i = 0; i < depth; i++)
			{
				logStringBuilder.Append("    ");
			}
			logStringBuilder.Append("┖ ");

			logStringBuilder.Append(text);

			logStringBuilder.Append("\n");

			logStringBuilder.Append("CPAPI:{\"cmd\":\"Filter\" \"name\":\"ReactionTree\"}");

			return PromiseHelpers.Log(logStringBuilder.ToString(), context);
		}

		public void HandleException(Exception exception)
		{
			onException?.Invoke(exception);

			// We should only see this if there is a very bad disconnect between what Entries are doing and what the ReactionTree expects
			// Make sure promises are handled...  Entries should never call Promise.Reject.
			if (!ignoreException)
			{
				if (isResolving)
				{
					Debug.LogError($"(In Reaction Tree: {resolvingReaction.description})\n{exception}");
				}
				else
				{
					Debug.LogError(exception);
				}
			}

			// ignoreException only covers one exception and is reset afterwards.
			ignoreException = false;
		}
	}
}
