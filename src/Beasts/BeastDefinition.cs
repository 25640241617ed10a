/*
 * Asset holding a beast's display name and the default prefab to spawn for it.
 */
using UnityEngine;

namespace BeastBreaker.Beasts
{
	[CreateAssetMenu(fileName = "NewBeast", menuName = "Beast Breaker/Beast Definition", order = -20)]
	public class BeastDefinition : ScriptableObject
	{
		public Beast defaultPrefab;

        public string displayName = "Beast";
	}
}
