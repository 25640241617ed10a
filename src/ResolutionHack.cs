/*
 * On Awake, goes fullscreen at the last listed Screen.resolutions entry and turns off vSync.
 */
using UnityEngine;

public class ResolutionHack : MonoBehaviour
{
    void Awake()
    {
        // Fix mobile graphics settings
        Resolution currentResolution = Screen.resolutions[Screen.resolutions.Length - 1];
        Screen.SetResolution(currentResolution.width, currentResolution.height, true);
        QualitySettings.vSyncCount = 0;
    }
}
