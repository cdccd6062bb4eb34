/*
 * Exercises the Lua-facing GameUtil functions through the LuaTest base, whose Lua helper returns a
 * chunk's results joined by commas. The constructor installs Lua recorders for the protocol
 * handlers, each leaving its name and arguments as text in the global `last`. Packet frames a
 * payload into a CommonData and publishes it to Lua as `cd`; Send pushes it through
 * GameUtil.OnPrtc_GameDataSend and returns what was recorded. The other tests cover the server
 * clock taken from timestamp packets, date helpers, sleep-timeout controllers, floating HUD labels
 * and per-type protocol counts.
 */
using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>GameUtil core: protocol dispatch, server time, sleep controllers, HUD text.</summary>
public class GameUtilCoreTests : LuaTest
{
    /// <summary>
    /// The serializer recurses into nested tables and sorts keys by their string form, so expected
    /// strings list fields alphabetically whatever order the handler filled them in; string order
    /// would put 10 before 2, but no recorded table here reaches ten entries. ProcessGameDataSend
    /// reads one Int32 from the reader it is given, so any packet that reaches it must carry at
    /// least four bytes after the type.
    /// </summary>
    public GameUtilCoreTests()
    {
        // Each handler records its name and arguments; tables (the reused cache tables) are
        // written out sorted by key and emptied.
        Lua(@"local function ser(v)
                if type(v) ~= 'table' then return tostring(v) end
                local keys, out = {}, {}
                for k in pairs(v) do keys[#keys + 1] = k end
                table.sort(keys, function(a, b) return tostring(a) < tostring(b) end)
                for _, k in ipairs(keys) do out[#out + 1] = k .. '=' .. ser(v[k]) v[k] = nil end
                return '{' .. table.concat(out, ',') .. '}'
            end
            for _, name in ipairs({'OnObjectMove', 'OnPlayerTeamFollowMove', 'OnPlayerEnterTeamFollow', 'OnPlayerLeaveTeamFollow',
                    'OnObjectTurn', 'OnObjectNotifyPropDelta', 'OnObjectPerformSkill', 'OnObjectBeHurt', 'OnObjectBeAttacked', 'OnObjectStopSession'}) do
                _G[name] = function(...)
                    local t = {name}
                    for i = 1, select('#', ...) do t[#t + 1] = ser((select(i, ...))) end
                    last = table.concat(t, ' ')
                end
            end
            function ProcessGameDataSend(t, br, pos) last = 'ProcessGameDataSend ' .. t .. ' ' .. br:ReadInt32() .. ' ' .. pos end");
    }

    // The network session's part: the payload (type, then body) as a length-prefixed Octets.
    GNET.CommonData Packet(ushort type, Action<BinaryWriter> body)
    {
        // The stream carries the 16-bit type first, little-endian, then whatever the body writes.
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(type);
        body(w);
        byte[] payload = ms.ToArray();
        int n = payload.Length;
        // Lengths under 0x80 take one byte; longer ones take two, the first with its high bit set
        // and the length's high byte in its low bits. The 9999 packet below is 2 + 4 + 200 = 206
        // bytes, giving the prefix 0x80, 0xCE.
        byte[] len = n < 0x80 ? new[] { (byte)n } : new[] { (byte)(0x80 | n >> 8), (byte)n };
        byte[] data = new byte[len.Length + n];
        len.CopyTo(data, 0);
        payload.CopyTo(data, len.Length);
        GNET.CommonData cd = new GNET.CommonData(new GNET.Common.OctetsStream(data));
        // Publishing the object as the Lua global cd lets the chunks in Send and the timestamp
        // test pass it to GameUtil; returning it lets C# read the same object's Syncinfo
        // afterwards.
        SetGlobal("cd", cd, "CommonData");
        return cd;
    }

    string Send(ushort type, Action<BinaryWriter> body)
    {
        Packet(type, body);
        // Clearing last first makes a packet that no recorder handles come back as the string nil,
        // which the timestamp test relies on.
        return Lua("last = nil GameUtil.OnPrtc_GameDataSend(cd) return last");
    }

    /// <summary>
    /// Turns an enum value into the 16-bit wire type that Packet writes first.
    /// </summary>
    static ushort T(GNET.PROTOCOL_TYPE t) { return (ushort)t; }

    [Fact]
    public void EachProtocolReachesItsLuaHandlerInWireOrder()
    {
        // Every recorded call starts with the argument 0 before the fields; the rest follow the
        // body in wire order, here who 7, three position floats and the 16-bit values 3, 180 and
        // 1.
        Assert.Equal("OnObjectMove 0 7 1.5 -2.25 10 3 180 1", Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_MOVE), w => {
            w.Write(7); w.Write(1.5f); w.Write(-2.25f); w.Write(10f); w.Write((ushort)3); w.Write((ushort)180); w.Write((ushort)1); }));
        Assert.Equal("OnPlayerTeamFollowMove 0 8 1 2 3 90 555", Send(T(GNET.PROTOCOL_TYPE.PRO_PLAYER_TEAM_FOLLOWMOVE), w => {
            w.Write(8); w.Write(1f); w.Write(2f); w.Write(3f); w.Write((ushort)90); w.Write(555); }));
        Assert.Equal("OnPlayerEnterTeamFollow 0 9", Send(T(GNET.PROTOCOL_TYPE.PRO_PLAYER_ENTERTEAMFOLLOW), w => w.Write(9)));
        Assert.Equal("OnPlayerLeaveTeamFollow 0 9 2", Send(T(GNET.PROTOCOL_TYPE.PRO_PLAYER_LEAVETEAMFOLLOW), w => { w.Write(9); w.Write(2); }));
        Assert.Equal("OnObjectTurn 0 7 270 1", Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_TURN), w => { w.Write(7); w.Write((ushort)270); w.Write((ushort)1); }));
        // The count byte 3 is followed by six signed bytes, and the handler gets 6 and a table of
        // all six values in order, two bytes for each counted entry.
        Assert.Equal("OnObjectNotifyPropDelta 0 7 6 {1=1,2=-5,3=2,4=10,5=3,6=127}", Send(T(GNET.PROTOCOL_TYPE.PRO_NOTIFYPROP), w => {
            w.Write(7); w.Write((sbyte)3); foreach (sbyte b in new sbyte[] { 1, -5, 2, 10, 3, 127 }) w.Write(b); }));

        // Perform skill: no extra flag, each flag alone, then all of them in their wire order.
        Action<BinaryWriter, byte> head = (w, flag) => { w.Write(7); w.Write((ushort)300); w.Write((byte)2); w.Write(flag); };
        // extra[i] is the body that follows the head when flags[i] is set: flag 1 a target count
        // and ids, flag 2 three position floats, flag 4 a direction, flag 8 nothing (persist_move
        // comes from the bit alone), flag 32 a time and flag 64 a target id. Bit 16 has no entry.
        Action<BinaryWriter>[] extra = {
            w => { w.Write((byte)2); w.Write(5); w.Write(6); },
            w => { w.Write(1.5f); w.Write(2.5f); w.Write(3.5f); },
            w => w.Write((ushort)90),
            w => { },
            w => w.Write((ushort)250),
            w => w.Write(11),
        };
        byte[] flags = { 1, 2, 4, 8, 32, 64 };
        string[] parts = {
            "target_count=2,target_ids={1=5,2=6}",
            "self_pos_x=1.5,self_pos_y=2.5,self_pos_z=3.5,selfdir_change=false,selfpos_change=true",
            "selfdir_change=true,selfpos_change=false,skill=300,skillmove_dir=90",
            "persist_move=true",
            "perform_time=250",
            "has_firstperformpos=true,perform_target_id=11",
        };
        // With extra_flag 0 nothing follows the head, yet every optional field still appears, as
        // 0, false or an empty target_ids table.
        Assert.Equal("OnObjectPerformSkill 0 {extra_flag=0,has_firstperformpos=false,perform_target_id=0,persist_move=false,selfdir_change=false," +
            "selfpos_change=false,skill=300,skillmove_dir=0,stage=2,target_count=0,target_ids={},who=7}",
            Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_PERFORM_SKILL), w => head(w, 0)));
        // Contains checks only the fields each flag adds; the flag-2 and flag-4 parts also show
        // that each sets its own change flag and leaves the other false.
        for (int i = 0; i < flags.Length; i++)
            Assert.Contains(parts[i], Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_PERFORM_SKILL), w => { head(w, flags[i]); extra[i](w); }));
        // 111 is 1 + 2 + 4 + 8 + 32 + 64, all six bits, so the bodies are written back to back in
        // array order and must be read in that order for each value to land in its field.
        Assert.Equal("OnObjectPerformSkill 0 {extra_flag=111,has_firstperformpos=true,perform_target_id=11,perform_time=250,persist_move=true," +
            "self_pos_x=1.5,self_pos_y=2.5,self_pos_z=3.5,selfdir_change=true,selfpos_change=true,skill=300,skillmove_dir=90,stage=2," +
            "target_count=2,target_ids={1=5,2=6},who=7}",
            Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_PERFORM_SKILL), w => { head(w, 111); foreach (var e in extra) e(w); }));

        Assert.Equal("OnObjectBeHurt 0 7 42 99.5", Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_BEHURT), w => { w.Write(7); w.Write(42); w.Write(99.5f); }));

        // Be attacked: controlled (and a crit), turned, then moved and controlled.
        Action<BinaryWriter, uint> attack = (w, f) => { w.Write(3); w.Write(7); w.Write(50.5f); w.Write((ushort)300); w.Write((byte)1); w.Write(f); };
        // The control block: previous control type 1, control type 2, time 1500 and move stamp 9,
        // written after the fixed attack fields and any position or direction.
        Action<BinaryWriter> ctrl = w => { w.Write((byte)1); w.Write((byte)2); w.Write((ushort)1500); w.Write((byte)9); };
        // The fixed attack fields are attacker 3, target 7, damage 50.5, skill 300, stage 1 and a
        // 32-bit flags word; these keys come from them in every case.
        const string common = "attack_stage=1,attacker_id=3,be_absorb=false,be_broken_parry=false,";
        // Flags 65536 | 1024 = 66560 mark the target as controlled and crit, so the control block
        // follows the fixed fields directly, with no position or direction.
        Assert.Equal("OnObjectBeAttacked 0 {" + common + "be_controled=true,be_crit=true,be_immune=false,be_moved=false,be_parry=false,be_pofang=false," +
            "be_turned=false,ctrl_time=1500,ctrl_type=2,damage=50.5,flags=66560,has_dir=false,has_pos=false,move_stamp=9,pre_ctrl_type=1,skill_id=300,target_id=7}",
            Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_BEATTACKED), w => { attack(w, 65536 | 1024); ctrl(w); }));
        // Flag 524288 alone marks a turn: one 16-bit direction, 45, follows, and the control
        // fields stay 0.
        Assert.Equal("OnObjectBeAttacked 0 {" + common + "be_controled=false,be_crit=false,be_immune=false,be_moved=false,be_parry=false,be_pofang=false," +
            "be_turned=true,ctrl_time=0,ctrl_type=0,damage=50.5,dir=45,flags=524288,has_dir=true,has_pos=false,move_stamp=0,pre_ctrl_type=0,skill_id=300,target_id=7}",
            Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_BEATTACKED), w => { attack(w, 524288); w.Write((ushort)45); }));
        // 32768 | 65536 = 98304 marks a move plus control: three position floats, then direction
        // 90, then the control block, in that order; has_dir is true here without the turn bit.
        Assert.Equal("OnObjectBeAttacked 0 {" + common + "be_controled=true,be_crit=false,be_immune=false,be_moved=true,be_parry=false,be_pofang=false," +
            "be_turned=false,ctrl_time=1500,ctrl_type=2,damage=50.5,dir=90,flags=98304,has_dir=true,has_pos=true,move_stamp=9,pos_x=1,pos_y=2,pos_z=3," +
            "pre_ctrl_type=1,skill_id=300,target_id=7}",
            Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_BEATTACKED), w => { attack(w, 32768 | 65536); w.Write(1f); w.Write(2f); w.Write(3f); w.Write((ushort)90); ctrl(w); }));

        Assert.Equal("OnObjectStopSession 0 7 1 2 3", Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_STOP_SESSION), w => {
            w.Write(7); w.Write((ushort)1); w.Write((ushort)2); w.Write((ushort)3); }));

        // An unknown type (its payload long enough for a two-byte length) and a filtered one go to
        // ProcessGameDataSend with the reader after the type.
        Assert.Equal("ProcessGameDataSend 9999 77 0", Send(9999, w => { w.Write(77); w.Write(new byte[200]); }));
        // Marking the move type in the filter list sends it down the generic path instead of its
        // handler; 20 in the expected text is that type's number and 7 the first int of its body.
        ECGameSession.GameDataSendFilterList[T(GNET.PROTOCOL_TYPE.PRO_OBJECT_MOVE)] = true;
        // The finally clears the static list so the filter cannot carry into other tests.
        try { Assert.Equal("ProcessGameDataSend 20 7 0", Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_MOVE), w => w.Write(7))); }
        finally { ECGameSession.GameDataSendFilterList.Clear(); }

        // A table in place of a CommonData raises a Lua error carrying a traceback rather than a
        // plain message.
        Assert.StartsWith("Lua traceback:", LuaError("GameUtil.OnPrtc_GameDataSend({})"));
    }

    [Fact]
    public void TimestampResynchronisesTheServerClock()
    {
        // The low half has its top bit set: it arrives as a negative int.
        long far = (1L << 32) + 0x8000007BL;
        // The body is the low 32 bits, then the high 32 bits.
        GNET.CommonData cd = Packet(T(GNET.PROTOCOL_TYPE.PRO_TIMESTAMP), w => { w.Write((int)(uint)far); w.Write(1); });
        // The timestamp is consumed by GameUtil itself: no recorder runs, so last stays nil.
        Assert.Equal("nil", Lua("last = nil GameUtil.OnPrtc_GameDataSend(cd) return last"));
        // The delta is the server send time minus the receive time recorded in the packet's
        // Syncinfo.
        Assert.Equal(far + "," + (far - cd.Syncinfo.RecvTime), Lua("return string.format('%d,%d', GameUtil.GetServerSendTime(), GameUtil.GetServerDeltaTime())"));
        // Server GMT time is in seconds, far / 1000, with 2 s allowed for time passing.
        Assert.InRange(int.Parse(Lua("return GameUtil.GetServerGMTTime()")), far / 1000, far / 1000 + 2);

        // An hour ahead of the local clock, split into low and high ints as above.
        long ahead = ECTimeManager.GetMillisecondsFromEpoch() + 3600000;
        cd = Packet(T(GNET.PROTOCOL_TYPE.PRO_TIMESTAMP), w => { w.Write((int)ahead); w.Write((int)(ahead >> 32)); });
        Lua("GameUtil.OnPrtc_GameDataSend(cd)");
        // The error is the send time minus the packet's receive time.
        Assert.Equal((ahead - cd.Syncinfo.RecvTime).ToString(), Lua("return GameUtil.GetServerTimeError()"));
        // The later timestamp replaces the earlier one: GMT time now follows ahead.
        Assert.InRange(long.Parse(Lua("return GameUtil.GetServerGMTTime()")), ahead / 1000, ahead / 1000 + 2);
    }

    [Fact]
    public void GetProtoStreamGivesThePayloadStream()
    {
        GNET.CommonData cd = Packet(9999, w => { });
        Lua("s = GameUtil.GetProtoStream(cd)");
        // Reading the global back and converting it shows Lua holds the very stream object GetData
        // returns; the pop leaves the stack as it was.
        LuaDLL.lua_getglobal(L, "s");
        Assert.Same(cd.GetData(), Funcs.GetObj(L, -1));
        LuaDLL.lua_pop(L, 1);
        Assert.StartsWith("Lua traceback:", LuaError("GameUtil.GetProtoStream({})"));
    }

    [Fact]
    public void DatesInTheServerZoneAndTheLocalZone()
    {
        // 3 days and 12 hours after the epoch: Sunday 4 January 1970 at noon, since 1 January 1970
        // was a Thursday.
        const int sundayNoon = 3 * 86400 + 12 * 3600;
        // Each call returns year, month, day, hour, minute, second and weekday; with bias 0 the
        // epoch gives weekday 4 and Sunday noon gives 7, so Sunday counts as 7.
        Assert.Equal("1970,1,1,0,0,0,4,1970,1,4,12,0,0,7", Lua(@"GameUtil.SetTimeZoneBias(0)
            local t = {GameUtil.GetTimeStampDateTime(0)}
            for _, v in ipairs({GameUtil.GetTimeStampDateTime(" + sundayNoon + ")}) do t[#t + 1] = v end return unpack(t)"));
        // A bias of -480 minutes moves the result eight hours later: the epoch reads 08:00.
        Assert.Equal("1970,1,1,8,0,0,4", Lua("GameUtil.SetTimeZoneBias(-480) return GameUtil.GetTimeStampDateTime(0)"));
        // Only the fourth result of SystemLocalTime is checked, 0 for the same moment.
        Assert.Equal("0", Lua("return (select(4, GameUtil.SystemLocalTime(" + sundayNoon + ")))"));
        Assert.Equal("GetTimeStampDateTime: param 1 must be number", LuaError("GameUtil.GetTimeStampDateTime('x')"));
        Assert.Equal("SetTimeZoneBias: param 1 must be number", LuaError("GameUtil.SetTimeZoneBias({})"));
    }

    [Fact]
    public void ServerTimeThisWeekCountsFromMonday()
    {
        DateTime now = DateTime.UtcNow;
        // (DayOfWeek + 6) % 7 is the number of days since Monday, 0 on Monday and 6 on Sunday,
        // giving this week's Monday at midnight UTC.
        DateTime monday = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
        long m = (long)(monday - new DateTime(1970, 1, 1)).TotalSeconds;
        // Sunday 23:59 is the week's start plus a week minus 60 s.
        long week = 7 * 86400, last = m + week - 60;
        // The arguments are weekday (Monday = 1), hour and minute; the last flag moves Monday
        // 00:00, already past, to next week but leaves Sunday 23:59, still ahead, in this week.
        Assert.Equal(m + "," + (m + week) + "," + last + "," + last, Lua(@"GameUtil.SetTimeZoneBias(0)
            return GameUtil.GetServerTimeThisWeek(1, 0, 0, false), GameUtil.GetServerTimeThisWeek(1, 0, 0, true),
                GameUtil.GetServerTimeThisWeek(7, 23, 59, false), GameUtil.GetServerTimeThisWeek(7, 23, 59, true)"));
        Assert.Equal("GetServerTimeThisWeek: param 4 must be boolean", LuaError("GameUtil.GetServerTimeThisWeek(1, 0, 0, 1)"));
    }

    [Fact]
    public void LocalClocksAndMoveStamp()
    {
        long ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // Both clocks can only move forward between the C# reading and the Lua call, hence the
        // window above the C# value.
        Assert.InRange(long.Parse(Lua("return string.format('%d', GameUtil.GetMillisecondsFromEpoch())")), ms, ms + 1000);
        int tick = Environment.TickCount;
        Assert.InRange(long.Parse(Lua("return string.format('%d', GameUtil.GetTickCount())")), tick, tick + 1000);
        Lua("GameUtil.SetMoveStampSn(300)");
        // 300 mod 256 = 44: the move stamp serial keeps only the low byte.
        Assert.Equal(44, ECTimeManager.MoveStampSn);
    }

    [Fact]
    public void SleepTimeoutFollowsTheControllers()
    {
        // Two controllers whose settings combine into Screen.sleepTimeout.
        Lua("a, b = GameUtil.AddSleepTimeoutController(), GameUtil.AddSleepTimeoutController()");
        Func<string, int> step = chunk => { Lua(chunk); return Screen.sleepTimeout; };
        Assert.Equal(60, step("GameUtil.SetSleepTimeoutController(a, 2, 60)"));
        // With a at 60 and b at 30, the combined timeout is b's 30.
        Assert.Equal(30, step("GameUtil.SetSleepTimeoutController(b, 2, 30)"));
        // Mode 1 on a means never sleep, overriding b's 30.
        Assert.Equal(SleepTimeout.NeverSleep, step("GameUtil.SetSleepTimeoutController(a, 1, 0)"));
        // Removing a drops its never-sleep, so b's 30 applies again.
        Assert.Equal(30, step("GameUtil.RemoveSleepTimeoutController(a)"));
        // Mode 0 hands back the system setting, and removing the last controller keeps it.
        Assert.Equal(SleepTimeout.SystemSetting, step("GameUtil.SetSleepTimeoutController(b, 0, 0)"));
        Assert.Equal(SleepTimeout.SystemSetting, step("GameUtil.RemoveSleepTimeoutController(b)"));
    }

    [Fact]
    public void HudTextFloatsInItsFontAndGoes()
    {
        // The UIFont is added to the loaded prefab so that the label below is drawn with this very
        // font.
        PrefabAssets("fonts/hud");
        UIFont font = ((GameObject)Resources.Load("fonts/hud")).AddComponent<UIFont>();
        GameObject host = new GameObject("HostPlayer");
        // The bare object below, lacking this component, makes SetHudText fail.
        host.AddComponent<ECObjectComponent>();
        SetGlobal("host", host);
        SetGlobal("bare", new GameObject("bare"));

        // The arguments are host, text, font name, a mode (1 here moves the label, 0 below holds
        // it), font size, offset, duration in seconds and a shadow flag.
        Lua("GameUtil.PreloadHUDFont('fonts/hud', 'hud') GameUtil.SetHudText(host, '-120', 'hud', 1, 24, {x = 0, y = 2, z = 0}, 1, true)");
        UILabel label = host.GetComponentInChildren<UILabel>();
        Assert.Equal("-120,24,Shadow", label.text + "," + label.fontSize + "," + label.effectStyle);
        Assert.Same(font, label.bitmapFont);
        PlayerLoop.RunFrame(0.5f);
        // Half way through the 1 s duration the label, asked for at height 2, sits at height 1.
        Assert.Equal(new Vector3(0, 1, 0), label.transform.localPosition);
        PlayerLoop.RunFrame(0.6f);
        // After 1.1 s the label is destroyed, so Unity's overloaded bool reads it as false.
        Assert.False(label);

        Lua("GameUtil.SetHudText(host, 'still', 'hud', 0, 20, {x = 1, y = 1, z = 0}, 1, false)");
        PlayerLoop.RunFrame(0.5f);
        // Mode 0 leaves the label at its offset (1, 1, 0).
        Assert.Equal(new Vector3(1, 1, 0), host.GetComponentInChildren<UILabel>().transform.localPosition);
        // Resetting the host's component info removes a label still on show.
        Lua("GameUtil.RestHostComponentInfo()");
        Assert.Null(host.GetComponentInChildren<UILabel>());

        Assert.StartsWith("Lua traceback:", LuaError("GameUtil.SetHudText(bare, 'x', 'hud', 0, 20, {}, 1, true)"));
        Assert.Equal("SetHudText: param 6 must be Vector3", LuaError("GameUtil.SetHudText(host, 'x', 'hud', 0, 20, 5, 1, true)"));
    }

    [Fact]
    public void ProtocolStatisticCountsWhileOnAndLogsWhenOff()
    {
        // The move body is who plus 18 bytes, the size of three floats and three 16-bit values;
        // the turn body below is who plus two 16-bit values.
        Action move = () => Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_MOVE), w => { w.Write(7); w.Write(new byte[18]); });
        Lua("GameUtil.ProtocolStatistic(true)");
        move(); move();
        Send(T(GNET.PROTOCOL_TYPE.PRO_OBJECT_TURN), w => { w.Write(7); w.Write(0); });
        Lua("GameUtil.ProtocolStatistic(false)");
        // Turning statistics off logs one line per type: type 20 counted twice and type 21 once.
        Assert.Contains(Logs, l => l.StartsWith("Log: 20 2 "));
        Assert.Contains(Logs, l => l.StartsWith("Log: 21 1 "));
        Logs.Clear();
        // Packets sent while off are not counted, and turning it on then straight off logs
        // nothing, so counts do not carry over between runs.
        move();
        Lua("GameUtil.ProtocolStatistic(true) GameUtil.ProtocolStatistic(false)");
        Assert.Empty(Logs);
    }
}
