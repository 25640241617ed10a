/*
 * Holds a global world time scale used for freezes. FreezeFrame sets timeScale to 0 for a
 * duration. StartFreeze and StopFreeze count open requests and restore 1 when the count reaches
 * zero. deltaTime and the nested WaitForSeconds multiply Unity time by timeScale, so world waits
 * pause during a freeze. Freeze coroutines run on the singleton instance.
 */
using System.Collections.Generic;

using RSG;

using UnityEngine;

namespace BeastBreaker
{
	public class World : VoSingleton<World>
	{
		/// <summary>
		/// World time is Unity time scaled by timeScale, as World.WaitForSeconds counts it; at
		/// timeScale 1 a 0.02 second frame gives 0.02.
		/// </summary>
		public static float deltaTime { get { return timeScale * Time.deltaTime; } }
		public static float timeScale = 1.0f;

		private static int freezeFrameId = 0;
		private static int freezeRequests = 0;
		
		public static void FreezeFrame( float duration )
		{
			I.StartCoroutine( I.FreezeFrameCo( duration ) );
		}

		public static Promise PromiseFreezeFrame( float duration )
		{
			I.StartCoroutine( I.FreezeFrameCo( duration ) );
			// The returned promise comes from PromiseClock.Wait(duration), separately from the
			// coroutine's own timer.
			return PromiseClock.Wait( duration );
		}

		private System.Collections.IEnumerator FreezeFrameCo( float duration )
		{
			freezeFrameId++;
			// Each freeze raises freezeFrameId, so only the latest freeze restores timeScale. For
			// example, a 0.5 s freeze at t=0 and a 0.2 s freeze at t=0.1: the second ends at 0.3
			// and restores 1. The first ends at 0.5, sees id 1 against 2, and exits.
			int id = freezeFrameId;
			timeScale = 0.0f;

			GameManager.Log( "Freeze Frame Coroutine Start", LogFilter.Animation );

			// while requests are active, stay frozen
			while ( freezeRequests > 0 ) yield return null;

			// This Unity wait counts time scaled by Time.timeScale, not by World.timeScale, so it
			// runs while the world is frozen.
			yield return new UnityEngine.WaitForSeconds( duration );

			if (id != freezeFrameId ) yield break;

			timeScale = 1.0f;
			GameManager.Log( "Freeze Frame Coroutine End", LogFilter.Animation );
		}

		public static void StartFreeze()
		{
			freezeFrameId++;
			freezeRequests++;
			timeScale = 0.0f;
			GameManager.Log( "Freeze Frame Request Start", LogFilter.Animation );
		}

		public static void StopFreeze()
		{
			freezeRequests--;

			if ( freezeRequests == 0 )
			{
				timeScale = 1.0f;
			}
			else if ( freezeRequests < 0 )
			{
				Debug.LogError( "Asymetric number of freeze requests" );
			}

			GameManager.Log( "Freeze Frame Request End", LogFilter.Animation );
		}

		public static System.Collections.IEnumerator WaitForNextUnfreeze()
		{
			yield return null;

			// Always waits at least one frame, then continues until the world delta is nonzero,
			// which needs both timeScale and Time.deltaTime above zero.
			while ( deltaTime == 0.0f )
				yield return null;
		}

		/// <summary>
		/// Wait for the specified amount of world time to pass
		/// </summary>
		public class WaitForSeconds : CustomYieldInstruction
		{
			float totalTime;
			float timePassed;
			float lastQuery;

			public override bool keepWaiting
			{
				get
				{
					float cur = Time.time;
					float delta = cur - lastQuery;
					lastQuery = cur;

					// Time is measured between keepWaiting queries and multiplied by timeScale, so
					// frozen time adds nothing. A 1 s wait with 0.5 s of freeze in it ends after
					// about 1.5 s of Time.time.
					timePassed += delta * World.timeScale;

					return timePassed < totalTime;
				}
			}

			public WaitForSeconds( float seconds )
			{
				totalTime = seconds;
				timePassed = 0.0f;
				lastQuery = Time.time;
			}
		}
	}
}
