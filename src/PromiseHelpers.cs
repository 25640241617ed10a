/*
 * Small helpers for RSG promise chains. They give an empty list of promise factories for
 * Promise.Sequence and a pending check that tolerates null. Their wrappers run a log or an action
 * right away and return an already resolved promise.
 */
using RSG;

using System;
using System.Collections.Generic;

using UnityEngine;

namespace BeastBreaker
{
	public static class PromiseHelpers
	{
		public static List<Func<IPromise>> GetNewSequence()
		{
			return new List<Func<IPromise>>();
		}

		/// <summary>
		/// A null promise logs an error and returns false instead of throwing.
		/// </summary>
		public static bool IsPending(this Promise p)
		{
			if (p == null)
			{
				Debug.LogError("This isn't a real Promise?");
			}

			return (p != null && p.CurState == PromiseState.Pending);
		}

		public static IPromise Log(string text, UnityEngine.Object context = null)
		{
			Debug.Log(text, context);
			return Promise.Resolved();
		}

		public static IPromise Invoke(Action action)
		{
			action?.Invoke();
			return Promise.Resolved();
		}

		public static IPromise Invoke<T>(Action<T> action, T argument)
		{
			action?.Invoke(argument);
			return Promise.Resolved();
		}
	}
}
