// Stand-in written for this project: the RSG promise library (Promise, IPromise), called members only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
	public enum PromiseState
	{
		Pending,
		Rejected,
		Resolved
	}

	public interface IPromise
	{
		IPromise Then(Action onResolved);
		IPromise Then(Func<IPromise> onResolved);
		IPromise Catch(Action<Exception> onRejected);
	}

	public class Promise : IPromise
	{
		private readonly List<KeyValuePair<Action, Action<Exception>>> handlers = new List<KeyValuePair<Action, Action<Exception>>>();
		private Exception rejection;

		public PromiseState CurState { get; private set; } = PromiseState.Pending;

		public void Resolve()
		{
			Settle(PromiseState.Resolved, null);
		}

		public void Reject(Exception ex)
		{
			Settle(PromiseState.Rejected, ex ?? throw new ArgumentNullException(nameof(ex)));
		}

		public IPromise Then(Action onResolved)
		{
			var result = new Promise();
			Subscribe(this,
				() =>
				{
					try
					{
						onResolved();
					}
					catch (Exception ex)
					{
						result.Reject(ex);
						return;
					}
					result.Resolve();
				},
				result.Reject);
			return result;
		}

		public IPromise Then(Func<IPromise> onResolved)
		{
			var result = new Promise();
			Subscribe(this,
				() =>
				{
					IPromise next;
					try
					{
						next = onResolved();
					}
					catch (Exception ex)
					{
						result.Reject(ex);
						return;
					}
					if (next == null)
					{
						result.Reject(new InvalidOperationException("A Then handler returned null instead of a promise."));
						return;
					}
					Subscribe(next, result.Resolve, result.Reject);
				},
				result.Reject);
			return result;
		}

		public IPromise Catch(Action<Exception> onRejected)
		{
			var result = new Promise();
			Subscribe(this,
				result.Resolve,
				ex =>
				{
					try
					{
						onRejected(ex);
					}
					catch (Exception thrown)
					{
						result.Reject(thrown);
						return;
					}
					result.Resolve();
				});
			return result;
		}

		public static IPromise Resolved()
		{
			var promise = new Promise();
			promise.Resolve();
			return promise;
		}

		public static IPromise Rejected(Exception ex)
		{
			var promise = new Promise();
			promise.Reject(ex);
			return promise;
		}

		public static IPromise All(params IPromise[] promises)
		{
			return All((IEnumerable<IPromise>)promises);
		}

		public static IPromise All(IEnumerable<IPromise> promises)
		{
			var members = promises.ToList();
			var result = new Promise();
			var remaining = members.Count;
			if (remaining == 0)
			{
				result.Resolve();
				return result;
			}
			foreach (var member in members)
			{
				Subscribe(member,
					() =>
					{
						remaining--;
						if (remaining == 0 && result.CurState == PromiseState.Pending)
						{
							result.Resolve();
						}
					},
					ex =>
					{
						if (result.CurState == PromiseState.Pending)
						{
							result.Reject(ex);
						}
					});
			}
			return result;
		}

		public static IPromise Sequence(IEnumerable<Func<IPromise>> functions)
		{
			var chain = Resolved();
			foreach (var function in functions)
			{
				chain = chain.Then(function);
			}
			return chain;
		}

		private static void Subscribe(IPromise promise, Action onResolved, Action<Exception> onRejected)
		{
			if (promise is Promise known)
			{
				known.AddHandlers(onResolved, onRejected);
			}
			else
			{
				promise.Then(onResolved).Catch(onRejected);
			}
		}

		private void AddHandlers(Action onResolved, Action<Exception> onRejected)
		{
			switch (CurState)
			{
				case PromiseState.Pending:
					handlers.Add(new KeyValuePair<Action, Action<Exception>>(onResolved, onRejected));
					break;
				case PromiseState.Resolved:
					onResolved();
					break;
				default:
					onRejected(rejection);
					break;
			}
		}

		private void Settle(PromiseState state, Exception ex)
		{
			if (CurState != PromiseState.Pending)
			{
				// A second Resolve or Reject throws InvalidOperationException in this stub,
				// whereas RSG's Promise throws its own PromiseStateException.
				throw new InvalidOperationException("Attempt to " + (state == PromiseState.Resolved ? "resolve" : "reject") + " a promise that is already " + CurState.ToString().ToLowerInvariant() + ".");
			}
			CurState = state;
			rejection = ex;
			var waiting = handlers.ToArray();
			handlers.Clear();
			foreach (var handler in waiting)
			{
				if (state == PromiseState.Resolved)
				{
					handler.Key();
				}
				else
				{
					handler.Value(ex);
				}
			}
		}
	}
}
