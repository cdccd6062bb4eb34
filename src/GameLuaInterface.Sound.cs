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
		if (!lDLL.lua_isstring(L, 1))
		{
			lDLL.lua_pushstring(L, "RequestFx: param 1 must be string");
			lDLL.lua_error(L);
			return 1;
		}
		if (!lDLL.lua_istable(L, 2))
		{
			lDLL.lua_pushstring(L, "RequestFx: param 2 must be Vector3");
			lDLL.lua_error(L);
			return 1;
		}
		if (!lDLL.lua_isnumber(L, 3))
		{
			lDLL.lua_pushstring(L, "RequestFx: param 3 must be number");
			lDLL.lua_error(L);
			return 1;
		}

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
		if (!lDLL.lua_isstring(L, 1))
		{
			lDLL.lua_pushstring(L, "RequestSound: param 1 must be string");
			lDLL.lua_error(L);
			return 1;
		}
		if (!lDLL.lua_istable(L, 2))
		{
			lDLL.lua_pushstring(L, "RequestSound: param 2 must be Vector3");
			lDLL.lua_error(L);
			return 1;
		}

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
		if (!lDLL.lua_isboolean(L, 1))
		{
			lDLL.lua_pushstring(L, "SetSoundMute: param 1 must be boolean");
			lDLL.lua_error(L);
			return 1;
		}

		AudioListener.volume = lDLL.lua_toboolean(L, 1) ? 0f : 1f;
		return 0;
	}

	// The most sounds playing at once; a request beyond it gets nil.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetSoundMaxCount(IntPtr L)
	{
		if (!lDLL.lua_isnumber(L, 1))
		{
			lDLL.lua_pushstring(L, "SetSoundMaxCount: param 1 must be number");
			lDLL.lua_error(L);
			return 1;
		}

		SoundMan.MaxCount = lDLL.lua_tointeger(L, 1);
		return 0;
	}

	// Whether the skill's effect asset loads.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int CheckSkillGfx(IntPtr L)
	{
		if (!lDLL.lua_isstring(L, 1))
		{
			lDLL.lua_pushstring(L, "CheckSkillGfx: param 1 must be string");
			lDLL.lua_error(L);
			return 1;
		}

		lDLL.lua_pushboolean(L, ResCache.Load(lDLL.lua_tostring(L, 1)) != null);
		return 1;
	}
}
