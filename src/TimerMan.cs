using System;
using System.Collections.Generic;
using System.Text;
using LuaInterface;

/// <summary>
/// The game's timers. Each calls its Lua function with its id every Interval seconds (once, if
/// Once), from Tick (ECGameInst.Update) or, for a late timer, from LateTick (ECGameInst.LateUpdate).
/// A timer with an owner dies uncalled once the owner is destroyed. Nothing runs while Paused.
/// A timer belongs to the Lua state it was made in and goes when that state does.
/// </summary>
public static class TimerMan
{
    class Timer
    {
        public int Id, Cb;
        public UnityEngine.Object Owner;
        public float Interval, Remain;
        public bool Once, Late;
        public LuaState State;
    }

    static readonly List<Timer> timers = new List<Timer>();
    static int lastId;

    public static bool Paused;

    public static int Count { get { return Live().Count; } }

    /// <summary>Adds a timer calling the Lua function with registry reference cb; returns its id.</summary>
    public static int Add(UnityEngine.Object owner, float interval, bool once, int cb, bool late)
    {
        Timer t = new Timer { Id = ++lastId, Cb = cb, Owner = owner, Interval = interval, Remain = interval, Once = once, Late = late, State = wLua.L };
        Live().Add(t);
        return t.Id;
    }

    public static void Remove(int id)
    {
        Timer t = Get(id);
        if (t == null) return;
        timers.Remove(t);
        LuaDLL.luaL_unref(t.State.L, LuaIndexes.LUA_REGISTRYINDEX, t.Cb);
    }

    public static void Reset(int id)
    {
        Timer t = Get(id);
        if (t != null) t.Remain = t.Interval;
    }

    public static void Delay(int id, float sec)
    {
        Timer t = Get(id);
        if (t != null) t.Remain += sec;
    }

    public static void SetInterval(int id, float interval)
    {
        Timer t = Get(id);
        if (t != null) t.Interval = t.Remain = interval;
    }

    /// <summary>One line per timer: "id interval remain once owner|global|late".</summary>
    public static string DebugInfo()
    {
        StringBuilder sb = new StringBuilder();
        foreach (Timer t in Live())
            sb.AppendLine(FormattableString.Invariant($"{t.Id} {t.Interval} {t.Remain} {(t.Once ? "true" : "false")} {(!ReferenceEquals(t.Owner, null) ? "owner" : t.Late ? "late" : "global")}"));
        return sb.ToString();
    }

    public static void Tick(float dt) { Run(dt, false); }

    public static void LateTick(float dt) { Run(dt, true); }

    static void Run(float dt, bool late)
    {
        if (Paused) return;
        foreach (Timer t in Live().ToArray())
        {
            if (t.Late != late || !timers.Contains(t)) continue;
            if (!ReferenceEquals(t.Owner, null) && !t.Owner)
            {
                Remove(t.Id);
                continue;
            }
            t.Remain -= dt;
            if (t.Remain > 0f) continue;
            LuaDLL.lua_rawgeti(t.State.L, LuaIndexes.LUA_REGISTRYINDEX, t.Cb);
            LuaDLL.lua_pushinteger(t.State.L, t.Id);
            t.State.Call(1);
            if (t.Once) Remove(t.Id);
            else t.Remain += t.Interval;
        }
    }

    static Timer Get(int id)
    {
        return Live().Find(t => t.Id == id);
    }

    // The timers of the running Lua state; those of a state gone are dropped.
    static List<Timer> Live()
    {
        timers.RemoveAll(t => t.State != wLua.L);
        return timers;
    }
}
