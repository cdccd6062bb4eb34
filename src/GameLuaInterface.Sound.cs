using System;
using UnityEngine;
using LuaInterface;

using lDLL = LuaInterface.LuaDLL;
using lStat = LuaInterface.LuaStatic;

// Effects from the pool and one-shot sounds through SoundMan; the listener's mute.
public partial class GameLuaInterface
{
	// An effect from FxCacheMan at pos, playing for duration seconds; nil when the pool refuses.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RequestFx(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "RequestFx", 1, "string");
		NeedParam(L, lDLL.lua_istable(L, 2), "RequestFx", 2, "Vector3");
		NeedParam(L, lDLL.lua_isnumber(L, 3), "RequestFx", 3, "number");

		FxOne fx = FxCacheMan.Instance.RequestFx(lDLL.lua_tostring(L, 1), FxCacheMan.lodLevel);
		if (fx != null)
		{
			fx.transform.position = lStat.ReadVector3FromLua(L, 2);
			fx.Play((float)lDLL.lua_tonumber(L, 3));
		}
		lStat.addGameObject2Lua(L, fx, "FxOne");
		return 1;
	}

	// The AudioSource playing the sound at pos; nil while SoundMan's maximum play, or with no such sound.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RequestSound(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "RequestSound", 1, "string");
		NeedParam(L, lDLL.lua_istable(L, 2), "RequestSound", 2, "Vector3");

		lStat.addGameObject2Lua(L, SoundMan.Play(lDLL.lua_tostring(L, 1), lStat.ReadVector3FromLua(L, 2)), "AudioSource");
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetSoundMute(IntPtr L)
	{
		lDLL.lua_pushboolean(L, AudioListener.volume == 0f);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetSoundMute(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "SetSoundMute", 1, "boolean");

		AudioListener.volume = lDLL.lua_toboolean(L, 1) ? 0f : 1f;
		return 0;
	}

	// The most sounds playing at once; a request beyond it gets nil.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetSoundMaxCount(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "SetSoundMaxCount", 1, "number");

		SoundMan.MaxCount = lDLL.lua_tointeger(L, 1);
		return 0;
	}

	// Whether the skill's effect asset loads.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int CheckSkillGfx(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "CheckSkillGfx", 1, "string");

		lDLL.lua_pushboolean(L, ResCache.Load(lDLL.lua_tostring(L, 1)) != null);
		return 1;
	}
}
