/*
 * Base for assets tied to a script class. The asset name without whitespace, qualified by
 * namespaceName, is resolved through Type.GetType, which returns null when nothing matches.
 */
using System;
using UnityEngine;
using Vo;

namespace BeastBreaker
{
	public abstract class ScriptableData : ScriptableObject
	{
		public abstract string namespaceName { get; }
		public abstract Type baseClass { get; }

		public Type scriptClass { get { return Type.GetType(namespaceName + "." + scriptName); } }
		public virtual string scriptName { get { return name.RemoveWhitespace(); } }
		public virtual string scriptFileName { get { return scriptName + ".cs"; } }
	}
}
