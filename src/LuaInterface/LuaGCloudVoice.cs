/*
 * Exposes the voice engine factory to Lua: the only callback, GetEngine, fetches the engine from
 * GCloudVoice and pushes it wrapped, or pushes a null wrapper. Register and SetMtLink publish
 * mtGCloudVoice, mtpGCloudVoice and the GCloudVoice global in the same way as the effect bindings.
 */
using System;
using System.Collections.Generic;
using gcloud_voice;
using UnityEngine;
using LuaInterface;

namespace LuaInterface
{
	public class LuaGCloudVoice
	{
        public static readonly Dictionary<long, object> objs = LuaStatic.objs;

        /// <summary>
        /// An optional string at index 1 replaces the engine's runtime type name as its class name;
        /// a null engine ignores it.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetEngine(IntPtr L)
		{
			IGCloudVoice LuaReturn = GCloudVoice.GetEngine();
			string LuaReturn_class = LuaReturn == null ? string.Empty : LuaReturn.GetType().Name;
			if (LuaDLL.lua_isstring(L, 1)) {
				LuaReturn_class = LuaDLL.lua_tostring(L, 1);
			}
			if (LuaReturn == null) {
				LuaStatic.addGameObject2Lua(L, null, string.Empty);
			} else {
				LuaStatic.addGameObject2Lua(L, LuaReturn, LuaReturn_class);
			}
			return 1;
		}

		public static void Register(IntPtr L)
        {
			LuaDLL.lua_newtable(L);

			LuaDLL.lua_pushstdcallcfunction(L, GetEngine);
			LuaDLL.lua_setfield(L, -2, "GetEngine");

            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
            LuaDLL.lua_setfield(L, -2, "unbind");

			LuaDLL.lua_pushvalue(L, -1);
			LuaDLL.lua_setglobal(L, "mtGCloudVoice");

			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushvalue(L, -2);
			LuaDLL.lua_setfield(L, -2, "__index");
			LuaDLL.lua_setglobal(L, "mtpGCloudVoice");

			LuaDLL.lua_pop(L, 1);
		}

		/// <summary>
		/// Unlike the effect bindings, this sets no metatable on mtGCloudVoice, so that table
		/// resolves only GetEngine and unbind.
		/// </summary>
		public static void SetMtLink(IntPtr L)
		{
            LuaDLL.lua_getglobal(L, "mtGCloudVoice");

			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushstring(L, "GCloudVoice");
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
			LuaDLL.lua_setglobal(L, "GCloudVoice");

			LuaDLL.lua_pop(L, 1);
		}
	}
}
