/*
 * Empty VoBehaviour subclass; it adds no fields or methods.
 */
using Vo;

namespace BeastBreaker.Animation
{
    public class AnimationBone : VoBehaviour
    {

    }
}
