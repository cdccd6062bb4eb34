/*
 * Wraps System.Text.EncoderFallback for Lua: the static ExceptionFallback and ReplacementFallback
 * instances, an instance's MaxCharCount, and CreateFallbackBuffer. Objects reach Lua through
 * LuaStatic.addGameObject2Lua together with a type-name string. Register and SetMtLink publish
 * mtEncoderFallback, mtpEncoderFallback and EncoderFallback, and Register must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaInterface;
using Object = UnityEngine.Object;
using ValueType = System.ValueType;
using System.Text;

namespace LuaInterface
{
	using Object = System.Object;

	public class LuaEncoderFallback
	{
		public static readonly Dictionary<long, Object> objs = LuaStatic.objs;

		/// <summary>
		/// This wraps a static property, so no Lua argument is read; the object is tagged with the
		/// base name EncoderFallback, not its runtime type.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_ExceptionFallback(IntPtr L)
		{

			if((object)EncoderFallback.ExceptionFallback==null)
			{
				LuaStatic.addGameObject2Lua(L,null,string.Empty);
			}
			else
			{
				LuaStatic.addGameObject2Lua(L,EncoderFallback.ExceptionFallback,"EncoderFallback");
			}
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_MaxCharCount(IntPtr L)
		{
			EncoderFallback self= Funcs.GetObj(L,1) as EncoderFallback;

			// Casting to object compares the reference itself, so no == overload takes part.
			if((object)self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);

				return 1;
			}

			LuaDLL.lua_pushinteger (L, self.MaxCharCount);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_ReplacementFallback(IntPtr L)
		{

			if((object)EncoderFallback.ReplacementFallback==null)
			{
				LuaStatic.addGameObject2Lua(L,null,string.Empty);
			}
			else
			{
				LuaStatic.addGameObject2Lua(L,EncoderFallback.ReplacementFallback,"EncoderFallback");
			}
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int CreateFallbackBuffer(IntPtr L)
		{
			EncoderFallback self= Funcs.GetObj(L,1) as EncoderFallback;
			if((object)self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			var _c_1 =  self.CreateFallbackBuffer();
			// By default the wrapper is tagged with the buffer's runtime type name, for example
			// EncoderReplacementFallbackBuffer for a buffer from ReplacementFallback.
			string _type=(_c_1==null)?string.Empty:_c_1.GetType().Name;
			// A string in argument 2 overrides that name; lua_isstring is also true for numbers,
			// so passing 5 tags the object as "5".
			if(LuaDLL.lua_isstring(L,2))
			{
				_type=LuaDLL.lua_tostring(L,2);
			}
			if((object)_c_1==null)
			{
				LuaStatic.addGameObject2Lua(L,null,string.Empty);
			}
			else
			{
				LuaStatic.addGameObject2Lua(L,_c_1,_type);
			}
			return 1;
		}


	/// <summary>
	/// The stack is balanced on exit, and the method table stays reachable only through
	/// mtEncoderFallback and mtpEncoderFallback.__index.
	/// </summary>
	public static void Register(IntPtr L) {
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_ExceptionFallback));
		LuaDLL.lua_setfield(L, -2, "get_ExceptionFallback");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_MaxCharCount));
		LuaDLL.lua_setfield(L, -2, "get_MaxCharCount");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_ReplacementFallback));
		LuaDLL.lua_setfield(L, -2, "get_ReplacementFallback");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(CreateFallbackBuffer));
		LuaDLL.lua_setfield(L, -2, "CreateFallbackBuffer");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
		LuaDLL.lua_setfield(L, -2, "unbind");

		LuaDLL.lua_pushvalue(L, -1);
		LuaDLL.lua_setglobal (L, "mtEncoderFallback");

		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushvalue(L, -2);
		LuaDLL.lua_setfield(L, -2, "__index");
		LuaDLL.lua_setglobal (L, "mtpEncoderFallback");

		LuaDLL.lua_pop(L, 1);
	}

	public static void SetMtLink(IntPtr L)
	{
		LuaDLL.lua_getglobal(L, "mtEncoderFallback"); 

		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstring(L, "EncoderFallback");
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

		LuaDLL.lua_setglobal (L, "EncoderFallback");
		LuaDLL.lua_pop (L, 1);
	}
}
}
