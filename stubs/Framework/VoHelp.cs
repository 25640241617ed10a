// Stand-in written for this project: the maker's framework helpers (VoHelp) and the ShowIfBool inspector attribute.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vo
{
	public static partial class VoHelp
	{
		public static float Delerp(float from, float to, float value)
		{
			return (value - from) / (to - from);
		}

		public static List<T> ShuffleList<T>(List<T> list)
		{
			Shuffle(list);
			return list;
		}

		public static void Shuffle<T>(IList<T> list)
		{
			for (var i = list.Count - 1; i > 0; i--)
			{
				var j = UnityEngine.Random.Range(0, i + 1);
				(list[i], list[j]) = (list[j], list[i]);
			}
		}
	}
}

[AttributeUsage(AttributeTargets.Field)]
public class ShowIfBool : Attribute
{
	public ShowIfBool(string boolName)
	{
	}
}
