using Balance;
using UnityEngine;

/// <summary>
/// Global access to the settings assets, loaded from Resources under their type names.
/// </summary>
public static class ShortAccess
{
    private static BuildSettings build;
    private static VersionSettings version;
    private static CheatsSettings cheats;
    private static RelicsSettings relics;

    public static BuildSettings Build => build ? build : build = Load<BuildSettings>();
    public static VersionSettings Version => version ? version : version = Load<VersionSettings>();
    public static CheatsSettings Cheats => cheats ? cheats : cheats = Load<CheatsSettings>();
    public static RelicsSettings Relics => relics ? relics : relics = Load<RelicsSettings>();
    public static ShopRelicKeys ShopRelics { get; } = new ShopRelicKeys();

    /// <summary>
    /// An asset missing from Resources gives a default one, so the getters are never null.
    /// </summary>
    private static T Load<T>() where T : ScriptableObject
    {
        var asset = Resources.Load<T>(typeof(T).Name);
        return asset ? asset : ScriptableObject.CreateInstance<T>();
    }
}
