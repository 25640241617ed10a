/*
 * An Animator state behaviour that sends Signal_OnAnimationComplete to the animator's GameObject
 * once per entry into the state, when normalized time reaches 1. The signaled flag is cleared on
 * entry. It stops looping states, whose normalized time keeps growing past 1, from signalling on
 * every later frame.
 */
using UnityEngine;

namespace BeastBreaker
{ 
	public class SignalAnimationComplete : StateMachineBehaviour 
	{
		bool signaled;

		public override void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
		{
			signaled = false;
		}

		public override void OnStateUpdate( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
		{
			if ( !signaled && stateInfo.normalizedTime >= 1.0f )
			{
				Signal( animator, layerIndex );
			}
		}

		public override void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
		{
			// The exit check covers a state that reaches the end on the same frame it is left,
			// before any update has seen it.
			if ( !signaled && stateInfo.normalizedTime >= 1.0f )
			{
				Signal( animator, layerIndex );
			}
		}

		void Signal( Animator animator, int layerIndex )
		{
			if ( animator == null )
			{
				GameManager.Log( "Animation complete, but animator is null.", LogFilter.Animation, animator );
				return;
			}

			string name = "Animation_Name_Not_Found";

			try
			{
				// Any failure while looking up the clip, such as an empty clip info array, is
				// swallowed and leaves the placeholder name.
				name = animator.GetCurrentAnimatorClipInfo( layerIndex )[0].clip.name;
			}
			catch {  }

			GameManager.Log( animator.name + ": Animation Complete (" + name + ")", LogFilter.Animation, animator );

			animator.gameObject.SendMessage( "Signal_OnAnimationComplete" );

			signaled = true;
		}
	}
}
