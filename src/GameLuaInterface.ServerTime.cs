/*
 * Lua access to the server clock kept by TimeMgr: two getters in milliseconds and a setter for the
 * time zone bias.
 */
using System;

using lDLL = LuaInterface.LuaDLL;

public partial class GameLuaInterface
{
    //服务器最近一次时间戳的GMT毫秒数
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int GetServerSendTime(nint L)
    {
        lDLL.lua_pushnumber(L, ECGameInst.Instance.TimeMgr.ServerSendTime);
        return 1;
    }

    //服务器时间减本地时间(毫秒)
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int GetServerDeltaTime(nint L)
    {
        lDLL.lua_pushnumber(L, ECGameInst.Instance.TimeMgr.DeltaTime);
        return 1;
    }

    //设置服务器时区(分钟, 本地 = GMT - bias)
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int SetTimeZoneBias(nint L)
    {
        NeedParam(L, lDLL.lua_isnumber(L, 1), "SetTimeZoneBias", 1, "number");
        // Example: a bias of -480 puts local time 480 minutes, or 8 hours, ahead of GMT. A
        // fractional bias is reduced to an integer.
        ECGameInst.Instance.TimeMgr.TimeZoneBias = lDLL.lua_tointeger(L, 1);
        return 0;
    }
}
