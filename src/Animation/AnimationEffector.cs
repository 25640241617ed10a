/*
 * Gives an animation effector scene-view handles for moving and turning it, sized and placed from
 * the object's transform. GetHandleData works out the translation handle at the object's position
 * and the rotation handle at the end of an arm whose length follows the scale. OnDrawGizmos draws
 * spheres at both spots, but only for the handles the two flags allow.
 */
using Vo;
using UnityEngine;
using BeastBreaker.Arenas;

namespace BeastBreaker.Animation
{
    [SelectionBase]
    public class AnimationEffector : VoBehaviour
    {
        public bool canBeTranslated = true;
        /// <summary>
        /// Base radius in unscaled units; GetHandleData multiplies it by the smaller of the x and y
        /// world scales.
        /// </summary>
        public float translationHandleRadius = 15;
        public bool canBeRotated = true;
        public float rotationHandleRadius = 15;
        public float rotationHandleLength = 50;


        public Color color = Color.white;
        public float initialRotation = 0;

        public void OnDrawGizmos()
        {
            var data = GetHandleData();

            // Color.clear gives fully transparent spheres, so they take up the handle spots
            // without showing anything.
            Gizmos.color = Color.clear;

            //Set handle positions for translation and rotation. Native sizing is about 15. Slighlty increased for easier scene clicking.
            if (canBeRotated)
            {
                Gizmos.DrawSphere(data.rotationHandlePosition, data.rotationHandleRadius * 1.05f);
            }
            if (canBeTranslated)
            {
                Gizmos.DrawSphere(data.translationHandlePosition, data.translationHandleRadius * 1.05f);
            }
        }

        public AnimationEffectorHandleData GetHandleData()
        {
            // Taking the smaller axis keeps the handles inside the narrower dimension; for
            // example, a lossyScale of (2, 0.5) gives a scale of 0.5.
            var scale = Mathf.Min(transform.lossyScale.x, transform.lossyScale.y);
            var translation = new Vector3(transform.position.x, transform.position.y, transform.position.z);

            // The arm starts along +x at its scaled length, is turned about the z axis, then moves
            // with the object. For example, length 50, scale 1, z angle 90 and initialRotation 0
            // turn (50,0,0) into (0,50,0) from the position.
            var rotation = new Vector3(rotationHandleLength * scale, 0, 0);
            rotation = Quaternion.AngleAxis(transform.eulerAngles.z + initialRotation, Vector3.forward) * rotation;
            rotation += translation;

            return new AnimationEffectorHandleData()
            {
                translationHandlePosition = translation,
                translationHandleRadius = translationHandleRadius * scale,
                rotationHandlePosition = rotation,
                rotationHandleRadius = rotationHandleRadius * scale,
                scale = scale
            };
        }
    }
}
