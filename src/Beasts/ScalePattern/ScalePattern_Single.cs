/*
 * Returns exactly one outline, a fresh copy of the generator's soft outline points, so the whole
 * area becomes one piece.
 */
using System.Collections.Generic;

using Vo;
using UnityEngine;

namespace BeastBreaker.Beasts.ScalePattern {
	public class ScalePattern_Single : ScalePattern {
		public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator) {
			List<List<Vector2>> result = new List<List<Vector2>>();
			result.Add(new List<Vector2>(generator.softOutline.points));
			return result;
		}
	}
}
