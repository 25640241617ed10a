/*
 * Holds one scale's outline as the pattern produced it, along with the inner and outer outlines
 * the generator fills in later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScaleShape
    {
        public ScaleShape(List<Vector2> outline)
        {
            baseOutline = outline;
        }

        /// <summary>
        /// Set only by the constructor, and the list passed in is stored, not copied.
        /// </summary>
        public List<Vector2> baseOutline { get; private set; }
        public List<Vector2> innerOutline = new List<Vector2>();
        public List<Vector2> outerOutline = new List<Vector2>();
        public ScaleType type = ScaleType.Scale;
    }
}
