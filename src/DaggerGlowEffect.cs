/*
 * Mirrors its own enabled state onto every object in glowObjects; Dagger toggles it to show a
 * dagger waiting to be picked up.
 */
using UnityEngine;

namespace BeastBreaker
{
	public class DaggerGlowEffect : MonoBehaviour
	{
		public void OnEnable()
		{
			foreach (var glowObject in glowObjects)
			{
				glowObject.SetActive(true);
			}
		}

		public void OnDisable()
		{
			foreach (var glowObject in glowObjects)
			{
				glowObject.SetActive(false);
			}
		}

		public GameObject[] glowObjects;
	}
}
