/*
 * Registers a Lua binding named FileSecurity whose method table holds only unbind, so other
 * lookups can succeed only through the metatable link that SetMtLink adds.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using Object = System.Object;
#pragma warning disable 168
#pragma warning disable 414

namespace LuaInterface
{
    public class LuaFileSecurity
    {
        public static readonly Dictionary<long, Object> objs = LuaStatic.objs;

        /// <summary>
        /// Follows the same stack sequence as LuaFileInfo.Register: it leaves the globals
        /// mtFileSecurity and mtpFileSecurity, whose __index is mtFileSecurity, and restores the
        /// stack.
        /// </summary>
        public static void Register(IntPtr L)
        {
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
            LuaDLL.lua_setfield(L, -2, "unbind");
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtFileSecurity");
            LuaDLL.lua_newtable (L);
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpFileSecurity");
            LuaDLL.lua_pop(L, 1);
        }

        /// <summary>
        /// Follows the same order rule and stack sequence as LuaFileInfo.SetMtLink:
        /// mtpFileSystemSecurity must already exist, and the published global is FileSecurity.
        /// </summary>
        public static void SetMtLink(IntPtr L)
        {
            LuaDLL.lua_getglobal(L, "mtFileSecurity");
			LuaDLL.lua_getglobal(L, "mtpFileSystemSecurity");
            
            LuaDLL.lua_setmetatable(L, -2);
            LuaDLL.lua_newtable(L);


            LuaDLL.lua_pushstring(L, "FileSecurity");
            LuaDLL.lua_setfield(L, -2, "name");
            LuaDLL.lua_pushstdcallcfunction(L,LuaStatic.GameObjectGC);
            LuaDLL.lua_setfield(L, -2, "__gc");
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L, "createcstable");
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pcall(L, 3, 0, 0);
            LuaDLL.lua_setmetatable(L, -2);
            LuaDLL.lua_setglobal(L, "FileSecurity");
            LuaDLL.lua_pop(L, 1);
        }
    }
}
