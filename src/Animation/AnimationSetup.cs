/*
 * Empty VoBehaviour subclass; it adds no fields or methods.
 */
using BeastBreaker.Beasts;
using Vo;
using UnityEngine;

namespace BeastBreaker.Animation
{
    public class AnimationSetup : VoBehaviour
    {

    }
}
