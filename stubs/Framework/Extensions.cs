// Stand-in written for this project: the maker's framework extension methods (picks, shuffles, wraps, easing, colours, angles).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class VoExtensions
{
	public static void Shuffle<T>(this List<T> list)
	{
		Vo.VoHelp.ShuffleList(list);
	}

	public static List<T> ShuffleList<T>(this List<T> list)
	{
		return Vo.VoHelp.ShuffleList(list);
	}

	public static T[] ShuffleList<T>(this T[] array)
	{
		Vo.VoHelp.Shuffle(array);
		return array;
	}

	public static T PickRandom<T>(this IList<T> list)
	{
		return Vo.VoHelp.PickRandom(list);
	}

	public static string RemoveWhitespace(this string text)
	{
		return Vo.VoHelp.RemoveWhitespace(text);
	}

	public static T PickRandom<T>(this IList<T> list, Func<T, bool> predicate)
	{
		return Vo.VoHelp.PickRandom(list, predicate);
	}

	public static T PickRandom<T>(this HashSet<T> set)
	{
		return Vo.VoHelp.PickRandom(set.ToList());
	}

	public static int Wrap(this int value, int min, int max)
	{
		return min + Vo.VoHelp.WrapCount(value - min, max - min);
	}

	public static float ToOneAndBack(this float t)
	{
		return 1f - Mathf.Abs(1f - 2f * t);
	}

	public static Quaternion GetQuaternion(this float angle)
	{
		return Vo.VoHelp2D.GetQuaternion(angle);
	}

	public static Color Alpha(this Color color, float alpha)
	{
		return Vo.VoHelp.Alpha(color, alpha);
	}

	public static Color HardAlpha(this Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, alpha);
	}

	public static bool IsClose(this Vector2 a, Vector2 b, float tolerance)
	{
		return (a - b).sqrMagnitude <= tolerance * tolerance;
	}
}
