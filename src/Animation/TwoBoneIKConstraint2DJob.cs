/*
 * Bends a two-bone chain in the 2D plane so its tip reaches a target, as an animation-rigging job.
 * The data struct holds the four transforms and an animatable flip flag, and the binder turns them
 * into the job's stream handles. On each frame where the weight is above zero, the job bends the
 * mid joint about the Z axis, turns the root toward the target and blends the tip toward the
 * target's rotation.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;

namespace BeastBreaker.Animation
{
    [System.Serializable]
    public struct TwoBoneIKConstraint2DJobData : IAnimationJobData
    {
        public Transform root;
        public Transform mid;
        public Transform tip;
        public Transform target;
        [SyncSceneToStream]
        public bool flip;

        public bool IsValid()
        {
            return root != null && mid != null && tip != null && target != null;
        }

        public void SetDefaultValues()
        {
            root = null;
            mid = null;
            tip = null;
            target = null;
            flip = false;
        }
    }

    public struct TwoBoneIKConstraint2DJob : IWeightedAnimationJob
    {

        public ReadWriteTransformHandle root;
        public ReadWriteTransformHandle mid;
        public ReadWriteTransformHandle tip;
        public ReadOnlyTransformHandle target;
    
        public BoolProperty flip;
        public FloatProperty jobWeight { get; set; }
    
        public void ProcessRootMotion(AnimationStream stream)
        {
        }

        public void ProcessAnimation(AnimationStream stream)
        {
            float jobWeight = this.jobWeight.Get(stream);

            if (jobWeight > 0f)
            {
                Vector3 rootPos = root.GetPosition(stream);
                Vector3 midPos = mid.GetPosition(stream);
                Vector3 tipPos = tip.GetPosition(stream);
                Vector3 targetPosition = target.GetPosition(stream);

                Quaternion rootRot = root.GetRotation(stream);
                Quaternion midRot = mid.GetRotation(stream);
                Quaternion tipRot = tip.GetRotation(stream);
                Quaternion targetRotation = target.GetRotation(stream);
                
                var dir1 = midPos-rootPos;
                var dir2 = tipPos - midPos;
                var dirFull = (tipPos - rootPos);
                var dirTarget = (targetPosition - rootPos);
                
                var lenMax = dir1.magnitude + dir2.magnitude;
                var lenTip = dirFull.magnitude;
                // Clamping to the full chain length makes an out-of-reach target solve as a
                // straight arm: with bones of length 1 and 1 and a target 3 away, lenTarg is 2 and
                // the elbow straightens.
                var lenTarg = Mathf.Min(dirTarget.magnitude, lenMax);
                
                var angle1 = TriangleAngle(dir1, dir2, lenTip);
                var angle2 = TriangleAngle(dir1, dir2, lenTarg);
                
                // flip picks the sign of the bend axis, which sets the way the elbow folds.
                Vector3 flipVec = flip.Get(stream) ? Vector3.back : Vector3.forward;
                var extraRot = Quaternion.AngleAxis((angle1 - angle2) * Mathf.Rad2Deg, flipVec);
                
                mid.SetRotation(stream, extraRot*midRot);
                
                // The tip is read back after the full bend is applied, so the root aim below uses
                // the fully bent chain even when jobWeight is below 1.
                var newTipPos = tip.GetPosition(stream);
                mid.SetRotation(stream, Quaternion.Slerp(midRot, extraRot * midRot, jobWeight));
                
                dirFull = (newTipPos - rootPos);
                
                var rootRotDelt = Quaternion.FromToRotation(dirFull, dirTarget);
                root.SetRotation(stream, Quaternion.Slerp(rootRot, rootRotDelt*rootRot, jobWeight));
                    
                tip.SetRotation(stream, Quaternion.Slerp(tipRot, targetRotation, jobWeight));
            }
        }
        
        private float TriangleAngle(Vector3 v1, Vector3 v2, float l)
        {
            var a = v1.magnitude;
            var b = v2.magnitude;
            // Law of cosines for the angle at the joint between the two sides: with sides 1 and 1
            // and l = sqrt(2), the cosine is (1 + 1 - 2) / 2 = 0, which gives 90 degrees. The
            // clamp keeps rounding errors and too-close targets inside the domain of Acos.
            return Mathf.Acos(Mathf.Clamp((a * a + b * b - l * l) / (a * b) / 2, -1, 1));
        }
    }
}
