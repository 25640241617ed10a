/*
 * Pooled aim line that caches its LineRenderer on Awake so AimView can configure it.
 */
using UnityEngine;

namespace BeastBreaker.Player
{
    public class AimLine : MonoBehaviour
    {
        public LineRenderer line { get; private set; }

        private void Awake()
        {
            line = GetComponent<LineRenderer>();
        }
    }
}
