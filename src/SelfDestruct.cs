/*
 * Adds up frame time, scaled by Time.timeScale, and destroys its GameObject once selfDestructTime
 * seconds have passed.
 */
using UnityEngine;

namespace BeastBreaker
{
	public class SelfDestruct : MonoBehaviour
	{
		public float selfDestructTime = 1.0f;

		private float time;

		private void Update()
		{
			time += Time.deltaTime;

			if ( time >= selfDestructTime )
			{
				Destroy( gameObject );
			}
		}
	}
}
