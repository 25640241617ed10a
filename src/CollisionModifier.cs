using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace BeastBreaker
{
	[Serializable]
	public class CollisionModifier
	{
		/// <summary>
		/// Add enables the listed layers and Remove disables them.
		/// </summary>
		public enum Type
		{
			Add,
			Remove,
		}

		public Type type;

		/// <summary>
		/// Higher priority modifiers override lower priority modifiers.
		/// </summary>
		public int priority;

		/// <summary>
		/// Which game layers should be included.
		/// </summary>
		public List<GameLayer> layers;
	}
}
