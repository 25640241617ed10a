// Stand-in written for this project: the maker's framework helpers (VoHelp): random picks, wrapping, colours, easing and lerps, whitespace removal.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vo
{
	public static partial class VoHelp
	{
		public static T PickRandom<T>(IList<T> list)
		{
			return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
		}

		public static T PickRandom<T>(IList<T> list, Func<T, bool> predicate)
		{
			return PickRandom(list.Where(predicate).ToList());
		}

		public static int WrapCount(int index, int count)
		{
			return count == 0 ? 0 : ((index % count) + count) % count;
		}

		public static float WrapAngle(float angle)
		{
			var wrapped = angle - Mathf.Floor(angle / 360f) * 360f;
			return wrapped > 180f ? wrapped - 360f : wrapped;
		}

		public static string ColorToHex(Color color)
		{
			int Byte(float f) => Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);
			return $"{Byte(color.r):X2}{Byte(color.g):X2}{Byte(color.b):X2}";
		}

		public static Color Alpha(Color color, float alpha)
		{
			return new Color(color.r, color.g, color.b, color.a * alpha);
		}

		public static float SmoothIn(float t)
		{
			return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
		}

		public static float SmoothOut(float t)
		{
			return Mathf.Sin(t * Mathf.PI * 0.5f);
		}

		public static float FreeLerp(float from, float to, float t)
		{
			return from + (to - from) * t;
		}

		public static Vector3 Delerp(Vector3 from, Vector3 to, Vector3 value)
		{
			float Axis(float a, float b, float v) => a == b ? 0f : (v - a) / (b - a);
			return new Vector3(Axis(from.x, to.x, value.x), Axis(from.y, to.y, value.y), Axis(from.z, to.z, value.z));
		}

		public static string RemoveWhitespace(string text)
		{
			return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
		}
	}
}
