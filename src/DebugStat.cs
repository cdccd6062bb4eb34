using System.Collections.Generic;
using System.Text;

/// <summary>The debug switches and logs that GameUtil's statistics and logging functions set and read.</summary>
public static class DebugStat
{
    public static bool Fps, Stat, Mem, UiDebug, IoOn, ResOn;
    public static bool LuaOn = true;
    public static readonly Dictionary<string, string> Infos = new Dictionary<string, string>();
    public static readonly StringBuilder IoLog = new StringBuilder();
    public static readonly StringBuilder ResLog = new StringBuilder();
}
