/*
 * Fixed arena proportions and the largest grind angle, as shared read-only values.
 */
using UnityEngine;

namespace BeastBreaker
{
	public static class Constants
	{
		public static readonly float ARENA_ASPECT_RATIO = 1.25f;
		public static readonly float ARENA_CENTER_RATIO = 0.5f;
		public static readonly float MAX_GRIND_ANGLE = 30;
	}
}
