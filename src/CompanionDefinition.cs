/*
 * Asset describing a companion: names for its generated script, and a factory that builds the
 * companion instance through reflection.
 */
using Vo;
using System;
using UnityEngine;
using BeastBreaker;

[CreateAssetMenu(fileName = "NewCompanion", menuName = "Beast Breaker/Companion", order = -20)]
public class CompanionDefinition : ScriptableData
{
    public string displayName;
    public string placementHint;

    /// <summary>
    /// An asset named "Fire Dog" gives scriptName FireDog, definitionName FireDogDefinition and the
    /// lookup name BeastBreaker.Companions.FireDogDefinition; Type.GetType returns null when no
    /// such type is found.
    /// </summary>
    public override string scriptName { get { return VoHelp.RemoveWhitespace(name); } }
    public string definitionName { get { return scriptName + "Definition"; } }
    public Type definitionClass { get { return Type.GetType(namespaceName + "." + definitionName); } }
    public override string scriptFileName { get { return definitionName + ".cs"; } }
    public override string namespaceName { get { return "BeastBreaker.Companions"; } }
    public override Type baseClass { get { return typeof(CompanionDefinition); } }

    /// <summary>
    /// scriptClass needs a constructor taking this definition; the cast yields null if the built
    /// object isn't a Companion.
    /// </summary>
    public Companion GetNewInstance()
    {
        return Activator.CreateInstance(scriptClass, new object[] { this }) as Companion;
    }
}
