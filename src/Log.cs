/*
 * Static shorthand for Unity's console: i, w and e forward ints, floats, strings and bools to
 * Debug.Log, LogWarning and LogError, and vectors as comma-separated components, e.g. Vector2(1,
 * 2) logs "1, 2".
 */
using UnityEngine;

public static class Log
{
    public static void i(int message) => Debug.Log(message);
    
    /// <summary>
    /// Logs only in the editor or a debug build, and only when ShortAccess.Build.IsCanDebug is
    /// true; the message is turned into a string with ToString and passed to i.
    /// </summary>
    public static void iDebug(object message)
    {
        if (Application.isEditor || Debug.isDebugBuild)
        {
            if (ShortAccess.Build.IsCanDebug)
                i(message.ToString());
        }
    }
    

    public static void i(float message) => Debug.Log(message);

    public static void i(string message) => Debug.Log(message);

    public static void i(bool message) => Debug.Log(message);

    public static void i(Vector2 message) => Debug.Log($"{message.x}, {message.y}");

    public static void i(Vector3 message) => Debug.Log($"{message.x}, {message.y}, {message.z}");

    public static void w(int message) => Debug.LogWarning(message);
    public static void w(bool message) => Debug.LogWarning(message);

    public static void w(float message) => Debug.LogWarning(message);

    public static void w(string message) => Debug.LogWarning(message);
    
    /// <summary>
    /// Same gate as iDebug, but the text goes out as a warning through w.
    /// </summary>
    public static void wDebug(object message)
    {
        if (Application.isEditor || Debug.isDebugBuild)
        {
            if (ShortAccess.Build.IsCanDebug)
                w(message.ToString());
        }
    }
    public static void w(Vector2 message) => Debug.LogWarning($"{message.x}, {message.y}");

    public static void w(Vector3 message) => Debug.LogWarning($"{message.x}, {message.y}, {message.z}");

    public static void e(bool message) => Debug.LogError(message);
    
    public static void e(int message) => Debug.LogError(message);

    public static void e(float message) => Debug.LogError(message);

    public static void e(string message) => Debug.LogError(message);

    public static void e(Vector2 message) => Debug.LogError($"{message.x}, {message.y}");

    public static void e(Vector3 message) => Debug.LogError($"{message.x}, {message.y}, {message.z}");
}
