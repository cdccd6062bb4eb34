using System.Collections.Generic;

/// <summary>The network session with the game server.</summary>
public class ECGameSession
{
    /// <summary>Protocol types that OnPrtc_GameDataSend hands to Lua's ProcessGameDataSend undecoded.</summary>
    public static readonly Dictionary<ushort, bool> GameDataSendFilterList = new Dictionary<ushort, bool>();
}
