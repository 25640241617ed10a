using BeastBreaker;
using BeastBreaker.Beasts;
using System.Collections.Generic;
using UnityEngine;

public class GameSettings : ScriptableObject
{
    [Header("Collision")]
    public CollisionModifier baseCollision;
    public LayerMask avatarCollisionMask;
    public LayerMask damageCollisionMask;

    [Header("Logic")]
    public bool removeBlockAtEndOfTurn;

    [Header("Beasts")]
    public List<BeastEffectDefinition> defaultBeastEffects;

    [Header("Numbers")]
    public float stepSize = 100;
    /// <summary>
    /// Both time values are read outside these files; the names give no units that the code here
    /// confirms.
    /// </summary>
    public float secondsPerSecond = 1.5f;
    public float secondsSpeedUp = 0.5f;
    public static GameSettings I { get { return SingletonManager<SettingsManager>.I.Game; } }
}
