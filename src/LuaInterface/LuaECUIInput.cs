/*
 * Gives Lua read and write access to the string field value of an ECUIInput, plus an isnil check
 * that looks the object up in LuaStatic.objs by its userdata pointer. SetMtLink also makes
 * mtpMonoBehaviour the metatable of mtECUIInput, so keys missing from this method table are looked
 * up through it; the MonoBehaviour binding and this Register must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaInterface;
using Object = UnityEngine.Object;
using ValueType = System.ValueType;
using EC;

namespace LuaInterface
{
	using Object = System.Object;

	public class LuaECUIInput
	{
		public static readonly Dictionary<long, Object> objs = LuaStatic.objs;

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_value(IntPtr L)
		{
			ECUIInput self= Funcs.GetObj(L,1) as ECUIInput;

			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);

				return 1;
			}

			LuaDLL.lua_pushstring (L, self.value);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int set_value(IntPtr L)
		{
			ECUIInput self= Funcs.GetObj(L,1) as ECUIInput;
			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			self.value = LuaDLL.lua_tostring(L, 2);
			return 0;
		}	
		/// <summary>
		/// Unlike the other callbacks, this one raises no error: it pushes true when the pointer
		/// has no entry in objs or the entry compares equal to null, otherwise false.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_isnil(IntPtr L)
		{
			IntPtr ptr=LuaDLL.lua_touserdata(L, 1);
			ECUIInput self=null;
			Object o=null;
			if(objs.TryGetValue(ptr.ToInt64(),out o))
			{
				// Direct cast, so an entry of another type throws InvalidCastException.
				self= (ECUIInput)o;
				LuaDLL.lua_pushboolean(L, self==null);
			}
			else
			{
				LuaDLL.lua_pushboolean(L, true);
			}
			return 1;
		}

	public static void Register(IntPtr L) {
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_value));
		LuaDLL.lua_setfield(L, -2, "get_value");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_value));
		LuaDLL.lua_setfield(L, -2, "set_value");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_isnil));
		LuaDLL.lua_setfield(L, -2, "get_isnil");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
		LuaDLL.lua_setfield(L, -2, "unbind");

		LuaDLL.lua_pushvalue(L, -1);
		LuaDLL.lua_setglobal (L, "mtECUIInput");

		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushvalue(L, -2);
		LuaDLL.lua_setfield(L, -2, "__index");
		LuaDLL.lua_setglobal (L, "mtpECUIInput");

		LuaDLL.lua_pop(L, 1);
	}

	public static void SetMtLink(IntPtr L)
	{
		LuaDLL.lua_getglobal(L, "mtECUIInput"); 
		// The stack is [mt, mtpMonoBehaviour]; setmetatable(-2) pops the second table and installs
		// it on mt.
		LuaDLL.lua_getglobal(L, "mtpMonoBehaviour"); 
		LuaDLL.lua_setmetatable(L, -2);

		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstring(L, "ECUIInput");
		LuaDLL.lua_setfield(L, -2, "name");

		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.GameObjectGC));
		LuaDLL.lua_setfield(L, -2, "__gc");

		LuaDLL.lua_newtable(L);
		LuaDLL.lua_getglobal(L, "createcstable");
		LuaDLL.lua_pushvalue(L, -4);
		LuaDLL.lua_pushvalue(L, -4);
		LuaDLL.lua_pushvalue(L, -4);

		LuaDLL.lua_pcall(L, 3, 0, 0);
		LuaDLL.lua_setmetatable(L, -2);

		LuaDLL.lua_setglobal (L, "ECUIInput");
		LuaDLL.lua_pop (L, 1);
	}
}
}
