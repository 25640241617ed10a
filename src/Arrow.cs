/*
 * Destroys the arrow's GameObject after its projectile finishes moving, waiting 0.3 seconds and
 * then six more frames.
 */
using System.Collections;
using UnityEngine;

namespace BeastBreaker
{
	/// <summary>
	/// A script for the Arrow projectile. 
	/// </summary>
	[RequireComponent(typeof(Projectile))]
	public class Arrow : MonoBehaviour
	{
		// accessors
		public Projectile projectile { get; private set; }

		public Sprite icon;

		void Awake()
		{
			projectile = GetComponent<Projectile>();
			// Subscribed in Awake, so the arrow is removed after whichever move ends first.
			projectile.onEndMove += OnEndMove;
		}

		void OnEndMove(MovePath path)
		{
			StartCoroutine(DestroyNextFrameCo());
		}

		IEnumerator DestroyNextFrameCo()
		{
			yield return new WaitForSeconds(0.3f);
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			Destroy(gameObject);
		}
	}
}
