// Stand-in written for this project: the maker's framework helpers (VoHelp, extension methods, inspector attributes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vo
{
	public static class VoHelp
	{
		public static float Delerp(float from, float to, float value)
		{
			return (value - from) / (to - from);
		}

		public static List<T> ShuffleList<T>(List<T> list)
		{
			for (var i = list.Count - 1; i > 0; i--)
			{
				var j = UnityEngine.Random.Range(0, i + 1);
				(list[i], list[j]) = (list[j], list[i]);
			}
			return list;
		}
	}
}

public static class VoExtensions
{
	public static T PickRandom<T>(this IList<T> list)
	{
		return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static string RemoveWhitespace(this string text)
	{
		return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
	}
}

[AttributeUsage(AttributeTargets.Field)]
public class ShowIfBool : Attribute
{
	public ShowIfBool(string boolName)
	{
	}
}
