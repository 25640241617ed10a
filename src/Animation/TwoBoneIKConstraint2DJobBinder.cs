/*
 * Binds the constraint data's transforms and flip field to the animator's stream so the job can
 * read and write them.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

namespace BeastBreaker.Animation
{
    public class TwoBoneIKConstraint2DJobBinder : AnimationJobBinder<TwoBoneIKConstraint2DJob, TwoBoneIKConstraint2DJobData>
    {
        public override TwoBoneIKConstraint2DJob Create(Animator animator, ref TwoBoneIKConstraint2DJobData data, Component component)
        {
            // The flip property path is built from the field name, so the string must match the
            // data struct's flip field.
            return new TwoBoneIKConstraint2DJob
            {
                root = ReadWriteTransformHandle.Bind(animator, data.root),
                mid = ReadWriteTransformHandle.Bind(animator, data.mid),
                tip = ReadWriteTransformHandle.Bind(animator, data.tip),
                target = ReadOnlyTransformHandle.Bind(animator, data.target),
                flip = BoolProperty.Bind(animator, component, PropertyUtils.ConstructConstraintDataPropertyName("flip"))
            };
        }

        public override void Destroy(TwoBoneIKConstraint2DJob job)
        {
        }
    }
}
