// Stand-in written for this project: the maker's framework text stamps (VoStampManager, StampInfo); a stamp is logged as one line.
using System;
using UnityEngine;

[Serializable]
public class StampInfo
{
}

public class VoStampManager : MonoBehaviour
{
	public void Stamp(string text, Color color, Vector3 position, StampInfo info)
	{
		Debug.Log("Stamp: " + text);
	}
}
