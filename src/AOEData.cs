using System;
using UnityEngine;

namespace BeastBreaker
{
	/// <summary>
	/// Script holding onto all of the information needed to spawn an AOE
	/// on the arena, as well as how it should behave for different ability types.
	/// </summary>
	[Serializable]
	public class AOEData
	{
		public AreaOfEffect prefab;

		public AOEBehavior behavior;

		/// <summary>
		/// The field is shown in the inspector only when the behavior is StepInterval.
		/// </summary>
		[ShowIfEnum("behavior", nameof(AOEBehavior.StepInterval))]
		public int stepInterval;

		/// <summary>
		/// Defaults to FirstBounce with no interval.
		/// </summary>
		public AOEData(AreaOfEffect prefab, AOEBehavior behavior = AOEBehavior.FirstBounce, int stepInterval = 0)
		{
			this.prefab = prefab;
			this.behavior = behavior;
			this.stepInterval = stepInterval;
		}
	}
}
