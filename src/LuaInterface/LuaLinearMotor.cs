/*
 * Registers a Lua binding for LinearMotor that adds no members of its own: only get_isnil and the
 * shared unbind callback. SetMtLink chains its table to mtpMotor so other lookups fall through to
 * that parent table.
 */
namespace LuaInterface
{
    using System;
    using System.Collections.Generic;

    public class LuaLinearMotor
    {
        public static readonly Dictionary<long, object> objs = LuaStatic.objs;

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_isnil(IntPtr L)
        {
            IntPtr ptr = LuaDLL.lua_touserdata(L, 1);
            LinearMotor item = null;
            object o = null;
            // The key is the userdata address from slot 1. A found entry is cast to LinearMotor,
            // which throws for another type. A missing entry, or a null entry under the type's ==
            // operator, returns true.
            if (objs.TryGetValue(ptr.ToInt64(), out o))
            {
                item = (LinearMotor) o;
                LuaDLL.lua_pushboolean(L, item == null);
                return 1;
            }
            LuaDLL.lua_pushboolean(L, true);
            return 1;
        }

        public static void Register(IntPtr L)
        {
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLinearMotor.get_isnil));
            LuaDLL.lua_setfield(L, -2, "get_isnil");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
            LuaDLL.lua_setfield(L, -2, "unbind");
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtLinearMotor");
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpLinearMotor");
            LuaDLL.lua_pop(L, 1);
        }

        /// <summary>
        /// Must follow Register and the Register that sets mtpMotor. It builds the global
        /// LinearMotor with name and __gc fields and a metatable filled by createcstable.
        /// </summary>
        public static void SetMtLink(IntPtr L)
        {
            LuaDLL.lua_getglobal(L, "mtLinearMotor");
            LuaDLL.lua_getglobal(L, "mtpMotor");
            LuaDLL.lua_setmetatable(L, -2);
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L, "LinearMotor");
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
            LuaDLL.lua_setglobal(L, "LinearMotor");
            LuaDLL.lua_pop(L, 1);
        }
    }
}
