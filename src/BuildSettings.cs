using UnityEngine;

/// <summary>
/// The settings the game is built with: TextAsset "build_settings" in the assets folder, UTF-8
/// "key=value" lines; a flag is on when its value is "1".
/// </summary>
public static class BuildSettings
{
    /// <summary>The value of key, "" when the key or the file is missing.</summary>
    public static string Get(string key)
    {
        TextAsset settings = Resources.Load("build_settings") as TextAsset;
        if (settings == null) return "";
        foreach (string line in settings.text.Split('\n'))
        {
            int eq = line.IndexOf('=');
            if (eq > 0 && line.Substring(0, eq).Trim() == key) return line.Substring(eq + 1).Trim();
        }
        return "";
    }

    public static bool Flag(string key)
    {
        return Get(key) == "1";
    }
}
