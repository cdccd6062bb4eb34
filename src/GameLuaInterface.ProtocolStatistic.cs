/*
 * Lua switch for per-type protocol statistics. Turning it on only sets the flag. Turning it off
 * also reports and empties both tables.
 */
using System;
using System.Collections.Generic;

using lDLL = LuaInterface.LuaDLL;

public partial class GameLuaInterface
{
    // Counted by OnPrtc_GameDataSend while m_bProtoStaticEnable is set: calls and milliseconds per type.
    static bool m_bProtoStaticEnable;
    static readonly Dictionary<ushort, int> protocols = new Dictionary<ushort, int>();
    static readonly Dictionary<ushort, double> proto_times = new Dictionary<ushort, double>();

    //协议统计开关, 关闭时输出 "type count ms" 并清空
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int ProtocolStatistic(nint L)
    {
        NeedParam(L, lDLL.lua_isboolean(L, 1), "ProtocolStatistic", 1, "boolean");
        // Turning it on does not clear the tables. A run that starts after an off call begins
        // empty, because the off call emptied them.
        m_bProtoStaticEnable = lDLL.lua_toboolean(L, 1);
        if (!m_bProtoStaticEnable)
        {
            foreach (KeyValuePair<ushort, int> p in protocols)
                UnityEngine.Debug.Log(p.Key + " " + p.Value + " " + proto_times[p.Key].ToString("F3"));
            protocols.Clear();
            proto_times.Clear();
        }
        return 0;
    }
}
