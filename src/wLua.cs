/// <summary>The running Lua state: set by ECGameInst at start, null before it and after shutdown.</summary>
public static class wLua
{
    public static LuaInterface.LuaState L { get; set; }
}
