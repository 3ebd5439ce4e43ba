/*
 * Holds Parse server settings in a Unity asset loaded lazily from Resources, falling back to an
 * empty in-memory instance when no asset is found. CurrentServerSet picks the configured set whose
 * name matches either the debug or release selection, depending on the build type.
 */
using UnityEngine;

public class ParseSetting : ScriptableObject
{
    private const string settingAssetsName = "parseSettings";
    private const string settingPath = "EvmevanPlugin/ParseAgent/Resources";
    private const string settingExtension = ".asset";

    private static ParseSetting instance;

    [SerializeField]
    protected ParseServerSet[] serverSets;
    [SerializeField]
    [HideInInspector]
    protected string debugServerSet;
    [SerializeField]
    [HideInInspector]
    protected string releaseServerSet;

    /// <summary>
    /// Not marked for serialization, so the asset does not store it; isLogging reads this field.
    /// </summary>
    protected bool finalLogEnabled = false;

    private static ParseSetting Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load(settingAssetsName) as ParseSetting;
                if (instance == null)
                {
                    // If not found, autocreate the asset object.
                    instance = ParseSetting.CreateInstance<ParseSetting>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this Parse's <see cref="isLogging"/> is active.
    /// </summary>
    /// <value><c>true</c> if is logging; otherwise, <c>false</c>.</value>
    public static bool isLogging { get { return Instance.finalLogEnabled; } }

    public static ParseServerSet CurrentServerSet
    {
        get
        {
            for (int i = 0; i < Instance.serverSets.Length; i++)
            {
                // The first match wins, so with duplicate names the earliest entry is used; for
                // example, a debug build with debugServerSet "dev" and sets named prod and dev
                // returns the second.
                if (Debug.isDebugBuild && Instance.serverSets[i].name == Instance.debugServerSet)
                {
                    return Instance.serverSets[i];
                }
                else if (!Debug.isDebugBuild && Instance.serverSets[i].name == Instance.releaseServerSet)
                {
                    return Instance.serverSets[i];
                }
            }
            Debug.LogWarningFormat("[ParseAgent]Parse Server Set not found!");
            // Returns a default set instead of null when nothing matches.
            return new ParseServerSet { /* Empty Server */};
        }
    }
}
