/*
 * Draws a scene gizmo for a marker: a circle of gizmoRadius, plus lines from its left and right
 * edge points to a tip two radii along the object's up direction, showing which way it faces.
 */
using UnityEngine;

namespace BeastBreaker
{
    public class PositionTarget : MonoBehaviour
    {
        public Color gizmoColor = Color.red;
        public float gizmoRadius = 100f;

        void OnDrawGizmos()
        {
            Gizmos.color = gizmoColor;
            Gizmos.DrawWireSphere(transform.position, gizmoRadius);
            var a = transform.position + (transform.up * gizmoRadius * 2f);
            var b = transform.position - (transform.right * gizmoRadius);
            var c = transform.position + (transform.right * gizmoRadius);
            Gizmos.DrawLine(b, a);
            Gizmos.DrawLine(c, a);
        }
    }
}
