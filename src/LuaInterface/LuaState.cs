using System;
using System.Text;

namespace LuaInterface
{
    /// <summary>One Lua state with the standard libraries; print goes to UnityEngine.Debug.Log while DebugStat.LuaOn.</summary>
    public class LuaState
    {
        public IntPtr L { get; private set; }

        public LuaState()
        {
            L = LuaDLL.luaL_newstate();
            LuaDLL.luaL_openlibs(L);
            LuaDLL.lua_pushstdcallcfunction(L, print);
            LuaDLL.lua_setglobal(L, "print");
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int print(IntPtr L)
        {
            if (!DebugStat.LuaOn) return 0;
            int n = LuaDLL.lua_gettop(L);
            StringBuilder sb = new StringBuilder();
            LuaDLL.lua_getglobal(L, "tostring");
            for (int i = 1; i <= n; i++)
            {
                LuaDLL.lua_pushvalue(L, -1);
                LuaDLL.lua_pushvalue(L, i);
                LuaDLL.lua_pcall(L, 1, 1, 0);
                if (i > 1) sb.Append('\t');
                sb.Append(LuaDLL.lua_tostring(L, -1));
                LuaDLL.lua_pop(L, 1);
            }
            LuaDLL.lua_pop(L, 1);
            UnityEngine.Debug.Log(sb.ToString());
            return 0;
        }

        /// <summary>
        /// Calls the function pushed below its nArgs arguments in protected mode with a traceback;
        /// a Lua error goes to Debug.LogError. Pops the function and its arguments.
        /// </summary>
        public void Call(int nArgs)
        {
            int func = LuaDLL.lua_gettop(L) - nArgs;
            LuaDLL.lua_getglobal(L, "debug");
            LuaDLL.lua_getfield(L, -1, "traceback");
            LuaDLL.lua_remove(L, -2);
            LuaDLL.lua_insert(L, func);
            if (LuaDLL.lua_pcall(L, nArgs, 0, func) != 0)
            {
                UnityEngine.Debug.LogError(LuaDLL.lua_tostring(L, -1));
                LuaDLL.lua_pop(L, 1);
            }
            LuaDLL.lua_remove(L, func);
        }

        /// <summary>Runs a chunk of Lua code; a load error goes to Debug.LogError.</summary>
        public void DoString(string chunk, string chunkName = "chunk")
        {
            Run(LuaDLL.luaL_loadbuffer(L, chunk, chunkName));
        }

        /// <summary>Runs a Lua file; a file that can't be read or loaded goes to Debug.LogError.</summary>
        public void DoFile(string path)
        {
            Run(LuaDLL.luaL_loadfile(L, path));
        }

        void Run(int loadStatus)
        {
            if (loadStatus != 0)
            {
                UnityEngine.Debug.LogError(LuaDLL.lua_tostring(L, -1));
                LuaDLL.lua_pop(L, 1);
                return;
            }
            Call(0);
        }

        public void Close()
        {
            if (L == IntPtr.Zero) return;
            LuaDLL.lua_close(L);
            L = IntPtr.Zero;
        }
    }
}
