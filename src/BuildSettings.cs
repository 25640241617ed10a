/*
 * Asset of build options edited in the inspector: general build flags, code-signing and
 * provisioning fields, and Xcode run choices. The shown code only declares these fields and their
 * defaults, such as sceneRoot.
 */
using UnityEngine;

public class BuildSettings : ScriptableObject
{
    public string sceneRoot = "Scenes";
    [Header("General")]
    public bool quickBuild;
    public bool devBuild;
    public BuildType type;
    public BuildVariant variant;
    public bool pushNotifications;
    public bool libzFramework;

    [Header("Fastlane")]
    public bool useMatchProvisioning;
    public string itunesUser;
    public string teamID;
    public string matchGitUrl;
    public string developCodeSignID;
    public string distributeCodeSignID;

    [Header("XCode")]
    public string runOnDevice = "Rhea";
    public bool useBetaXcode = true;
}
