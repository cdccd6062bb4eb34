using System;
using UnityEngine;
using LuaInterface;

using lDLL = LuaInterface.LuaDLL;
using lInx = LuaInterface.LuaIndexes;

// Timers: cb(id) every interval seconds, or once; bound to an object or global, ticked in Update
// or, for late ones, in LateUpdate.
public partial class GameLuaInterface
{
	// A timer that dies with its owner (a GameObject, or a component of one).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddTimer(IntPtr L)
	{
		UnityEngine.Object owner = Funcs.GetObj(L, 1) as UnityEngine.Object;
		NeedParam(L, owner != null, "AddTimer", 1, "gameobject");
		return AddTimerAt(L, "AddTimer", 2, owner, false);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddGlobalTimer(IntPtr L)
	{
		return AddTimerAt(L, "AddGlobalTimer", 1, null, false);
	}

	// A global timer fired after the frame's updates (LateUpdate).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddGlobalLateTimer(IntPtr L)
	{
		return AddTimerAt(L, "AddGlobalLateTimer", 1, null, true);
	}

	// Reads interval, once and cb from slot i on and returns the new timer's id.
	static int AddTimerAt(IntPtr L, string name, int i, UnityEngine.Object owner, bool late)
	{
		NeedParam(L, lDLL.lua_isnumber(L, i), name, i, "number");
		NeedParam(L, lDLL.lua_isboolean(L, i + 1), name, i + 1, "boolean");
		NeedParam(L, lDLL.lua_isfunction(L, i + 2), name, i + 2, "function");

		lDLL.lua_pushvalue(L, i + 2);
		int cb = lDLL.luaL_ref(L, lInx.LUA_REGISTRYINDEX);
		lDLL.lua_pushinteger(L, TimerMan.Add(owner, (float)lDLL.lua_tonumber(L, i), lDLL.lua_toboolean(L, i + 1), cb, late));
		return 1;
	}

	// Puts the timer's next call sec seconds later.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int DelayTimer(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "DelayTimer", 1, "number");
		NeedParam(L, lDLL.lua_isnumber(L, 2), "DelayTimer", 2, "number");
		TimerMan.Delay(lDLL.lua_tointeger(L, 1), (float)lDLL.lua_tonumber(L, 2));
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RemoveTimer(IntPtr L)
	{
		return RemoveTimerNamed(L, "RemoveTimer");
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RemoveGlobalTimer(IntPtr L)
	{
		return RemoveTimerNamed(L, "RemoveGlobalTimer");
	}

	static int RemoveTimerNamed(IntPtr L, string name)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), name, 1, "number");
		TimerMan.Remove(lDLL.lua_tointeger(L, 1));
		return 0;
	}

	// The timer starts its interval again.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ResetTimer(IntPtr L)
	{
		return ResetTimerNamed(L, "ResetTimer");
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ResetGlobalTimer(IntPtr L)
	{
		return ResetTimerNamed(L, "ResetGlobalTimer");
	}

	static int ResetTimerNamed(IntPtr L, string name)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), name, 1, "number");
		TimerMan.Reset(lDLL.lua_tointeger(L, 1));
		return 0;
	}

	// A new interval, which also starts now.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetGlobalTimer(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "SetGlobalTimer", 1, "number");
		NeedParam(L, lDLL.lua_isnumber(L, 2), "SetGlobalTimer", 2, "number");
		TimerMan.SetInterval(lDLL.lua_tointeger(L, 1), (float)lDLL.lua_tonumber(L, 2));
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int PrintTimer(IntPtr L)
	{
		Debug.Log(TimerMan.DebugInfo());
		return 0;
	}

	// One "id interval remain once owner|global|late" line per timer.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetAllTimerDebugInfo(IntPtr L)
	{
		lDLL.lua_pushstring(L, TimerMan.DebugInfo());
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetTotalTimerCount(IntPtr L)
	{
		lDLL.lua_pushinteger(L, TimerMan.Count);
		return 1;
	}

	// While on, no timer runs: each keeps the time it had left.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int PauseTrigger(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "PauseTrigger", 1, "boolean");
		TimerMan.Paused = lDLL.lua_toboolean(L, 1);
		return 0;
	}
}
