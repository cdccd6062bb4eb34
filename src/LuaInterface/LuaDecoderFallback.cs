/*
 * Exposes System.Text.DecoderFallback to Lua. Each callback reads its arguments from the Lua
 * stack, calls the .NET member and pushes one result. Register must run before SetMtLink, because
 * SetMtLink reads the global mtDecoderFallback that Register creates. Fallback and buffer
 * instances go back to Lua through LuaStatic.addGameObject2Lua, tagged with a type name.
 */
namespace LuaInterface
{
	using System;
	using System.Text;
	using System.Collections.Generic;

	public class LuaDecoderFallback
	{
		/// <summary>
		/// This is the same dictionary instance as LuaStatic.objs, not a copy.
		/// </summary>
		public static readonly Dictionary<long, object> objs = LuaStatic.objs;

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int get_ExceptionFallback(IntPtr L)
		{
			// This is a static property, so no stack argument is read, and the pushed label is
			// "DecoderFallback" rather than the runtime type name.
			if (DecoderFallback.ExceptionFallback == null)
			{
				LuaStatic.addGameObject2Lua(L, null);
			}
			else
			{
				LuaStatic.addGameObject2Lua(L, DecoderFallback.ExceptionFallback, "DecoderFallback");
			}

			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int get_MaxCharCount(IntPtr L)
		{
			// Index 1 is the self argument; anything that is not a DecoderFallback, including nil,
			// makes the as-cast yield null.
			var o = Funcs.GetObj(L, 1) as System.Text.DecoderFallback;

			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				// lua_error raises a Lua error and does not return normally, so the return below
				// it is not reached.
				LuaDLL.lua_error(L);
				return 1;
			}

			LuaDLL.lua_pushinteger(L, o.MaxCharCount);
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int get_ReplacementFallback(IntPtr L)
		{
			if (DecoderFallback.ReplacementFallback == null)
			{
				LuaStatic.addGameObject2Lua(L, null);
			}
			else
			{
				LuaStatic.addGameObject2Lua(L, DecoderFallback.ReplacementFallback, "DecoderFallback");
			}

			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int CreateFallbackBuffer(IntPtr L)
		{
			var o = Funcs.GetObj(L, 1) as System.Text.DecoderFallback;

			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}

			System.Text.DecoderFallbackBuffer ret = o.CreateFallbackBuffer();

			// A string at index 2 overrides the runtime type name used as the label, and so does a
			// number, since lua_isstring also accepts numbers.
			string typName =
				ret == null ?
				string.Empty : ret.GetType().Name;

			if (LuaDLL.lua_isstring(L, 2))
			{
				typName = LuaDLL.lua_tostring(L, 2);
			}

			if (ret == null)
			{
				LuaStatic.addGameObject2Lua(L, null);
			}
			else
			{
				LuaStatic.addGameObject2Lua(L, ret, typName);
			}

			return 1;
		}

		public static void Register(IntPtr L)
		{
			// The net stack effect is zero; the table built here is kept only through the globals
			// mtDecoderFallback and mtpDecoderFallback.
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushstdcallcfunction(L, get_ExceptionFallback);
			LuaDLL.lua_setfield(L, -2, "get_ExceptionFallback");
			LuaDLL.lua_pushstdcallcfunction(L, get_MaxCharCount);
			LuaDLL.lua_setfield(L, -2, "get_MaxCharCount");
			LuaDLL.lua_pushstdcallcfunction(L, get_ReplacementFallback);
			LuaDLL.lua_setfield(L, -2, "get_ReplacementFallback");
			LuaDLL.lua_pushstdcallcfunction(L, CreateFallbackBuffer);
			LuaDLL.lua_setfield(L, -2, "CreateFallbackBuffer");
			LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
			LuaDLL.lua_setfield(L, -2, "unbind");
			LuaDLL.lua_pushvalue(L, -1);
			LuaDLL.lua_setglobal(L, "mtDecoderFallback");
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushvalue(L, -2);
			LuaDLL.lua_setfield(L, -2, "__index");
			LuaDLL.lua_setglobal(L, "mtpDecoderFallback");
			LuaDLL.lua_pop(L, 1);
		}

		public static void SetMtLink(IntPtr L)
		{
			LuaDLL.lua_getglobal(L, "mtDecoderFallback");
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushstring(L, "DecoderFallback");
			LuaDLL.lua_setfield(L, -2, "name");
			LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
			LuaDLL.lua_setfield(L, -2, "__gc");
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_getglobal(L, "createcstable");
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pushvalue(L, -4);
			// createcstable receives mtDecoderFallback, the new name/__gc table and an empty
			// table, and returns nothing; the empty table then becomes the metatable of the global
			// DecoderFallback.
			LuaDLL.lua_pcall(L, 3, 0, 0);
			LuaDLL.lua_setmetatable(L, -2);
			LuaDLL.lua_setglobal(L, "DecoderFallback");
			LuaDLL.lua_pop(L, 1);
		}
	}
}
