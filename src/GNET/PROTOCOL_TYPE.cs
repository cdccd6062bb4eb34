/*
 * Names the protocol type numbers as an unsigned 16-bit enum; the values are sparse, and C# still
 * lets an unlisted number be cast here, just without a name.
 */
namespace GNET
{
    /// <summary>Protocol types of the game-data packets (the payload's first UInt16).</summary>
    public enum PROTOCOL_TYPE : ushort
    {
        PRO_TIMESTAMP = 1,
        PRO_OBJECT_MOVE = 20,
        PRO_OBJECT_TURN = 21,
        PRO_OBJECT_STOP_SESSION = 22,
        PRO_NOTIFYPROP = 36,
        PRO_OBJECT_PERFORM_SKILL = 86,
        PRO_OBJECT_BEATTACKED = 117,
        PRO_OBJECT_BEHURT = 118,
        PRO_PLAYER_TEAM_FOLLOWMOVE = 200,
        PRO_PLAYER_ENTERTEAMFOLLOW = 201,
        PRO_PLAYER_LEAVETEAMFOLLOW = 202,
    }
}
