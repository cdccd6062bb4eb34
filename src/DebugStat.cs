using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>The debug switches and logs that GameUtil's statistics and logging functions set and read.</summary>
public static class DebugStat
{
    public static bool Fps, Stat, Mem, UiDebug, IoOn, ResOn;
    public static bool LuaOn = true;
    public static readonly Dictionary<string, string> Infos = new Dictionary<string, string>();
    public static readonly StringBuilder IoLog = new StringBuilder();
    public static readonly StringBuilder ResLog = new StringBuilder();

    static float elapsed;
    static int frames;
    static long allocated = GC.GetTotalAllocatedBytes();

    /// <summary>Appends "op path" to IoLog while IoOn.</summary>
    public static void LogIo(string op, string path)
    {
        if (IoOn) IoLog.Append(op).Append(' ').Append(path).Append('\n');
    }

    /// <summary>
    /// From ECGameInst.Update: once per second of unscaled time, logs the frame rate (Fps), each
    /// info "key: value" (Stat), the bytes allocated in that time (Mem) and the object under the
    /// pointer (UiDebug).
    /// </summary>
    public static void Tick()
    {
        elapsed += Time.unscaledDeltaTime;
        frames++;
        if (elapsed < 1f) return;
        if (Fps) Debug.Log("FPS " + Mathf.RoundToInt(frames / elapsed));
        if (Stat)
            foreach (KeyValuePair<string, string> info in Infos)
                Debug.Log(info.Key + ": " + info.Value);
        long now = GC.GetTotalAllocatedBytes();
        if (Mem) Debug.Log("Mem " + (now - allocated));
        allocated = now;
        if (UiDebug) Debug.Log("UI " + (UICamera.hoveredObject != null ? UICamera.hoveredObject.name : "(none)"));
        elapsed = 0f;
        frames = 0;
    }
}
