using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

using lDLL = LuaInterface.LuaDLL;
using lStat = LuaInterface.LuaStatic;

// Statistics, logging, profiling and debugging: the DebugStat switches and logs, memory, Unity and
// Lua profiling, and the table of objects handed to Lua.
public partial class GameLuaInterface
{
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ShowFPS(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "ShowFPS", 1, "boolean");

		DebugStat.Fps = lDLL.lua_toboolean(L, 1);
		return 0;
	}

	// While on, the stat infos are logged once a second.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ShowStat(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "ShowStat", 1, "boolean");

		DebugStat.Stat = lDLL.lua_toboolean(L, 1);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ShowMemAlloc(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "ShowMemAlloc", 1, "boolean");

		DebugStat.Mem = lDLL.lua_toboolean(L, 1);
		return 0;
	}

	// Sets the info shown under key, replacing the one before.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddStatInfo(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "AddStatInfo", 1, "string");
		NeedParam(L, lDLL.lua_isstring(L, 2), "AddStatInfo", 2, "string");

		DebugStat.Infos[lDLL.lua_tostring(L, 1)] = lDLL.lua_tostring(L, 2);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RemoveAllStatInfo(IntPtr L)
	{
		DebugStat.Infos.Clear();
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GC(IntPtr L)
	{
		System.GC.Collect();
		return 0;
	}

	// Bytes in the managed heap.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetMonoTotalMemory(IntPtr L)
	{
		lDLL.lua_pushnumber(L, System.GC.GetTotalMemory(false));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetUsedHeap(IntPtr L)
	{
		lDLL.lua_pushnumber(L, Profiler.usedHeapSize);
		return 1;
	}

	// While on, the file functions and the protocol recorder log "op path" lines.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int EnableIOLog(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "EnableIOLog", 1, "boolean");

		DebugStat.IoOn = lDLL.lua_toboolean(L, 1);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetIOLog(IntPtr L)
	{
		lDLL.lua_pushstring(L, DebugStat.IoLog.ToString());
		return 1;
	}

	// While on, resource loads log "path ms" lines.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int EnableResLog(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "EnableResLog", 1, "boolean");

		DebugStat.ResOn = lDLL.lua_toboolean(L, 1);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetResLog(IntPtr L)
	{
		lDLL.lua_pushstring(L, DebugStat.ResLog.ToString());
		return 1;
	}

	// Lua's print reaches the log only while on (the default).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int EnableLuaLog(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "EnableLuaLog", 1, "boolean");

		DebugStat.LuaOn = lDLL.lua_toboolean(L, 1);
		return 0;
	}

	// Flips the logging of the object under the pointer; returns the new state.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ToggleUIDebug(IntPtr L)
	{
		DebugStat.UiDebug = !DebugStat.UiDebug;
		lDLL.lua_pushboolean(L, DebugStat.UiDebug);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int BeginSamp(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "BeginSamp", 1, "string");

		Profiler.BeginSample(lDLL.lua_tostring(L, 1));
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int EndSamp(IntPtr L)
	{
		Profiler.EndSample();
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int LuaProfilerStart(IntPtr L)
	{
		LuaProfiler.Start(L);
		return 0;
	}

	// Logs "function calls ms" for each function called since the start, largest time first.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int LuaProfilerStop(IntPtr L)
	{
		LuaProfiler.Stop(L);
		return 0;
	}

	// Logs "name count" for each type of object handed to Lua, most numerous first.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int PrintObjMapTypesInfo(IntPtr L)
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (object o in lStat.objs.Values)
		{
			string name = o.GetType().Name;
			int n;
			counts.TryGetValue(name, out n);
			counts[name] = n + 1;
		}
		List<TypeNameCount> list = new List<TypeNameCount>();
		foreach (KeyValuePair<string, int> c in counts)
			list.Add(new TypeNameCount { name = c.Key, count = c.Value });
		list.Sort((a, b) => b.count.CompareTo(a.count));
		foreach (TypeNameCount t in list)
			Debug.Log(t.name + " " + t.count);
		return 0;
	}

	// Logs "key type name" for each object handed to Lua: its userdata's address, its type and its
	// name (an engine object's name, else its text).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int PrintObjTraceInfo(IntPtr L)
	{
		foreach (KeyValuePair<long, object> e in lStat.objs)
		{
			UnityEngine.Object uo = e.Value as UnityEngine.Object;
			Debug.Log(e.Key + " " + e.Value.GetType().Name + " " + (uo != null ? uo.name : e.Value.ToString()));
		}
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetObjMapCount(IntPtr L)
	{
		lDLL.lua_pushinteger(L, lStat.objs.Count);
		return 1;
	}

	// Lets go of the object behind a userdata now, without waiting for Lua's collector.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int UnbindUserData(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isuserdata(L, 1), "UnbindUserData", 1, "userdata");

		lStat.RemoveGameObject(lDLL.lua_touserdata(L, 1));
		return 0;
	}

	// A deliberate crash, to try the crash reporting: the exception leaves the function (and reaches
	// Lua as an error).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SimuCrash(IntPtr L)
	{
		throw new Exception("SimuCrash");
	}
}
