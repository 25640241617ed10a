/*
 * Editor-only tool that, on every edit-mode update, rounds each point of every PolygonCollider2D
 * and EdgeCollider2D on its GameObject to the nearest multiple of snapIncrement.
 */
using UnityEngine;

namespace BeastBreaker
{
    [ExecuteInEditMode]
    public class PolygonSnapper : MonoBehaviour
    {
        public int snapIncrement = 100;
        
        void Update()
        {
            if (Application.isPlaying) return; //You shouldn't need to snap in play mode, that is for level design
            foreach (var shape in GetComponents<PolygonCollider2D>())
            {
                var newPoints = new Vector2[shape.points.Length];
                for (int i = 0; i < shape.points.Length; i++)
                {
                    // Example with increment 100: (149, -51) becomes (100, -100), since 1.49
                    // rounds to 1 and -0.51 rounds to -1.
                    newPoints[i] = new Vector2(Mathf.Round(shape.points[i].x / snapIncrement) * snapIncrement, Mathf.Round(shape.points[i].y / snapIncrement) * snapIncrement);
                }

                // points reads the first path, so only path 0 is snapped and written back.
                shape.SetPath(0, newPoints);
            }
            
            foreach (var shape in GetComponents<EdgeCollider2D>())
            {
                var newPoints = new Vector2[shape.points.Length];
                for (int i = 0; i < shape.points.Length; i++)
                {
                    newPoints[i] = new Vector2(Mathf.Round(shape.points[i].x / snapIncrement) * snapIncrement, Mathf.Round(shape.points[i].y / snapIncrement) * snapIncrement);
                }

                shape.points = newPoints;
            }
        }
    }
}
