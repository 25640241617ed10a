using BeastBreaker;
using UnityEngine;

public class VisualSettings : ScriptableObject
{
    [Header("Colors")]
    public Color varPositiveColor;
    public Color varNegativeColor;
    public Color hoverColor;

    [Header("Materials")]
    public Material triggerTileMaterial;
    
    [Header("Text Stamps")]
    public StampInfo genericStamp;

    /// <summary>
    /// Resolves through SettingsManager, which loads Settings/Visuals on first access.
    /// </summary>
    public static VisualSettings I { get { return SingletonManager<SettingsManager>.I.Visuals; } }
}
