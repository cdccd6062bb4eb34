using LuaInterface;
using UnityEngine;

/// <summary>
/// Calls a Lua function when the device is shaken: when Input.acceleration changes by more than
/// Threshold in one frame, at most once per Interval seconds.
/// </summary>
public static class ShakeDetector
{
    public static float Threshold;
    public static float Interval;
    /// <summary>The Lua function's registry reference, 0 for none, and the Lua state it belongs to.</summary>
    public static int Cb;
    public static LuaState State;
    /// <summary>Time.time of the last call.</summary>
    public static float Last = float.NegativeInfinity;
    public static Vector3 Prev;

    /// <summary>From ECGameInst.Update.</summary>
    public static void Tick()
    {
        Vector3 change = Input.acceleration - Prev;
        Prev = Input.acceleration;
        if (Cb == 0 || State == null || wLua.L != State) return;
        if (change.magnitude <= Threshold || Time.time - Last < Interval) return;
        Last = Time.time;
        LuaDLL.lua_rawgeti(State.L, LuaIndexes.LUA_REGISTRYINDEX, Cb);
        State.Call(0);
    }
}
