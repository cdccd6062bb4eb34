/*
 * Exposes a Unity Light's properties to Lua as static C callbacks. Each callback reads the wrapped
 * object from Lua stack slot 1 and, for setters, the new value from slot 2. Register gathers the
 * callbacks into a method table, published as mtLight, and into a proxy, mtpLight, whose __index
 * is that table. SetMtLink must run afterwards: it chains mtLight to mtpBehaviour and builds the
 * global Light table.
 */
namespace LuaInterface
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class LuaLight
    {
        /// <summary>
        /// This is the same dictionary instance as LuaStatic.objs, so changes made there are seen
        /// here. get_isnil looks it up by a userdata address converted to a long.
        /// </summary>
        public static readonly Dictionary<long, object> objs = LuaStatic.objs;

        /// <summary>
        /// The attribute lets native Lua call this static method through a LuaCSFunction delegate
        /// on ahead-of-time compiled platforms. The returned int is the number of values pushed for
        /// the Lua caller.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_type(IntPtr L)
        {
            // The as cast gives null both when nothing resolves and when slot 1 holds another
            // type, so both cases take the error path.
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                // In standard Lua, lua_error unwinds out of this function, so the return after it
                // is not reached on this path.
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            LuaDLL.lua_pushinteger(L, (int) obj.type);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_type(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // LightType crosses to Lua as its underlying integer; get_type pushes it the same way.
            // A non-numeric argument reads as 0, and the cast accepts any integer without a range
            // check.
            obj.type = (LightType) LuaDLL.lua_tointeger(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_color(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // The Color struct is boxed and handed over with the type name "Color", the same path
            // get_cookie uses for textures.
            LuaStatic.addGameObject2Lua(L, obj.color, "Color");
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_color(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // A nil or missing value resets the colour to new Color(), with all four channels 0.
            // Any other value must unbox as a Color, or the cast throws.
            if (!LuaDLL.lua_isnoneornil(L, 2))
            {
                obj.color = (Color) Funcs.GetObj(L, 2);
                return 0;
            }
            obj.color = new Color();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_intensity(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            LuaDLL.lua_pushnumber(L, obj.intensity);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_intensity(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // The Lua double is narrowed to float, and a non-numeric argument gives 0. cookieSize,
            // shadowStrength and shadowBias are converted the same way.
            obj.intensity = (float) LuaDLL.lua_tonumber(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_cookie(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Unity's overloaded == also treats a destroyed texture as null, so that case pushes
            // null with an empty type name instead of a "Texture" wrapper.
            if (obj.cookie == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
                return 1;
            }
            LuaStatic.addGameObject2Lua(L, obj.cookie, "Texture");
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_cookie(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // A nil or missing argument clears the cookie. An object of a type other than Texture
            // makes the cast throw.
            if (!LuaDLL.lua_isnoneornil(L, 2))
            {
                obj.cookie = (Texture) Funcs.GetObj(L, 2);
                return 0;
            }
            obj.cookie = null;
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_cookieSize(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            LuaDLL.lua_pushnumber(L, obj.cookieSize);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_cookieSize(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            obj.cookieSize = (float) LuaDLL.lua_tonumber(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_shadows(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            LuaDLL.lua_pushinteger(L, (int) obj.shadows);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_shadows(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // This is the same integer round trip as set_type, applied to LightShadows.
            obj.shadows = (LightShadows) LuaDLL.lua_tointeger(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_shadowStrength(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            LuaDLL.lua_pushnumber(L, obj.shadowStrength);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_shadowStrength(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            obj.shadowStrength = (float) LuaDLL.lua_tonumber(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_shadowBias(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            LuaDLL.lua_pushnumber(L, obj.shadowBias);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_shadowBias(IntPtr L)
        {
            Light obj = Funcs.GetObj(L, 1) as Light;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            obj.shadowBias = (float) LuaDLL.lua_tonumber(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_isnil(IntPtr L)
        {
            // Slot 1 is read as raw userdata, and its address widened to a long is the key into
            // objs. No type check runs before the lookup.
            IntPtr ptr = LuaDLL.lua_touserdata(L, 1);
            Light item = null;
            object o = null;
            // A found entry is cast to Light, which throws if it holds another type. Unity's
            // overloaded == then reports a destroyed Light as null, so Lua sees true.
            if (objs.TryGetValue(ptr.ToInt64(), out o))
            {
                item = (Light) o;
                LuaDLL.lua_pushboolean(L, item == null);
                return 1;
            }
            LuaDLL.lua_pushboolean(L, true);
            return 1;
        }

        /// <summary>
        /// Must run before SetMtLink, which reads the mtLight global set here.
        /// </summary>
        public static void Register(IntPtr L)
        {
            // Each push and setfield pair below stores one callback under its Lua name and pops
            // it, keeping the method table on top. unbind maps to the shared
            // LuaStatic.removeGameObjectFrameCache.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.get_type));
            LuaDLL.lua_setfield(L, -2, "get_type");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.set_type));
            LuaDLL.lua_setfield(L, -2, "set_type");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.get_color));
            LuaDLL.lua_setfield(L, -2, "get_color");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.set_color));
            LuaDLL.lua_setfield(L, -2, "set_color");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.get_intensity));
            LuaDLL.lua_setfield(L, -2, "get_intensity");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.set_intensity));
            LuaDLL.lua_setfield(L, -2, "set_intensity");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.get_cookie));
            LuaDLL.lua_setfield(L, -2, "get_cookie");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.set_cookie));
            LuaDLL.lua_setfield(L, -2, "set_cookie");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.get_cookieSize));
            LuaDLL.lua_setfield(L, -2, "get_cookieSize");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.set_cookieSize));
            LuaDLL.lua_setfield(L, -2, "set_cookieSize");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.get_shadows));
            LuaDLL.lua_setfield(L, -2, "get_shadows");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.set_shadows));
            LuaDLL.lua_setfield(L, -2, "set_shadows");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.get_shadowStrength));
            LuaDLL.lua_setfield(L, -2, "get_shadowStrength");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.set_shadowStrength));
            LuaDLL.lua_setfield(L, -2, "set_shadowStrength");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.get_shadowBias));
            LuaDLL.lua_setfield(L, -2, "get_shadowBias");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.set_shadowBias));
            LuaDLL.lua_setfield(L, -2, "set_shadowBias");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLight.get_isnil));
            LuaDLL.lua_setfield(L, -2, "get_isnil");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
            LuaDLL.lua_setfield(L, -2, "unbind");
            // lua_setglobal consumes the copy, so the method table itself stays on the stack for
            // the proxy step.
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtLight");
            // The stack is now [methods, proxy]. The proxy gets __index = methods and is popped
            // into mtpLight. The final pop removes methods, so the stack ends as it began.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpLight");
            LuaDLL.lua_pop(L, 1);
        }

        /// <summary>
        /// mtpBehaviour must already be set by its own Register call. If it is nil,
        /// lua_setmetatable removes mtLight's metatable instead of linking it.
        /// </summary>
        public static void SetMtLink(IntPtr L)
        {
            // This makes mtpBehaviour the metatable of mtLight and pops it, so names missing from
            // mtLight are looked up through mtpBehaviour's __index.
            LuaDLL.lua_getglobal(L, "mtLight");
            LuaDLL.lua_getglobal(L, "mtpBehaviour");
            LuaDLL.lua_setmetatable(L, -2);
            // The new table T receives name = "Light" and __gc = LuaStatic.GameObjectGC, and later
            // becomes the global Light.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L, "Light");
            LuaDLL.lua_setfield(L, -2, "name");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.GameObjectGC));
            LuaDLL.lua_setfield(L, -2, "__gc");
            // The stack is [mtLight, T, M, createcstable]. As the stack grows, each pushvalue(-4)
            // copies mtLight, T and M in turn, so pcall runs createcstable(mtLight, T, M) and
            // keeps no results.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L, "createcstable");
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pcall(L, 3, 0, 0);
            // M becomes T's metatable and is popped. T is stored as the global Light, and the last
            // pop drops mtLight to balance the stack.
            LuaDLL.lua_setmetatable(L, -2);
            LuaDLL.lua_setglobal(L, "Light");
            LuaDLL.lua_pop(L, 1);
        }
    }
}
