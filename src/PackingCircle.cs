/*
 * Moves a circle out of overlap with other circles. GetPushedCircleCenter gives where another
 * circle must sit to just touch this one. GetValidPosition repeatedly applies the largest such
 * push to this circle's center for at most 100 passes, drawing debug lines for each move.
 */
using System.Collections.Generic;
using UnityEngine;
using Vo;

namespace BeastBreaker
{
    public class PackingCircle : MonoBehaviour
    {
        public const int PackingLayer = (int)GameLayer.PackingGuide; //Beast uses 10, Entities use 11

        public float radius = 1000f;

        public Vector2 center => transform.position;
        
        //Iterate on AvoidedRadius. Continue until no actions are taken from determineValidPosition (this.position itself stays the same)
        public Vector2 GetPushedCircleCenter(Vector2 otherCenter, float otherRadius)
        {
            // Compares the squared distance with the squared sum of the radii, so no square root
            // is taken when nothing overlaps; exact touching counts as clear. Example: radii 100
            // and 50 with centers 120 apart give 14400 < 22500, so the other center is moved to
            // 150 from this center in the same direction.
            float overlapDist = ((radius + otherRadius) * (radius + otherRadius));
            if ((center - otherCenter).sqrMagnitude >= overlapDist)
            {
                return otherCenter;
            }
            
            float angle = VoHelp2D.GetAngle(otherCenter - center);
            return center + VoHelp2D.GetVector(angle, Mathf.Sqrt(overlapDist));
        }
        
        //Loop
        //Get Closest AvoidedRadius
        public Vector3 GetValidPosition(Transform baseTransform, List<PackingCircle> otherCircles)
        {
            // Starts from this circle's own center and uses its radius for the moving circle, with
            // every other circle acting as a fixed obstacle.
            var currentPosition = center; //Initial Position
            var bestMoveDir = Vector2.zero;

            int safety = 0;
            var foundHit = false;
            do
            {
                foundHit = false; //Reset for each iteration
                float closest = 0f;
                Vector2 pushedCenter = Vector2.zero;
                Vector2 otherCenter = Vector2.zero;
                foreach (var other in otherCircles)
                {
                    //Ignore this packingCircle itself
                    if (other == this)
                    {
                        continue;
                    }
                    Vector2 newCenter = other.GetPushedCircleCenter(currentPosition, radius);
                    float dist = (newCenter - currentPosition).sqrMagnitude;
                    // Takes the largest push each pass; moves under about 0.1 units count as no
                    // push.
                    if (dist > closest && dist > 0.01f)
                    {
                        var moveDir = (newCenter - currentPosition).normalized;
                        closest = dist;
                        pushedCenter = newCenter;
                        otherCenter = other.center;
                        foundHit = true;
                    
                        if (bestMoveDir == Vector2.zero)
                        {
                            //Use this as the ideal dir, since no other moves have been made
                            bestMoveDir = moveDir;
                        }

                        Debug.Log($"Moved by {other.center} / {dist}", other);
                    }
                }

                // Pushing out of one circle can push into another, so passes repeat until one
                // finds no push.
                if (foundHit)
                {
                    Debug.Log(otherCenter);
                    Debug.DrawLine(currentPosition, otherCenter, Color.black, 10f);
                    Debug.DrawLine(currentPosition, pushedCenter, Color.red, 10f);
                    currentPosition = pushedCenter;
                }

                safety++;
            } while (foundHit && safety < 100);

            // When the cap is reached, the last position is returned and may still overlap.
            if (safety >= 100)
            {
                Debug.LogWarning("PackingCircle safety triggered!", this);
            }

            // The Vector2 converts to a Vector3 with z zero.
            return currentPosition;
        }
        
        private void OnDrawGizmos()
        {
            Gizmos.DrawWireSphere(transform.position, radius);
        }
    }
}
