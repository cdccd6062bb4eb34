/*
 * Tests the Lua timer functions in GameUtil by running quarter-second frames and reading which
 * timer ids fired. A Lua callback appends each firing id to the global string `fired`, and Frame
 * both reads and clears that string. The tests check interval and one-shot firing, timers that
 * fire only in the late tick, timers bound to an object, and changes to a timer's remaining time.
 * They also cover pausing and how TimerMan's count follows the current Lua state.
 */
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>GameUtil timers: TimerMan, ticked by ECGameInst each frame.</summary>
public class GameUtilTimerTests : LuaTest
{
    public GameUtilTimerTests()
    {
        // Each firing appends the id and a space, so a frame in which timers 3 and 4 fire leaves
        // "3 4 ".
        Lua("fired = '' function cb(id) fired = fired .. id .. ' ' end");
    }

    public override void Dispose()
    {
        // TimerMan.Paused is static, so it is cleared here to keep a paused test from freezing the
        // timers of later tests.
        TimerMan.Paused = false;
        base.Dispose();
    }

    // Runs a frame of a quarter second and returns the ids fired in it.
    string Frame()
    {
        PlayerLoop.RunFrame(0.25f);
        // Reading and clearing `fired` in one chunk makes each call return only the ids fired in
        // this frame.
        return Lua("local f = fired fired = '' return f");
    }

    [Fact]
    public void GlobalTimerFiresEveryIntervalAndOnceTimerOnce()
    {
        Lua("every = GameUtil.AddGlobalTimer(0.5, false, cb) once = GameUtil.AddGlobalTimer(0.5, true, cb)");
        Assert.Equal("2", Lua("return GameUtil.GetTotalTimerCount()"));
        // With a 0.5 interval and 0.25 frames, the first frame only reaches 0.25 and the second
        // reaches 0.5, where both timers fire in the order they were added.
        Assert.Equal("", Frame());
        Assert.Equal(Lua("return every .. ' ' .. once .. ' '"), Frame());
        // The one-shot timer is dropped after it fires, so only the repeating timer still counts.
        Assert.Equal("1", Lua("return GameUtil.GetTotalTimerCount()"));
        Assert.Equal("", Frame());
        Assert.Equal(Lua("return every .. ' '"), Frame());
        Lua("GameUtil.RemoveGlobalTimer(every)");
        // Once removed, the repeating timer stays silent across two frames that would otherwise
        // reach its next 0.5 mark.
        Assert.Equal("", Frame() + Frame());
        Assert.Equal("0", Lua("return GameUtil.GetTotalTimerCount()"));
        Assert.Equal("AddGlobalTimer: param 2 must be boolean", LuaError("GameUtil.AddGlobalTimer(1, 1, cb)"));
        Assert.Equal("AddGlobalTimer: param 3 must be function", LuaError("GameUtil.AddGlobalTimer(1, true)"));
    }

    [Fact]
    public void LateTimerFiresFromLateTickOnly()
    {
        Lua("late = GameUtil.AddGlobalLateTimer(0.25, true, cb)");
        // A whole second of Tick is four times the 0.25 interval, yet a late timer does not fire
        // until LateTick runs.
        TimerMan.Tick(1);
        Assert.Equal("", Lua("return fired"));
        TimerMan.LateTick(1);
        Assert.Equal(Lua("return late .. ' '"), Lua("return fired"));
        Lua("fired = '' GameUtil.AddGlobalLateTimer(0.25, true, cb)");
        // A full frame runs the late tick too, so the second late timer fires within its single
        // 0.25 frame.
        Assert.NotEqual("", Frame());
    }

    [Fact]
    public void ObjectTimerDiesWithItsObject()
    {
        GameObject owner = new GameObject("owner");
        SetGlobal("owner", owner);
        Lua("t = GameUtil.AddTimer(owner, 0.25, false, cb)");
        Assert.Equal(Lua("return t .. ' '"), Frame());
        Object.Destroy(owner);
        // After the owner is destroyed, its timer neither fires nor counts, even though its
        // interval elapsed.
        Assert.Equal("", Frame());
        Assert.Equal("0", Lua("return GameUtil.GetTotalTimerCount()"));
        Assert.Equal("AddTimer: param 1 must be gameobject", LuaError("GameUtil.AddTimer(0.25, false, cb)"));
    }

    [Fact]
    public void DelayResetSetAndRemove()
    {
        Lua("t = GameUtil.AddGlobalTimer(1, false, cb) o = GameUtil.AddGlobalTimer(1, true, cb)");
        Frame();
        Lua("GameUtil.DelayTimer(t, 0.5) GameUtil.ResetTimer(o)");
        // After one 0.25 frame, t has 0.75 left, and the 0.5 delay raises that to 1.25. The reset
        // puts o back to its full interval of 1.
        Assert.Equal(Lua("return t .. ' 1 1.25 false global\\n' .. o .. ' 1 1 true global\\n'"), Lua("return GameUtil.GetAllTimerDebugInfo()"));
        Lua("GameUtil.PrintTimer()");
        Assert.Contains(Logs, l => l.StartsWith("Log: " + Lua("return t") + " 1 1.25 false global"));
        Frame();
        Lua("GameUtil.ResetGlobalTimer(t) GameUtil.SetGlobalTimer(o, 0.25)");
        // A second frame leaves t at 1.0 and the reset restores it to 1. SetGlobalTimer sets both
        // o's interval and its remaining time to 0.25.
        Assert.Equal(Lua("return t .. ' 1 1 false global\\n' .. o .. ' 0.25 0.25 true global\\n'"), Lua("return GameUtil.GetAllTimerDebugInfo()"));
        Assert.Equal(Lua("return o .. ' '"), Frame());
        Lua("GameUtil.RemoveTimer(t)");
        // Four frames add up to one full interval of t, so nothing firing shows that t was
        // removed.
        Assert.Equal("", Frame() + Frame() + Frame() + Frame());
        Assert.Equal("", Lua("return GameUtil.GetAllTimerDebugInfo()"));
    }

    [Fact]
    public void PauseTriggerFreezesTimers()
    {
        Lua("t = GameUtil.AddGlobalTimer(0.5, false, cb) GameUtil.PauseTrigger(true)");
        // Three frames, 0.75 s in all, pass while paused, which is more than the 0.5 interval.
        Assert.Equal("", Frame() + Frame() + Frame());
        Lua("GameUtil.PauseTrigger(false)");
        // Paused frames did not count: the first frame after resuming reaches 0.25 and the second
        // reaches 0.5.
        Assert.Equal("", Frame());
        Assert.Equal(Lua("return t .. ' '"), Frame());
    }

    [Fact]
    public void TimersGoWithTheirLuaState()
    {
        Lua("GameUtil.AddGlobalTimer(0.25, false, cb)");
        LuaState mine = wLua.L;
        wLua.L = new LuaState();
        // A fresh LuaState shows no timers, so the count follows the state in wLua.L.
        Assert.Equal(0, TimerMan.Count);
        wLua.L.Close();
        // The original state is put back so Dispose and the test class work on the state that
        // ECGameInst started.
        wLua.L = mine;
    }
}
