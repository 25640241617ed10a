/*
 * Asset of editor tool options: bone snapping, the beast overlay prefab and material, and
 * text-asset templates for creating new scripts of each listed kind.
 */
using UnityEngine;

public class ToolsSettings : ScriptableObject
{
    [Header("Snap Tool")]
    public bool snapToOtherBones;

    [Header("Beast Overlays")]
    public GameObject healthDisplayPrefab;
    public Material beastAttackMaterial;

    [Header("Script Templates")]
    public TextAsset playerAbilityTemplate;
    public TextAsset statusEffectTemplate;
    public TextAsset spawnEffectTemplate;
    public TextAsset beastEffectTemplate;
    public TextAsset regionObjectTemplate;
    public TextAsset companionTemplate;
}
