/*
 * Exposes System.Text.EncodingInfo to Lua. Each callback reads the wrapped instance from stack
 * slot 1, pushes one property or result, and returns 1. Register builds the method table as global
 * mtEncodingInfo, plus a table mtpEncodingInfo whose __index points to it. SetMtLink must run
 * after Register, since it reads mtEncodingInfo and passes it, a named __gc table and a fresh
 * table to the Lua function createcstable before publishing global EncodingInfo.
 */
namespace LuaInterface
{
	using System;
	using System.Collections.Generic;

	public class LuaEncodingInfo
	{
		/// <summary>
		/// Refers to the same dictionary instance as LuaStatic.objs, not a copy.
		/// </summary>
		public static readonly Dictionary<long, object> objs = LuaStatic.objs;

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_CodePage(IntPtr L)
		{
			System.Text.EncodingInfo obj = Funcs.GetObj(L, 1) as System.Text.EncodingInfo;

			// If argument 1 is missing or of another type, the cast gives null; a traceback is
			// recorded and a Lua error is raised.
			if (obj == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}

			LuaDLL.lua_pushinteger(L, obj.CodePage);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_DisplayName(IntPtr L)
		{
			System.Text.EncodingInfo obj = Funcs.GetObj(L, 1) as System.Text.EncodingInfo;

			if (obj == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}

			LuaDLL.lua_pushstring(L, obj.DisplayName);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_Name(IntPtr L)
		{
			System.Text.EncodingInfo obj = Funcs.GetObj(L, 1) as System.Text.EncodingInfo;

			if (obj == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}

			LuaDLL.lua_pushstring(L, obj.Name);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int GetEncoding(IntPtr L)
		{
			System.Text.EncodingInfo obj = Funcs.GetObj(L, 1) as System.Text.EncodingInfo;

			if (obj == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}

			System.Text.Encoding o = obj.GetEncoding();
			// The default tag is the runtime type name, so a UTF8Encoding instance gets
			// "UTF8Encoding". A string at argument 2 replaces it, and Lua numbers also pass
			// lua_isstring.
			string t = o == null ? string.Empty : o.GetType().Name;

			if(LuaDLL.lua_isstring(L,2))
			{
				 t = LuaDLL.lua_tostring(L,2);
			}
			if (o == null)LuaStatic.addGameObject2Lua(L, null, string.Empty);
			else LuaStatic.addGameObject2Lua(L, o, t);
			return 1;
		}

		public static void Register(IntPtr L)
		{
		   
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushstdcallcfunction(L, get_CodePage);
			LuaDLL.lua_setfield(L, -2, "get_CodePage");
			LuaDLL.lua_pushstdcallcfunction(L, get_DisplayName);
			LuaDLL.lua_setfield(L, -2, "get_DisplayName");
			LuaDLL.lua_pushstdcallcfunction(L, get_Name);
			LuaDLL.lua_setfield(L, -2, "get_Name");
			LuaDLL.lua_pushstdcallcfunction(L, GetEncoding);
			LuaDLL.lua_setfield(L, -2, "GetEncoding");
			LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
			LuaDLL.lua_setfield(L, -2, "unbind");
			// Copies the table so it stays on the stack after setglobal pops the copy; it is still
			// needed below as the __index value.
			LuaDLL.lua_pushvalue(L, -1);
			LuaDLL.lua_setglobal(L, "mtEncodingInfo");

			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushvalue(L, -2);
			LuaDLL.lua_setfield(L, -2, "__index");
			LuaDLL.lua_setglobal(L, "mtpEncodingInfo");
			LuaDLL.lua_pop(L, 1);
		}
		
		public static void SetMtLink(IntPtr L)
		{
			LuaDLL.lua_getglobal(L, "mtEncodingInfo");
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushstring(L, "EncodingInfo");
			LuaDLL.lua_setfield(L, -2, "name");
			LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
			LuaDLL.lua_setfield(L, -2, "__gc");
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_getglobal(L, "createcstable");
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pcall(L, 3, 0, 0);
			// The stack holds mtEncodingInfo, the named table and the fresh table. This call makes
			// the fresh table the named table's metatable, then the named table becomes global
			// EncodingInfo.
			LuaDLL.lua_setmetatable(L, -2);
			LuaDLL.lua_setglobal(L, "EncodingInfo");
			LuaDLL.lua_pop(L, 1);
		}
	}
}
