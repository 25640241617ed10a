/*
 * Destroys its GameObject once the assigned particle system stops emitting; Reset fills particles
 * from the same GameObject.
 */
using UnityEngine;

namespace BeastBreaker
{
    public class ParticleSelfDestruct : MonoBehaviour
    {
        public ParticleSystem particles;

        void Reset()
        {
            particles = GetComponent<ParticleSystem>();
        }

        void Update()
        {
            if (!particles.isEmitting)
            {
                Destroy(gameObject);
            }
        }
    }
}
