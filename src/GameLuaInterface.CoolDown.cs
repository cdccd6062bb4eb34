using System;
using UnityEngine;
using LuaInterface;

using lDLL = LuaInterface.LuaDLL;
using lInx = LuaInterface.LuaIndexes;

// Cooldowns and countdowns, and UI helpers: progress bars, NGUI depths, inactive UI, font glyphs,
// the shake detector and the on-screen keyboard.
public partial class GameLuaInterface
{
	static TouchScreenKeyboard androidKeyboard;

	// Starts cooldown id now, lasting total seconds.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddCoolDownData(IntPtr L)
	{
		for (int i = 1; i <= 2; i++)
		{
			NeedParam(L, lDLL.lua_isnumber(L, i), "AddCoolDownData", i, "number");
		}

		CoolDownMan.Data[lDLL.lua_tointeger(L, 1)] = new CoolDownMan.CoolDown { Start = Time.time, Total = (float)lDLL.lua_tonumber(L, 2) };
		return 0;
	}

	// Sets cooldown id to total seconds of which remain are left (as the server tells it).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int UpdateCoolDownData(IntPtr L)
	{
		for (int i = 1; i <= 3; i++)
		{
			NeedParam(L, lDLL.lua_isnumber(L, i), "UpdateCoolDownData", i, "number");
		}

		float remain = (float)lDLL.lua_tonumber(L, 2);
		float total = (float)lDLL.lua_tonumber(L, 3);
		CoolDownMan.Data[lDLL.lua_tointeger(L, 1)] = new CoolDownMan.CoolDown { Start = Time.time - (total - remain), Total = total };
		return 0;
	}

	// remain, total of cooldown id; nil for an unknown id.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetCoolDownData(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "GetCoolDownData", 1, "number");

		int id = lDLL.lua_tointeger(L, 1);
		CoolDownMan.CoolDown cd;
		if (!CoolDownMan.Data.TryGetValue(id, out cd))
		{
			lDLL.lua_pushnil(L);
			return 1;
		}
		lDLL.lua_pushnumber(L, CoolDownMan.Remain(id));
		lDLL.lua_pushnumber(L, cd.Total);
		return 2;
	}

	// The object's UISprite shows the part of cooldown id left.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddCoolDownComponent(IntPtr L)
	{
		GameObject go = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, go != null, "AddCoolDownComponent", 1, "GameObject");
		NeedParam(L, lDLL.lua_isnumber(L, 2), "AddCoolDownComponent", 2, "number");

		go.AddComponent<CountDownComponent>().CdId = lDLL.lua_tointeger(L, 2);
		return 0;
	}

	// The object's UILabel shows the time left until endStamp (server GMT seconds) as hh:mm:ss.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddTimeStampCountDownComponent(IntPtr L)
	{
		GameObject go = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, go != null, "AddTimeStampCountDownComponent", 1, "GameObject");
		NeedParam(L, lDLL.lua_isnumber(L, 2), "AddTimeStampCountDownComponent", 2, "number");

		go.AddComponent<CountDownComponent>().EndStamp = lDLL.lua_tointeger(L, 2);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetProgress(IntPtr L)
	{
		GameObject go = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, go != null, "SetProgress", 1, "GameObject");
		NeedParam(L, lDLL.lua_isnumber(L, 2), "SetProgress", 2, "number");

		UIProgressBar bar = go.GetComponent<UIProgressBar>();
		if (bar == null)
		{
			lDLL.lua_pushstring(L, "SetProgress: param 1 has no UIProgressBar");
			lDLL.lua_error(L);
			return 1;
		}
		bar.value = (float)lDLL.lua_tonumber(L, 2);
		return 0;
	}

	// cb() runs when the device's acceleration changes by more than threshold in a frame, at most
	// once per interval seconds. It replaces the callback set before.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetShakeDetectorParam(IntPtr L)
	{
		for (int i = 1; i <= 2; i++)
		{
			NeedParam(L, lDLL.lua_isnumber(L, i), "SetShakeDetectorParam", i, "number");
		}
		NeedParam(L, lDLL.lua_isfunction(L, 3), "SetShakeDetectorParam", 3, "function");

		if (ShakeDetector.Cb != 0 && ShakeDetector.State == wLua.L)
			lDLL.luaL_unref(L, lInx.LUA_REGISTRYINDEX, ShakeDetector.Cb);
		lDLL.lua_pushvalue(L, 3);
		ShakeDetector.Cb = lDLL.luaL_ref(L, lInx.LUA_REGISTRYINDEX);
		ShakeDetector.State = wLua.L;
		ShakeDetector.Threshold = (float)lDLL.lua_tonumber(L, 1);
		ShakeDetector.Interval = (float)lDLL.lua_tonumber(L, 2);
		ShakeDetector.Last = float.NegativeInfinity;
		ShakeDetector.Prev = Input.acceleration;
		return 0;
	}

	// The largest depth of the widgets and panels under the object, inactive ones too; 0 for none.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetMaxNGUIDepthRecursively(IntPtr L)
	{
		GameObject go = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, go != null, "GetMaxNGUIDepthRecursively", 1, "GameObject");

		int max = int.MinValue;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			max = Math.Max(max, w.depth);
		foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true))
			max = Math.Max(max, p.depth);
		lDLL.lua_pushinteger(L, max == int.MinValue ? 0 : max);
		return 1;
	}

	// Raises (or lowers) the depth of every widget and panel under the object, inactive ones too.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddNGUIDepthRecursively(IntPtr L)
	{
		GameObject go = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, go != null, "AddNGUIDepthRecursively", 1, "GameObject");
		NeedParam(L, lDLL.lua_isnumber(L, 2), "AddNGUIDepthRecursively", 2, "number");

		int delta = lDLL.lua_tointeger(L, 2);
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			w.depth += delta;
		foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true))
			p.depth += delta;
		return 0;
	}

	// Destroys the root's direct children that are switched off (closed windows).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int UIReleaseInactive(IntPtr L)
	{
		GameObject root = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, root != null, "UIReleaseInactive", 1, "GameObject");

		for (int i = root.transform.childCount - 1; i >= 0; i--)
		{
			GameObject child = root.transform.GetChild(i).gameObject;
			if (!child.activeSelf)
				UnityEngine.Object.Destroy(child);
		}
		return 0;
	}

	// Puts the glyphs of text at size into the font's texture before they are drawn.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int FontRequestCharactersInTexture(IntPtr L)
	{
		Font font = Funcs.GetObj(L, 1) as Font;
		NeedParam(L, font != null, "FontRequestCharactersInTexture", 1, "Font");
		NeedParam(L, lDLL.lua_isstring(L, 2), "FontRequestCharactersInTexture", 2, "string");
		NeedParam(L, lDLL.lua_isnumber(L, 3), "FontRequestCharactersInTexture", 3, "number");

		font.RequestCharactersInTexture(lDLL.lua_tostring(L, 2), lDLL.lua_tointeger(L, 3));
		return 0;
	}

	// true opens the on-screen keyboard and keeps it; false closes the one kept.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int EnableAndroidKeyBoard(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "EnableAndroidKeyBoard", 1, "boolean");

		if (lDLL.lua_toboolean(L, 1))
			androidKeyboard = TouchScreenKeyboard.Open("");
		else if (androidKeyboard != null)
			androidKeyboard.active = false;
		return 0;
	}
}
