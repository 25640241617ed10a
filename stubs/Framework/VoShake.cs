// Stand-in written for this project: the maker's framework camera shake (VoShake, ShakeDefinition); a shake is logged as one line.
using UnityEngine;

public class ShakeDefinition : ScriptableObject
{
}

public class VoShake : MonoBehaviour
{
	public void Shake(ShakeDefinition definition, float magnitude = 1f)
	{
		if (definition == null) return;
		Debug.Log("Shake: " + definition.name);
	}
}
