using UnityEngine;

namespace Start
{
	/// <summary>
	/// What else the fight scene holds for the editor's part, the rig and the devices.
	/// </summary>
	public static class FightExtras
	{
		public static void Build(GameObject root, GameObject canvas, Transform prefabs)
		{
		}
	}
}
