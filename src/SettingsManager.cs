/*
 * Singleton that loads settings assets from Resources on first access and caches them; the path
 * template turns "Game" into "Settings/Game". An empty cache retries the load, so a missing asset
 * is looked up again on every access. AllSettings lists three names, including Tools, which has no
 * accessor here.
 */
using BeastBreaker;
using UnityEngine;

public class SettingsManager : SingletonManager<SettingsManager>
{
    public const string path = "Settings/{0}";
    private const string gamePath = "Game";
    private const string visualPath = "Visuals";
    private const string toolsPath = "Tools";
    public static string[] AllSettings { get { return new string[] { gamePath, visualPath, toolsPath }; } }

    private GameSettings _Game;
    public GameSettings Game
    {
        get
        {
            if(_Game == null)
            {
                _Game = Resources.Load<GameSettings>(string.Format(path, gamePath));
            }
            return _Game;
        }
    }

    private VisualSettings _Visuals;
    public VisualSettings Visuals
    {
        get
        {
            if (_Visuals == null)
            {
                _Visuals = Resources.Load<VisualSettings>(string.Format(path, visualPath));
            }
            return _Visuals;
        }
    }
}
