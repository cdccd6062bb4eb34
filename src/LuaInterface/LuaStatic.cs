using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace LuaInterface
{
    /// <summary>
    /// The table of C# objects handed to Lua: each is a full userdata whose address keys its entry
    /// in objs, with the metatable of the Lua class table that binds its type.
    /// </summary>
    public static class LuaStatic
    {
        public static readonly Dictionary<long, object> objs = new Dictionary<long, object>();

        public static void addGameObject2Lua(IntPtr L, object obj, string typeName = null)
        {
            if (obj == null || (obj is UnityEngine.Object uo && !uo)) { LuaDLL.lua_pushnil(L); return; }
            IntPtr udata = LuaDLL.lua_newuserdata(L, (UIntPtr)4);
            objs[udata.ToInt64()] = obj;
            if (string.IsNullOrEmpty(typeName)) typeName = obj.GetType().Name;
            LuaDLL.lua_getglobal(L, typeName);
            // A runtime type with no bound class of its own takes that of its nearest bound base.
            for (Type t = obj.GetType().BaseType; !LuaDLL.lua_istable(L, -1) && t != null && typeName == obj.GetType().Name; t = t.BaseType)
            {
                LuaDLL.lua_pop(L, 1);
                LuaDLL.lua_getglobal(L, t.Name);
            }
            if (!LuaDLL.lua_istable(L, -1))
            {
                // A type with no bound class gets a plain metatable that only releases the entry.
                LuaDLL.lua_pop(L, 1);
                LuaDLL.lua_getfield(L, LuaIndexes.LUA_REGISTRYINDEX, "cs_plainmt");
                if (LuaDLL.lua_isnil(L, -1))
                {
                    LuaDLL.lua_pop(L, 1);
                    LuaDLL.lua_newtable(L);
                    LuaDLL.lua_pushstdcallcfunction(L, GameObjectGC);
                    LuaDLL.lua_setfield(L, -2, "__gc");
                    LuaDLL.lua_pushvalue(L, -1);
                    LuaDLL.lua_setfield(L, LuaIndexes.LUA_REGISTRYINDEX, "cs_plainmt");
                }
            }
            LuaDLL.lua_setmetatable(L, -2);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GameObjectGC(IntPtr L)
        {
            RemoveGameObject(LuaDLL.lua_touserdata(L, 1));
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int removeGameObjectFrameCache(IntPtr L)
        {
            RemoveGameObject(LuaDLL.lua_touserdata(L, 1));
            return 0;
        }

        public static bool GetObj(IntPtr udata, out object obj)
        {
            return objs.TryGetValue(udata.ToInt64(), out obj);
        }

        public static void RemoveGameObject(IntPtr udata)
        {
            objs.Remove(udata.ToInt64());
        }

        /// <summary>Pushes msg followed by the Lua call stack (debug.traceback).</summary>
        public static void traceback(IntPtr L, string msg)
        {
            LuaDLL.lua_getglobal(L, "debug");
            LuaDLL.lua_getfield(L, -1, "traceback");
            LuaDLL.lua_remove(L, -2);
            LuaDLL.lua_pushstring(L, msg);
            LuaDLL.lua_pushinteger(L, 2);
            if (LuaDLL.lua_pcall(L, 2, 1, 0) != 0 || !LuaDLL.lua_isstring(L, -1))
            {
                LuaDLL.lua_pop(L, 1);
                LuaDLL.lua_pushstring(L, msg);
            }
        }

        /// <summary>The first GameObject named name below root, searched depth-first; null if none.</summary>
        public static UnityEngine.GameObject FindChild(UnityEngine.GameObject root, string name)
        {
            UnityEngine.Transform t = root.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                UnityEngine.GameObject child = t.GetChild(i).gameObject;
                if (child.name == name) return child;
                child = FindChild(child, name);
                if (child != null) return child;
            }
            return null;
        }

        /// <summary>Reads a table {x=, y=, z=} at idx; missing fields read as 0.</summary>
        public static UnityEngine.Vector3 ReadVector3FromLua(IntPtr L, int idx)
        {
            if (idx < 0) idx = LuaDLL.lua_gettop(L) + idx + 1;
            LuaDLL.lua_getfield(L, idx, "x");
            LuaDLL.lua_getfield(L, idx, "y");
            LuaDLL.lua_getfield(L, idx, "z");
            UnityEngine.Vector3 v = new UnityEngine.Vector3((float)LuaDLL.lua_tonumber(L, -3),
                (float)LuaDLL.lua_tonumber(L, -2), (float)LuaDLL.lua_tonumber(L, -1));
            LuaDLL.lua_pop(L, 3);
            return v;
        }
    }

    public static class Funcs
    {
        /// <summary>The C# value at idx: a userdata's object, a string, a double, a bool, or null.</summary>
        public static object GetObj(IntPtr L, int idx)
        {
            switch ((LuaTypes)LuaDLL.lua_type(L, idx))
            {
                case LuaTypes.LUA_TUSERDATA:
                case LuaTypes.LUA_TLIGHTUSERDATA:
                    LuaStatic.GetObj(LuaDLL.lua_touserdata(L, idx), out object obj);
                    return obj;
                case LuaTypes.LUA_TSTRING: return LuaDLL.lua_tostring(L, idx);
                case LuaTypes.LUA_TNUMBER: return LuaDLL.lua_tonumber(L, idx);
                case LuaTypes.LUA_TBOOLEAN: return LuaDLL.lua_toboolean(L, idx);
                default: return null;
            }
        }

        /// <summary>
        /// Copies items[from .. from+count) back into the script's table at idx (an absolute index)
        /// as entries from+1 on, each as its script object: what a .NET call wrote into an array
        /// built from that table.
        /// </summary>
        public static void SetArray(IntPtr L, int idx, Array items, int from, int count)
        {
            for (int i = from; i < from + count; i++)
            {
                LuaDLL.lua_pushinteger(L, i + 1);
                LuaStatic.addGameObject2Lua(L, items.GetValue(i));
                LuaDLL.lua_settable(L, idx);
            }
        }
    }

    public struct LuaL_Reg
    {
        public string name;
        public LuaCSFunction func;

        public LuaL_Reg(string name, LuaCSFunction func)
        {
            this.name = name;
            this.func = func;
        }

        /// <summary>Puts each function into the global table libName, made if it does not exist.</summary>
        public static void LuaL_SetFuncs(IntPtr L, string libName, LuaL_Reg[] funcs)
        {
            LuaDLL.lua_getglobal(L, libName);
            if (!LuaDLL.lua_istable(L, -1))
            {
                LuaDLL.lua_pop(L, 1);
                LuaDLL.lua_newtable(L);
                LuaDLL.lua_pushvalue(L, -1);
                LuaDLL.lua_setglobal(L, libName);
            }
            foreach (LuaL_Reg reg in funcs)
            {
                LuaDLL.lua_pushstdcallcfunction(L, reg.func);
                LuaDLL.lua_setfield(L, -2, reg.name);
            }
            LuaDLL.lua_pop(L, 1);
        }
    }

    /// <summary>A byte buffer handed to Lua as "ByteArray".</summary>
    public class ByteArray
    {
        public byte[] bytes;

        public ByteArray(byte[] bytes) { this.bytes = bytes; }
    }

    /// <summary>64-bit integers travel to and from Lua as 8-byte little-endian strings.</summary>
    public static class LuaUInt64
    {
        public static byte[] UInt64ToBytes(ulong v) { return BitConverter.GetBytes(v); }

        public static ulong BytesToUInt64(byte[] b) { return BitConverter.ToUInt64(b, 0); }
    }

    /// <summary>
    /// Times Lua functions through a call/return hook: per function ("chunk:line" where it is defined), its calls
    /// and the milliseconds from call to return. Stop logs "function calls ms", largest time first.
    /// </summary>
    public class LuaProfiler
    {
        const int LUA_HOOKCALL = 0, LUA_HOOKTAILRET = 4, LUA_MASKCALL = 1, LUA_MASKRET = 2;

        class Entry { public int calls; public long ticks; }

        // Kept alive here: Lua holds only its function pointer.
        static readonly LuaHook hook = Hook;
        static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        // The functions entered and not yet returned, per Lua thread (a coroutine keeps its own).
        static readonly Dictionary<IntPtr, Stack<KeyValuePair<string, long>>> open = new Dictionary<IntPtr, Stack<KeyValuePair<string, long>>>();
        static bool running;

        public static void Start(IntPtr L)
        {
            entries.Clear();
            open.Clear();
            running = true;
            LuaDLL.lua_sethook(L, hook, LUA_MASKCALL | LUA_MASKRET, 0);
        }

        public static void Stop(IntPtr L)
        {
            LuaDLL.lua_sethook(L, null, 0, 0);
            running = false;
            List<KeyValuePair<string, Entry>> list = new List<KeyValuePair<string, Entry>>(entries);
            list.Sort((a, b) => b.Value.ticks.CompareTo(a.Value.ticks));
            foreach (KeyValuePair<string, Entry> e in list)
                UnityEngine.Debug.Log(e.Key + " " + e.Value.calls + " " + (e.Value.ticks * 1000.0 / Stopwatch.Frequency).ToString("F3"));
            entries.Clear();
            open.Clear();
        }

        // Runs inside the Lua VM as a C callback, so no exception may leave it. Coroutines made while
        // hooked keep the hook after Stop; it then does nothing.
        static void Hook(IntPtr L, IntPtr ar)
        {
            try
            {
                if (!running) return;
                Stack<KeyValuePair<string, long>> stack;
                if (!open.TryGetValue(L, out stack)) open[L] = stack = new Stack<KeyValuePair<string, long>>();
                int ev = Marshal.ReadInt32(ar);
                if (ev == LUA_HOOKTAILRET)
                {
                    // The end of a function that made a tail call.
                    if (stack.Count > 0) Count(stack.Pop());
                    return;
                }
                LuaDLL.lua_getinfo(L, "S", ar);
                lua_Debug d = Marshal.PtrToStructure<lua_Debug>(ar);
                string key = d.short_src + ":" + d.linedefined;
                if (ev == LUA_HOOKCALL)
                {
                    stack.Push(new KeyValuePair<string, long>(key, Stopwatch.GetTimestamp()));
                    return;
                }
                // A return. An error leaves functions with no return hook: their frames above this
                // one's are dropped. A function entered before Start is not on the stack.
                foreach (KeyValuePair<string, long> f in stack)
                {
                    if (f.Key != key) continue;
                    while (stack.Peek().Key != key) stack.Pop();
                    Count(stack.Pop());
                    return;
                }
            }
            catch (Exception) { }
        }

        static void Count(KeyValuePair<string, long> f)
        {
            Entry e;
            if (!entries.TryGetValue(f.Key, out e)) entries[f.Key] = e = new Entry();
            e.calls++;
            e.ticks += Stopwatch.GetTimestamp() - f.Value;
        }
    }
}
