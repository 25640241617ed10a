/*
 * Derives the generated definition script's names from the asset name by removing whitespace and
 * appending "Definition". definitionClass then resolves that name inside namespaceName.
 */
using System;
using Vo;

namespace BeastBreaker
{
	/// <summary>
	/// Top-level, abstract-class file for an ActiveEffectDefinition.
	/// </summary>
	public abstract class ActiveEffectDefinition : ScriptableData
	{
		public override string scriptName => VoHelp.RemoveWhitespace(name);
		public string definitionName => scriptName + "Definition";
		public Type definitionClass => Type.GetType(namespaceName + "." + definitionName);
		public override string scriptFileName => definitionName + ".cs";
	}
}
