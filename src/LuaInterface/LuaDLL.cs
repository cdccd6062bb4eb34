using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace LuaInterface
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int LuaCSFunction(IntPtr L);

    /// <summary>A debug hook (lua_sethook): called by Lua with the state and its lua_Debug record.</summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LuaHook(IntPtr L, IntPtr ar);

    /// <summary>Lua 5.1's lua_Debug; lua_getinfo fills the fields its "what" letters name.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct lua_Debug
    {
        public int eventCode;
        public IntPtr name, namewhat, what, source;
        public int currentline, nups, linedefined, lastlinedefined;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)] public string short_src;
        int i_ci;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t) { }
    }

    public static class LuaIndexes
    {
        public const int LUA_REGISTRYINDEX = -10000;
        public const int LUA_GLOBALSINDEX = -10002;
    }

    public enum LuaTypes
    {
        LUA_TNONE = -1, LUA_TNIL = 0, LUA_TBOOLEAN = 1, LUA_TLIGHTUSERDATA = 2, LUA_TNUMBER = 3,
        LUA_TSTRING = 4, LUA_TTABLE = 5, LUA_TFUNCTION = 6, LUA_TUSERDATA = 7, LUA_TTHREAD = 8,
    }

    /// <summary>What LuaDLL.lua_error throws: the message that was on top of the Lua stack.</summary>
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    /// <summary>
    /// The Lua 5.1 C API over Debian's liblua5.1. The native lua_error is never called from C#:
    /// lua_error throws a LuaException, and every C# function reaches Lua through a trampoline
    /// that turns an exception into a Lua error raised by Lua code (see lua_pushstdcallcfunction).
    /// </summary>
    public static class LuaDLL
    {
        const string LIB = "liblua5.1.so.0";

        [DllImport(LIB)] public static extern IntPtr luaL_newstate();
        [DllImport(LIB)] public static extern void luaL_openlibs(IntPtr L);
        [DllImport(LIB)] public static extern void lua_close(IntPtr L);
        [DllImport(LIB)] static extern int luaL_loadbuffer(IntPtr L, byte[] buff, UIntPtr sz, string name);
        [DllImport(LIB)] public static extern int lua_gettop(IntPtr L);
        [DllImport(LIB)] public static extern void lua_settop(IntPtr L, int idx);
        [DllImport(LIB)] public static extern void lua_pushvalue(IntPtr L, int idx);
        [DllImport(LIB)] public static extern void lua_insert(IntPtr L, int idx);
        [DllImport(LIB)] public static extern void lua_remove(IntPtr L, int idx);
        [DllImport(LIB)] public static extern int lua_type(IntPtr L, int idx);
        [DllImport(LIB, EntryPoint = "lua_isnumber")] static extern int lua_isnumber_native(IntPtr L, int idx);
        [DllImport(LIB, EntryPoint = "lua_isstring")] static extern int lua_isstring_native(IntPtr L, int idx);
        [DllImport(LIB, EntryPoint = "lua_toboolean")] static extern int lua_toboolean_native(IntPtr L, int idx);
        [DllImport(LIB)] public static extern double lua_tonumber(IntPtr L, int idx);
        [DllImport(LIB, EntryPoint = "lua_tointeger")] static extern IntPtr lua_tointeger_native(IntPtr L, int idx);
        [DllImport(LIB, EntryPoint = "lua_tolstring")] static extern IntPtr lua_tolstring_native(IntPtr L, int idx, out UIntPtr len);
        [DllImport(LIB)] public static extern IntPtr lua_touserdata(IntPtr L, int idx);
        [DllImport(LIB, EntryPoint = "lua_objlen")] static extern UIntPtr lua_objlen_native(IntPtr L, int idx);
        [DllImport(LIB)] public static extern void lua_pushnil(IntPtr L);
        [DllImport(LIB)] public static extern void lua_pushnumber(IntPtr L, double n);
        [DllImport(LIB, EntryPoint = "lua_pushinteger")] static extern void lua_pushinteger_native(IntPtr L, IntPtr n);
        [DllImport(LIB, EntryPoint = "lua_pushlstring")] static extern void lua_pushlstring_native(IntPtr L, byte[] s, UIntPtr len);
        [DllImport(LIB, EntryPoint = "lua_pushboolean")] static extern void lua_pushboolean_native(IntPtr L, int b);
        [DllImport(LIB)] static extern void lua_pushcclosure(IntPtr L, IntPtr fn, int n);
        [DllImport(LIB, EntryPoint = "lua_getfield")] static extern void lua_getfield_native(IntPtr L, int idx, string k);
        [DllImport(LIB)] public static extern void lua_rawget(IntPtr L, int idx);
        [DllImport(LIB)] public static extern void lua_rawgeti(IntPtr L, int idx, int n);
        [DllImport(LIB)] public static extern void lua_createtable(IntPtr L, int narr, int nrec);
        [DllImport(LIB)] public static extern IntPtr lua_newuserdata(IntPtr L, UIntPtr size);
        [DllImport(LIB)] public static extern int lua_getmetatable(IntPtr L, int idx);
        [DllImport(LIB, EntryPoint = "lua_setfield")] static extern void lua_setfield_native(IntPtr L, int idx, string k);
        [DllImport(LIB)] public static extern void lua_rawset(IntPtr L, int idx);
        [DllImport(LIB)] public static extern void lua_rawseti(IntPtr L, int idx, int n);
        [DllImport(LIB)] public static extern int lua_setmetatable(IntPtr L, int idx);
        [DllImport(LIB)] public static extern int lua_pcall(IntPtr L, int nArgs, int nResults, int errFunc);
        [DllImport(LIB)] public static extern int luaL_ref(IntPtr L, int t);
        [DllImport(LIB)] public static extern void luaL_unref(IntPtr L, int t, int reference);
        [DllImport(LIB)] public static extern int lua_next(IntPtr L, int idx);
        [DllImport(LIB)] public static extern int lua_gc(IntPtr L, int what, int data);
        [DllImport(LIB)] public static extern int lua_sethook(IntPtr L, LuaHook f, int mask, int count);
        [DllImport(LIB)] public static extern int lua_getinfo(IntPtr L, string what, IntPtr ar);
        [DllImport(LIB)] public static extern int luaL_loadfile(IntPtr L, string filename);

        public static int luaL_loadbuffer(IntPtr L, string chunk, string name)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(chunk);
            return luaL_loadbuffer(L, bytes, (UIntPtr)bytes.Length, name);
        }

        public static void lua_pop(IntPtr L, int n) { lua_settop(L, -n - 1); }
        public static void lua_newtable(IntPtr L) { lua_createtable(L, 0, 0); }
        public static void lua_getglobal(IntPtr L, string name) { lua_getfield(L, LuaIndexes.LUA_GLOBALSINDEX, name); }
        public static void lua_setglobal(IntPtr L, string name) { lua_setfield(L, LuaIndexes.LUA_GLOBALSINDEX, name); }
        public static int lua_upvalueindex(int i) { return LuaIndexes.LUA_GLOBALSINDEX - i; }

        public static bool lua_isnil(IntPtr L, int idx) { return lua_type(L, idx) == (int)LuaTypes.LUA_TNIL; }
        public static bool lua_isnoneornil(IntPtr L, int idx) { return lua_type(L, idx) <= 0; }
        public static bool lua_isboolean(IntPtr L, int idx) { return lua_type(L, idx) == (int)LuaTypes.LUA_TBOOLEAN; }
        public static bool lua_istable(IntPtr L, int idx) { return lua_type(L, idx) == (int)LuaTypes.LUA_TTABLE; }
        public static bool lua_isfunction(IntPtr L, int idx) { return lua_type(L, idx) == (int)LuaTypes.LUA_TFUNCTION; }
        public static bool lua_isnumber(IntPtr L, int idx) { return lua_isnumber_native(L, idx) != 0; }
        public static bool lua_isstring(IntPtr L, int idx) { return lua_isstring_native(L, idx) != 0; }
        public static bool lua_isuserdata(IntPtr L, int idx)
        {
            int t = lua_type(L, idx);
            return t == (int)LuaTypes.LUA_TUSERDATA || t == (int)LuaTypes.LUA_TLIGHTUSERDATA;
        }

        public static bool lua_toboolean(IntPtr L, int idx) { return lua_toboolean_native(L, idx) != 0; }
        public static int lua_tointeger(IntPtr L, int idx) { return (int)(long)lua_tointeger_native(L, idx); }
        public static int lua_objlen(IntPtr L, int idx) { return (int)(ulong)lua_objlen_native(L, idx); }

        public static IntPtr lua_tolstring(IntPtr L, int idx, out int len)
        {
            IntPtr p = lua_tolstring_native(L, idx, out UIntPtr n);
            len = (int)(ulong)n;
            return p;
        }

        /// <summary>The raw bytes of a string (or number) at idx, null for any other value.</summary>
        public static byte[] lua_tolstring(IntPtr L, int idx)
        {
            IntPtr p = lua_tolstring(L, idx, out int len);
            if (p == IntPtr.Zero) return null;
            byte[] bytes = new byte[len];
            Marshal.Copy(p, bytes, 0, len);
            return bytes;
        }

        public static string lua_tostring(IntPtr L, int idx)
        {
            byte[] bytes = lua_tolstring(L, idx);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public static void lua_pushinteger(IntPtr L, int n) { lua_pushinteger_native(L, (IntPtr)n); }
        public static void lua_pushboolean(IntPtr L, bool b) { lua_pushboolean_native(L, b ? 1 : 0); }
        public static void lua_pushlstring(IntPtr L, byte[] s, int len) { lua_pushlstring_native(L, s ?? new byte[0], (UIntPtr)len); }

        public static void lua_pushstring(IntPtr L, string s)
        {
            if (s == null) { lua_pushnil(L); return; }
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            lua_pushlstring(L, bytes, bytes.Length);
        }

        /// <summary>Throws the message on top of the stack; the trampoline raises it in Lua.</summary>
        public static int lua_error(IntPtr L)
        {
            throw new LuaException(lua_tostring(L, -1) ?? "error object is not a string");
        }

        // t[k] and t[k] = v may run metamethods or raise "attempt to index", whose longjmp must not
        // cross a C# frame: a table with no metatable is accessed raw, anything else by these Lua
        // functions under lua_pcall, and their error comes back as a LuaException. v(t) keeps the
        // message free of a variable name, as when Lua's C API raises it.
        const string AccessChunk =
            "local function v(t) return t end return function(t, k) return v(t)[k] end, function(t, k, x) v(t)[k] = x end";
        const string AccessPrefix = "cs_access:1: ";

        static bool IsPlainTable(IntPtr L, int idx)
        {
            if (!lua_istable(L, idx)) return false;
            if (lua_getmetatable(L, idx) == 0) return true;
            lua_pop(L, 1);
            return false;
        }

        /// <summary>Pushes the getter (set false) or setter (set true) of AccessChunk, loaded once per state.</summary>
        static void PushAccess(IntPtr L, bool set)
        {
            lua_getfield_native(L, LuaIndexes.LUA_REGISTRYINDEX, "cs_get");
            if (lua_isnil(L, -1))
            {
                lua_pop(L, 1);
                luaL_loadbuffer(L, AccessChunk, "=cs_access");
                lua_pcall(L, 0, 2, 0);
                lua_setfield_native(L, LuaIndexes.LUA_REGISTRYINDEX, "cs_set");
                lua_setfield_native(L, LuaIndexes.LUA_REGISTRYINDEX, "cs_get");
                lua_getfield_native(L, LuaIndexes.LUA_REGISTRYINDEX, "cs_get");
            }
            if (set)
            {
                lua_pop(L, 1);
                lua_getfield_native(L, LuaIndexes.LUA_REGISTRYINDEX, "cs_set");
            }
        }

        /// <summary>Calls the accessor pushed below its nArgs arguments; on an error, drops the stack to keep slots and throws it.</summary>
        static void CallAccess(IntPtr L, int nArgs, int nResults, int keep)
        {
            if (lua_pcall(L, nArgs, nResults, 0) == 0) return;
            string msg = lua_tostring(L, -1) ?? "error object is not a string";
            lua_settop(L, keep);
            throw new LuaException(msg.StartsWith(AccessPrefix) ? msg.Substring(AccessPrefix.Length) : msg);
        }

        static int AbsIndex(IntPtr L, int idx)
        {
            return idx < 0 && idx > LuaIndexes.LUA_REGISTRYINDEX ? lua_gettop(L) + idx + 1 : idx;
        }

        /// <summary>Pops the key and pushes t[k] for the value t at idx.</summary>
        public static void lua_gettable(IntPtr L, int idx)
        {
            idx = AbsIndex(L, idx);
            if (IsPlainTable(L, idx)) { lua_rawget(L, idx); return; }
            int keep = lua_gettop(L) - 1;
            PushAccess(L, false);
            lua_pushvalue(L, idx);
            lua_pushvalue(L, -3);
            CallAccess(L, 2, 1, keep);
            lua_remove(L, -2);
        }

        /// <summary>Pushes t[k] for the value t at idx.</summary>
        public static void lua_getfield(IntPtr L, int idx, string k)
        {
            idx = AbsIndex(L, idx);
            if (IsPlainTable(L, idx)) { lua_getfield_native(L, idx, k); return; }
            PushAccess(L, false);
            lua_pushvalue(L, idx);
            lua_pushstring(L, k);
            CallAccess(L, 2, 1, lua_gettop(L) - 3);
        }

        /// <summary>Pops the key and the value above it and does t[k] = v for the value t at idx.</summary>
        public static void lua_settable(IntPtr L, int idx)
        {
            idx = AbsIndex(L, idx);
            if (IsPlainTable(L, idx) && !lua_isnil(L, -2) && !(lua_type(L, -2) == (int)LuaTypes.LUA_TNUMBER && double.IsNaN(lua_tonumber(L, -2))))
            {
                lua_rawset(L, idx);
                return;
            }
            int keep = lua_gettop(L) - 2;
            PushAccess(L, true);
            lua_pushvalue(L, idx);
            lua_pushvalue(L, -4);
            lua_pushvalue(L, -4);
            CallAccess(L, 3, 0, keep);
            lua_pop(L, 2);
        }

        /// <summary>Pops the value and does t[k] = v for the value t at idx.</summary>
        public static void lua_setfield(IntPtr L, int idx, string k)
        {
            idx = AbsIndex(L, idx);
            if (IsPlainTable(L, idx)) { lua_setfield_native(L, idx, k); return; }
            int keep = lua_gettop(L) - 1;
            PushAccess(L, true);
            lua_pushvalue(L, idx);
            lua_pushstring(L, k);
            lua_pushvalue(L, -4);
            CallAccess(L, 3, 0, keep);
            lua_pop(L, 1);
        }

        static readonly List<LuaCSFunction> functions = new List<LuaCSFunction>();
        static readonly LuaCSFunction trampoline = Trampoline;
        static readonly IntPtr trampolinePtr = Marshal.GetFunctionPointerForDelegate(trampoline);
        const string WrapperChunk =
            "local function check(ok, ...) if ok then return ... end error((...), 0) end\n" +
            "return function(f) return function(...) return check(f(...)) end end";

        /// <summary>
        /// Calls the C# function in a try block: true below its n results, or false and the message
        /// of any exception. No exception and no longjmp crosses this frame.
        /// </summary>
        static int Trampoline(IntPtr L)
        {
            try
            {
                LuaCSFunction f = functions[lua_tointeger(L, lua_upvalueindex(1))];
                int n = f(L);
                lua_pushboolean(L, true);
                lua_insert(L, -(n + 1));
                return n + 1;
            }
            catch (Exception e)
            {
                lua_pushboolean(L, false);
                lua_pushstring(L, e.Message);
                return 2;
            }
        }

        /// <summary>
        /// Pushes f as a Lua function: a Lua closure (made by the per-state wrapper factory) that
        /// calls the trampoline and turns its "false, message" into error(message, 0).
        /// The delegate is kept alive for the life of the process.
        /// </summary>
        public static void lua_pushstdcallcfunction(IntPtr L, LuaCSFunction f)
        {
            int id;
            lock (functions) { id = functions.Count; functions.Add(f); }
            lua_getfield_native(L, LuaIndexes.LUA_REGISTRYINDEX, "cs_wrapper");
            if (lua_isnil(L, -1))
            {
                lua_pop(L, 1);
                luaL_loadbuffer(L, WrapperChunk, "=cs_wrapper");
                lua_pcall(L, 0, 1, 0);
                lua_pushvalue(L, -1);
                lua_setfield_native(L, LuaIndexes.LUA_REGISTRYINDEX, "cs_wrapper");
            }
            lua_pushinteger(L, id);
            lua_pushcclosure(L, trampolinePtr, 1);
            lua_pcall(L, 1, 1, 0);
        }
    }
}
