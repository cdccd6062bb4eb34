/*
 * Binds the Lua type DynamicObj. It provides one isnil getter, which checks whether a userdata
 * maps to a non-null entry in LuaStatic.objs, plus the metatable wiring shared with other bound
 * types, chained to mtpMonoBehaviour.
 */
namespace LuaInterface
{
	using System;
	using UnityEngine;
	using System.Collections.Generic;

public class LuaDynamicObj
{
	public static readonly Dictionary<long, object> objs = LuaStatic.objs;

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	public static int get_isnil(IntPtr L)
	{
		// The userdata address at index 1 is the lookup key; a missing key and a stored null both
		// report isnil as true.
		IntPtr udata = LuaDLL.lua_touserdata(L, 1);
		DynamicObj obj = null;

		object tmp;

		if (LuaDynamicObj.objs.TryGetValue(udata.ToInt64(), out tmp))
		{
			// A non-null entry must be a DynamicObj, or this cast throws.
			obj = (DynamicObj)tmp;
			LuaDLL.lua_pushboolean(L, obj == null);
		}
		else
		{
			LuaDLL.lua_pushboolean(L, true);
		}

		return 1;
	}

	public static void Register(IntPtr L)
	{
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstdcallcfunction(L, get_isnil);
		LuaDLL.lua_setfield(L, -2, "get_isnil");
		LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
		LuaDLL.lua_setfield(L, -2, "unbind");
		LuaDLL.lua_pushvalue(L, -1);
		LuaDLL.lua_setglobal(L, "mtDynamicObj");
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushvalue(L, -2);
		LuaDLL.lua_setfield(L, -2, "__index");
		LuaDLL.lua_setglobal(L, "mtpDynamicObj");
		LuaDLL.lua_pop(L, 1);
	}

	public static void SetMtLink(IntPtr L)
	{
		LuaDLL.lua_getglobal(L, "mtDynamicObj");
		// Sets mtpMonoBehaviour as the metatable of mtDynamicObj, so names missing here are looked
		// up through it; that global must already exist.
		LuaDLL.lua_getglobal(L, "mtpMonoBehaviour");
		LuaDLL.lua_setmetatable(L, -2);
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstring(L, "DynamicObj");
		LuaDLL.lua_setfield(L, -2, "name");
		LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
		LuaDLL.lua_setfield(L, -2, "__gc");
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_getglobal(L, "createcstable");
		LuaDLL.lua_pushvalue(L, -4);
		LuaDLL.lua_pushvalue(L, -4);
		LuaDLL.lua_pushvalue(L, -4);
		LuaDLL.lua_pcall(L, 3, 0, 0);
		LuaDLL.lua_setmetatable(L, -2);
		LuaDLL.lua_setglobal(L, "DynamicObj");
		LuaDLL.lua_pop(L, 1);

	}
}
}
