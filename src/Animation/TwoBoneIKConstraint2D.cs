/*
 * Declares a rig constraint that pairs the 2D two-bone IK job with its data and binder.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;

namespace BeastBreaker.Animation
{
    public class TwoBoneIKConstraint2D : RigConstraint<
        TwoBoneIKConstraint2DJob,
        TwoBoneIKConstraint2DJobData,
        TwoBoneIKConstraint2DJobBinder>
    {
    }
}
