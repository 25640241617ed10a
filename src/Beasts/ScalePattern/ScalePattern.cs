/*
 * Base for scale patterns: each turns the generator's settings into closed outlines and may draw
 * its own gizmos.
 */
using System.Collections.Generic;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.ScalePattern
{
    public abstract class ScalePattern
    {

        public abstract List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator);
        public virtual void OnDrawGizmos(Transform transform) { }
    }
}
