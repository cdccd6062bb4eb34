/*
 * Exposes C# helpers to Lua as static LuaCSFunction callbacks; each reads its arguments from Lua
 * stack positions 1..n, pushes its results and returns how many values it pushed.
 * OnPrtc_GameDataSend takes a CommonData userdata, unmarshals the payload and reads a 2-byte
 * protocol type. For a set of frequent types it decodes the fields in C# and calls a named Lua
 * global; other types, and types in a filter list, get a BinaryReader passed to the Lua global
 * ProcessGameDataSend. CreateCacheTable supports it by keeping reusable tables in the Lua
 * registry. The other callbacks forward to time, sleep-timeout, HUD text and host-component code,
 * and several type-check their arguments and raise a Lua error on mismatch.
 */
using System;
using System.IO;

using GNET.Common;
using LuaInterface;

using lType = LuaInterface.LuaTypes;
using lDLL = LuaInterface.LuaDLL;
using lStat = LuaInterface.LuaStatic;
using lInx = LuaInterface.LuaIndexes;

public partial class GameLuaInterface
{
	/// <summary>
	/// Returns seven integers: year, month, day, weekday, hour, minute, second. A number at
	/// argument 1 is read as seconds since 1970-01-01 UTC and converted to local time; any other
	/// argument, or none, uses the current local time.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SystemLocalTime(nint L)
    {
        //取得本地时间
        DateTime dtLocal;
        if (lDLL.lua_isnumber(L, 1))
        {
            // lua_tonumber yields a double, so a fractional timestamp is accepted; 86400 gives
            // 1970-01-02 00:00 UTC before the local offset is applied.
            double timestamp = lDLL.lua_tonumber(L, 1);
            DateTime dt_1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The base is marked DateTimeKind.Utc so ToLocalTime adds the machine's offset; in a
            // UTC+8 zone 86400 becomes 1970-01-02 08:00.
            dtLocal = TimeZone.CurrentTimeZone.ToLocalTime(dt_1970.AddSeconds(timestamp));
        }
        else
        {
            dtLocal = DateTime.Now;
        }

        //转换
        lDLL.lua_pushinteger(L, dtLocal.Year);            //年
        lDLL.lua_pushinteger(L, dtLocal.Month);			//月
        lDLL.lua_pushinteger(L, dtLocal.Day);				//日
        // Sunday is 0 here, unlike GetTimeStampDateTime below, which maps Sunday to 7.
        lDLL.lua_pushinteger(L, (int)dtLocal.DayOfWeek);  //星期几0~6，周日为0
        lDLL.lua_pushinteger(L, dtLocal.Hour);            //小时
        lDLL.lua_pushinteger(L, dtLocal.Minute);          //分
        lDLL.lua_pushinteger(L, dtLocal.Second);          //秒

        //返回参数个数
        return 7;
    }

	/// <summary>
	/// Registers a new controller with SleepTimeoutManager and returns its id, which the Set and
	/// Remove callbacks below take as argument 1.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddSleepTimeoutController(nint L)
	{
		lDLL.lua_pushinteger(L, SleepTimeoutManager.Instance.addController());
		
		return 1;
	}
	
	/// <summary>
	/// Reads controller id, state and time from arguments 1 to 3 and forwards them unchanged;
	/// nothing is returned to Lua.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetSleepTimeoutController(nint L)
	{
		int controllerId = lDLL.lua_tointeger(L, 1);
		int state = lDLL.lua_tointeger(L, 2);
		int time = lDLL.lua_tointeger(L, 3);
		SleepTimeoutManager.Instance.setController(controllerId, state, time);
		
		return 0;
	}
	
	/// <summary>
	/// Removes the controller whose id is argument 1; nothing is returned.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RemoveSleepTimeoutController(nint L)
	{
		int controllerId = lDLL.lua_tointeger(L, 1);
		SleepTimeoutManager.Instance.removeController(controllerId);
		
		return 0;
	}

    //获得ProtoStream
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int GetProtoStream(nint L)
    {
        // Argument 1 must be a userdata that lStat maps back to a registered object; a failed
        // lookup raises a Lua error with a traceback instead of returning a stream.
        nint ptr = lDLL.lua_touserdata(L, 1);
        GNET.CommonData common_data = null;

        object obj = null;
        if (lStat.GetObj(ptr, out obj))
        {
            common_data = (GNET.CommonData)(obj);
        }
        else
        {
            lStat.traceback(L, "Lua traceback:");
            lDLL.lua_error(L);
            return 1;
        }

        // The stream from GetData goes back to Lua as an OctetsStream userdata, the single return
        // value.
        GNET.Common.OctetsStream s = common_data.GetData();

        lStat.addGameObject2Lua(L, s, "OctetsStream");

        return 1;

    }

    /// <summary>
    /// Leaves on top of the stack the table stored in the Lua registry under tablename, creating
    /// and registering it on first use. Later calls get the same table back, so fields and array
    /// slots written by an earlier call stay in it unless overwritten.
    /// </summary>
    static void CreateCacheTable(nint L, string tablename)
    {
        lDLL.lua_getfield(L, lInx.LUA_REGISTRYINDEX, tablename);
        if (lDLL.lua_isnoneornil(L, -1))
        {
            // Pops the nil, pushes the new table and a copy; lua_setfield consumes the copy for
            // the registry, so the original stays on top, the same stack shape as when the table
            // already existed.
            lDLL.lua_pop(L, 1);
            lDLL.lua_newtable(L);
            lDLL.lua_pushvalue(L, -1);
            lDLL.lua_setfield(L, lInx.LUA_REGISTRYINDEX, tablename);
        }
    }
	
	// 将 curpos 传过去
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int OnPrtc_GameDataSend(nint L)
	{
		// Argument 1 is a CommonData userdata. No values are returned to Lua; each message is
		// reported by calling a Lua global or, for the timestamp type, the time manager.
		nint ptr = lDLL.lua_touserdata(L, 1);
		GNET.CommonData common_data = null;
	
	    object obj = null;
        if (lStat.GetObj(ptr, out obj))
        {
            common_data = (GNET.CommonData)(obj);
        }
        else
        {
            lStat.traceback(L, "Lua traceback:");
            lDLL.lua_error(L);
            return 1;
        }
		
		GNET.Common.OctetsStream s = common_data.GetData();
		// The reader covers only the first size() bytes of the inner Octets buffer; BinaryReader
		// reads little-endian, so the first two bytes form the protocol type.
		GNET.Common.Octets os = s.unmarshal_Octets();
		MemoryStream buf_s = new MemoryStream(os.buffer(), 0, os.size());
		BinaryReader br = new BinaryReader(buf_s);
		UInt16 prtc_type = br.ReadUInt16();
        // curpos is never changed, so every Lua handler below receives 0 as its position argument.
        double curpos = 0;

        #region deal proto static info
        // With statistics on, protocols counts messages per type and proto_times gets a zero entry
        // so the elapsed-time addition at the end finds the key.
        if (m_bProtoStaticEnable)
        {
            if (!protocols.ContainsKey(prtc_type))
            {
                protocols[prtc_type] = 1;
            }
            else
            {
                protocols[prtc_type] = protocols[prtc_type] + 1;
            }

            if (!proto_times.ContainsKey(prtc_type))
            {
                proto_times[prtc_type] = 0;
            }
        }
        #endregion

        // Timing starts after the type is read and covers the whole dispatch, including the Lua
        // call.
        System.DateTime startTime = System.DateTime.Now;

        // Types in GameDataSendFilterList take the generic Lua path even when a specialised C#
        // branch exists below, because this test comes first.
        if (ECGameSession.GameDataSendFilterList.ContainsKey(prtc_type))
        {
            lDLL.lua_getglobal(L, "ProcessGameDataSend");
            lDLL.lua_pushnumber(L, (double)prtc_type);
            // The reader reaches Lua positioned just after the 2-byte type, so the Lua side reads
            // the remaining fields itself in wire order.
            lStat.addGameObject2Lua(L, br, "BinaryReader");
            lDLL.lua_pushnumber(L, curpos);
            // The count given to Call matches the values pushed after the global: type, reader and
            // curpos.
            wLua.L.Call(3);
        }
        //优化协议被单独处理
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_OBJECT_MOVE)
        {
            //当ProcessGameData中用到协议字段的时候，一定注意服务器发过来的顺序
            int nObjId = br.ReadInt32();
            // Fields are consumed in wire order: int id, three floats, then three ushorts;
            // reordering any read would shift every later value.
            float nodeX = br.ReadSingle();
            float nodeY = br.ReadSingle();
            float nodeZ = br.ReadSingle();
            ushort v = br.ReadUInt16();
            ushort direction = br.ReadUInt16();
            ushort move_mode = br.ReadUInt16();

            // Eight arguments follow the global: curpos, then the seven decoded fields, matching
            // Call(8).
            lDLL.lua_getglobal(L, "OnObjectMove");
            lDLL.lua_pushnumber(L, curpos);
            lDLL.lua_pushnumber(L, nObjId);
            lDLL.lua_pushnumber(L, nodeX);
            lDLL.lua_pushnumber(L, nodeY);
            lDLL.lua_pushnumber(L, nodeZ);
            lDLL.lua_pushnumber(L, v);
            lDLL.lua_pushnumber(L, direction);
            lDLL.lua_pushnumber(L, move_mode);
            wLua.L.Call(8);
        }
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_PLAYER_TEAM_FOLLOWMOVE)
        {
            //当ProcessGameData中用到协议字段的时候，一定注意服务器发过来的顺序
            int cid = br.ReadInt32();
            // Layout is int id, three floats, a ushort direction and an int stamp, passed after
            // curpos as seven arguments.
            float x = br.ReadSingle();
            float y = br.ReadSingle();
            float z = br.ReadSingle();
            ushort dir = br.ReadUInt16();
            int stamp = br.ReadInt32();

            lDLL.lua_getglobal(L, "OnPlayerTeamFollowMove");
            lDLL.lua_pushnumber(L, curpos);
            lDLL.lua_pushnumber(L, cid);
            lDLL.lua_pushnumber(L, x);
            lDLL.lua_pushnumber(L, y);
            lDLL.lua_pushnumber(L, z);
            lDLL.lua_pushnumber(L, dir);
            lDLL.lua_pushnumber(L, stamp);
            wLua.L.Call(7);
        }
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_PLAYER_ENTERTEAMFOLLOW)
        {
            //当ProcessGameData中用到协议字段的时候，一定注意服务器发过来的顺序
            int cid = br.ReadInt32();
            // Only the character id follows the type here.
            lDLL.lua_getglobal(L, "OnPlayerEnterTeamFollow");
            lDLL.lua_pushnumber(L, curpos);
            lDLL.lua_pushnumber(L, cid);
            wLua.L.Call(2);
        }
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_PLAYER_LEAVETEAMFOLLOW)
        {
            //当ProcessGameData中用到协议字段的时候，一定注意服务器发过来的顺序
            int cid = br.ReadInt32();
            // The leave message carries a second int, the state, passed as the third argument.
            int nState = br.ReadInt32();
            lDLL.lua_getglobal(L, "OnPlayerLeaveTeamFollow");
            lDLL.lua_pushnumber(L, curpos);
            lDLL.lua_pushnumber(L, cid);
            lDLL.lua_pushnumber(L, nState);
            wLua.L.Call(3);
        }
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_OBJECT_TURN)
        {
            //当ProcessGameData中用到协议字段的时候，一定注意服务器发过来的顺序
            int nObjId = br.ReadInt32();
            // Turn carries the object id plus two ushorts, direction and mode.
            ushort direction = br.ReadUInt16();
            ushort turn_mode = br.ReadUInt16();
            lDLL.lua_getglobal(L, "OnObjectTurn");
            lDLL.lua_pushnumber(L, curpos);
            lDLL.lua_pushnumber(L, nObjId);
            lDLL.lua_pushnumber(L, direction);
            lDLL.lua_pushnumber(L, turn_mode);
            wLua.L.Call(4);
        }
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_NOTIFYPROP)
        {
            //当ProcessGameData中用到协议字段的时候，一定注意服务器发过来的顺序
            int nTarget = br.ReadInt32();
            // nDelta is a signed byte giving the number of tag/value pairs; Lua receives nDelta*2
            // as the slot count, so 3 pairs give 6.
            sbyte nDelta = br.ReadSByte();
            lDLL.lua_getglobal(L, "OnObjectNotifyPropDelta");
            lDLL.lua_pushnumber(L, curpos);
            lDLL.lua_pushinteger(L, nTarget);
            lDLL.lua_pushinteger(L, nDelta * 2);
            // The ct36 registry table is the fourth argument; pairs are stored flat, tag at odd
            // and value at even indices, so pairs (5,-2),(7,4) fill slots 1 to 4 as 5,-2,7,4.
            // Slots past the count keep values from earlier messages because the table is reused.
            CreateCacheTable(L, "ct36");
            int idx = 1;
            // A zero or negative nDelta runs no iterations and reads no further bytes, while Lua
            // still receives nDelta*2.
            for (int i = 1; i <= nDelta; ++i)
            {
                sbyte nTag = br.ReadSByte();
                lDLL.lua_pushnumber(L, nTag);
                // rawseti at -2 stores into the cache table and pops the number, so the table sits
                // just below the top again for the next value.
                lDLL.lua_rawseti(L, -2, idx++);
                sbyte nValue = br.ReadSByte();
                lDLL.lua_pushnumber(L, nValue);
                lDLL.lua_rawseti(L, -2, idx++);
            }
            wLua.L.Call(4);
        }
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_OBJECT_PERFORM_SKILL)
        {
            //当ProcessGameData中用到协议字段的时候，一定注意服务器发过来的顺序
            lDLL.lua_getglobal(L, "OnObjectPerformSkill");
            // Lua receives only curpos and the ct86 table; every decoded field goes into the table
            // instead of onto the stack.
            lDLL.lua_pushnumber(L, curpos);
            //增加一个cache表格
            CreateCacheTable(L, "ct86");
            // The absolute index is kept because a second table is pushed later, after which -2 no
            // longer reaches ct86.
            int tb_GeneratePerformNotify = lDLL.lua_gettop(L);
            //who
            lDLL.lua_pushnumber(L, br.ReadInt32());
            // Until ct86_target_ids is pushed, ct86 sits at -2 relative to each pushed value, so
            // relative indexing works for the first four fields.
            lDLL.lua_setfield(L, -2, "who");
            //skill
            ushort skill = br.ReadUInt16();
            lDLL.lua_pushnumber(L, skill);
            lDLL.lua_setfield(L, -2, "skill");
            //作用时机
            byte stage = br.ReadByte();
            lDLL.lua_pushnumber(L, stage);
            lDLL.lua_setfield(L, -2, "stage");

            // extraFlag selects which optional blocks follow, read in this fixed order: target
            // list, self position, direction, perform time, first-perform target.
            byte extraFlag = br.ReadByte();
            lDLL.lua_pushnumber(L, extraFlag);
            lDLL.lua_setfield(L, -2, "extra_flag");

            // The id array is a second reusable registry table; it is attached to ct86 as
            // target_ids after filling.
            CreateCacheTable(L, "ct86_target_ids");
            int tb_target_ids = lDLL.lua_gettop(L);
            //目标数组
            if ((extraFlag & (int)PERFORM_FLAGS.PERFORM_FLAGS_TARGET_LIST) != 0)
            {
                // A byte count caps the list at 255 ids, stored at indices 1..count; count 2
                // writes indices 1 and 2 while higher indices from an earlier message remain, so
                // target_count gives the valid length.
                byte byTargetCount = br.ReadByte();
                lDLL.lua_pushnumber(L, byTargetCount);
                lDLL.lua_setfield(L, tb_GeneratePerformNotify, "target_count");

                for (int i = 1; i <= byTargetCount; ++i)
                {
                    lDLL.lua_pushnumber(L, br.ReadInt32());
                    lDLL.lua_rawseti(L, tb_target_ids, i);
                }
            }
            else
            {
                // Without the list flag no bytes are read and target_count is 0.
                lDLL.lua_pushnumber(L, 0);
                lDLL.lua_setfield(L, tb_GeneratePerformNotify, "target_count");
            }

            // Pops the id table into ct86, leaving the function, curpos and ct86 on the stack: the
            // callee and its two arguments.
            lDLL.lua_setfield(L, tb_GeneratePerformNotify, "target_ids");

            //自己位置
            bool bSelfPos = false;
            float nSelfX = 0, nSelfY = 0, nSelfZ = 0;
            // The three position floats are present only with the move flag, and self_pos_* is
            // written only then, so those fields can still hold a previous message's values when
            // selfpos_change is false.
            if ((extraFlag & (int)PERFORM_FLAGS.PERFORM_FLAGS_MOVE) != 0)
            {
                bSelfPos = true;
                nSelfX = br.ReadSingle();
                nSelfY = br.ReadSingle();
                nSelfZ = br.ReadSingle();
            }
            lDLL.lua_pushboolean(L, bSelfPos);
            lDLL.lua_setfield(L, tb_GeneratePerformNotify, "selfpos_change");
            if (bSelfPos)
            {
                lDLL.lua_pushnumber(L, nSelfX);
                lDLL.lua_setfield(L, tb_GeneratePerformNotify, "self_pos_x");
                lDLL.lua_pushnumber(L, nSelfY);
                lDLL.lua_setfield(L, tb_GeneratePerformNotify, "self_pos_y");
                lDLL.lua_pushnumber(L, nSelfZ);
                lDLL.lua_setfield(L, tb_GeneratePerformNotify, "self_pos_z");
            }

            //技能方向
            bool bSelfDir = false;
            ushort nSelfDir = 0;
            // skillmove_dir is always written, 0 when the direction flag is clear.
            if ((extraFlag & (int)PERFORM_FLAGS.PERFORM_FLAGS_DIR) != 0)
            {
                bSelfDir = true;
                nSelfDir = br.ReadUInt16();
            }
            lDLL.lua_pushboolean(L, bSelfDir);
            lDLL.lua_setfield(L, tb_GeneratePerformNotify, "selfdir_change");
            lDLL.lua_pushnumber(L, nSelfDir);
            lDLL.lua_setfield(L, tb_GeneratePerformNotify, "skillmove_dir");


            //持续移动标志
            bool bIsPersistMove = (extraFlag & (int)PERFORM_FLAGS.PERFORM_FLAGS_PERSIST_MOVE) != 0;
            // The persist-move flag carries no payload bytes.
            lDLL.lua_pushboolean(L, bIsPersistMove);
            lDLL.lua_setfield(L, tb_GeneratePerformNotify, "persist_move");

            //服务器能确定实际释放时间
            bool bIsHasPerformTime = (extraFlag & (int)PERFORM_FLAGS.PERFORM_FLAGS_TIME_CHANGED) != 0;
            // perform_time, a ushort, is written only when present and no boolean marks it, so a
            // value from an earlier message can remain in the reused table when the flag is clear.
            if (bIsHasPerformTime)
            {
                ushort perform_time = br.ReadUInt16();
                lDLL.lua_pushnumber(L, perform_time);
                lDLL.lua_setfield(L, tb_GeneratePerformNotify, "perform_time");
            }


            bool bHasFirstPerformPos = false;
			int  nPerformTargetId = 0;

            // The first-perform block is a single int target id; perform_target_id stays 0 without
            // the flag.
            if ((extraFlag & (int)PERFORM_FLAGS.PERFORM_FLAGS_1ST_PERFORM) != 0)
            {
                bHasFirstPerformPos = true;             
                nPerformTargetId = br.ReadInt32();
            }
   
            lDLL.lua_pushboolean(L, bHasFirstPerformPos);
            lDLL.lua_setfield(L, tb_GeneratePerformNotify, "has_firstperformpos");
            lDLL.lua_pushnumber(L, nPerformTargetId);
            lDLL.lua_setfield(L, tb_GeneratePerformNotify, "perform_target_id");

            wLua.L.Call(2);
        }
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_OBJECT_BEHURT)
        {
            // Fixed layout: int target id, int unique value and float damage, passed after curpos,
            // four arguments in all.
            int nTargetId = br.ReadInt32();
            int nUnique = br.ReadInt32();
            float nDamage = br.ReadSingle();

            lDLL.lua_getglobal(L, "OnObjectBeHurt");
            lDLL.lua_pushnumber(L, curpos);
            lDLL.lua_pushnumber(L, nTargetId);
            lDLL.lua_pushnumber(L, nUnique);
            lDLL.lua_pushnumber(L, nDamage);

            wLua.L.Call(4);

        }
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_OBJECT_BEATTACKED)
        {
            // As in the skill case, Lua gets curpos and the reused ct117 table; nothing else is
            // pushed above the table, so -2 and the saved absolute index address the same table.
            lDLL.lua_getglobal(L, "OnObjectBeAttacked");
            lDLL.lua_pushnumber(L, curpos);

            //增加一个cache表格
            CreateCacheTable(L, "ct117");
            int tb_GenerateBeAttackedNotify = lDLL.lua_gettop(L);

            //attacker_id
            lDLL.lua_pushnumber(L, br.ReadInt32());
            lDLL.lua_setfield(L, -2, "attacker_id");
            //target_id
            lDLL.lua_pushnumber(L, br.ReadInt32());
            lDLL.lua_setfield(L, -2, "target_id");
            //damage
            lDLL.lua_pushnumber(L, br.ReadSingle());
            lDLL.lua_setfield(L, -2, "damage");
            //技能id
            lDLL.lua_pushnumber(L, br.ReadUInt16());
            lDLL.lua_setfield(L, -2, "skill_id");
            //技能攻击阶段
            lDLL.lua_pushnumber(L, br.ReadByte());
            lDLL.lua_setfield(L, -2, "attack_stage");

            //flags
            uint flags = br.ReadUInt32();
            // The 32-bit flags word decides which optional blocks follow and also feeds the
            // boolean fields; be_moved tests 0x8000 and be_turned 0x80000.
            lDLL.lua_pushnumber(L, flags);
            lDLL.lua_setfield(L, -2, "flags");
            bool bBeMoved = false;
            if ((flags & 32768u) != 0) bBeMoved = true;
            lDLL.lua_pushboolean(L, bBeMoved);
            lDLL.lua_setfield(L, -2, "be_moved");
            bool bBeTurn = false;
            if ((flags & 524288u) != 0) bBeTurn = true;
            lDLL.lua_pushboolean(L, bBeTurn);
            lDLL.lua_setfield(L, -2, "be_turned");

            //pos
            bool bHasPos = false;
            // Position floats follow when the target was moved or bit 0x40000 is set; has_pos
            // records whether pos_* were written for this message.
            if(bBeMoved || ((flags & 262144u) != 0) ){
                bHasPos = true;
                var posX = br.ReadSingle();
                var posY = br.ReadSingle();
                var posZ = br.ReadSingle();
                lDLL.lua_pushnumber(L,posX);
                lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"pos_x");
                lDLL.lua_pushnumber(L,posY);
                lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"pos_y");
                lDLL.lua_pushnumber(L,posZ);
                lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"pos_z");
            }
            lDLL.lua_pushboolean(L,bHasPos);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"has_pos");

            bool bHasDir = false;
            // The direction is present when the target was moved or turned.
            if(bBeMoved || bBeTurn){
                bHasDir = true;
                var dir = br.ReadUInt16();
                lDLL.lua_pushnumber(L,dir);
                lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"dir");
            }
            lDLL.lua_pushboolean(L,bHasDir);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"has_dir");

            bool bBeControled = false;
            byte preCtrlType =0;
            byte ctrlType =0;
            ushort ctrlTime = 0;
            byte moveStamp = 0;
            // Flag 0x10000 adds five bytes: two type bytes, a ushort time and a stamp byte. All
            // four fields are written every time and are 0 when the block is absent.
            if(((flags & 65536u) !=0))
            {
                bBeControled = true;
                preCtrlType = br.ReadByte();
                ctrlType = br.ReadByte();
                ctrlTime = br.ReadUInt16();
                moveStamp = br.ReadByte();
            }
            lDLL.lua_pushboolean(L, bBeControled);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"be_controled");
            lDLL.lua_pushnumber(L,preCtrlType);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"pre_ctrl_type");
            lDLL.lua_pushnumber(L,ctrlType);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"ctrl_type");
            lDLL.lua_pushnumber(L,ctrlTime);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"ctrl_time");
            lDLL.lua_pushnumber(L,moveStamp);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"move_stamp");


            // The remaining booleans are single flag bits with no payload and read nothing from
            // br, so their order does not affect parsing.
            bool bPoFang = false;
            if( (flags & 4194304u) != 0)bPoFang = true;
            lDLL.lua_pushboolean(L,bPoFang);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"be_pofang");

            bool be_crit = false;
            if( (flags & 1024u) != 0)be_crit = true;
            lDLL.lua_pushboolean(L,be_crit);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"be_crit");

            bool be_parry = false;
            if( (flags & 4096u) != 0)be_parry = true;
            lDLL.lua_pushboolean(L,be_parry);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"be_parry");

            bool be_broken=false;
            if((flags & 8192u) != 0)be_broken = true;
            lDLL.lua_pushboolean(L,be_broken);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"be_broken_parry");

            bool be_immune = false;
            if((flags & 256u) != 0) be_immune = true;
            lDLL.lua_pushboolean(L,be_immune);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"be_immune");

            bool be_absorb = false;
            if((flags & 2048u) != 0)be_absorb = true;
            lDLL.lua_pushboolean(L,be_absorb);
            lDLL.lua_setfield(L,tb_GenerateBeAttackedNotify,"be_absorb");

            //最后一个参数是cache表
            wLua.L.Call(2);
        }
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_OBJECT_STOP_SESSION)
        {
            //当ProcessGameData中用到协议字段的时候，一定注意服务器发过来的顺序
            int nTar = br.ReadInt32();
            ushort nState = br.ReadUInt16();
            ushort nAct = br.ReadUInt16();
            ushort nAdd = br.ReadUInt16();

            lDLL.lua_getglobal(L, "OnObjectStopSession");
            lDLL.lua_pushnumber(L, curpos);
            lDLL.lua_pushnumber(L, nTar);
            lDLL.lua_pushnumber(L, nState);
            lDLL.lua_pushnumber(L, nAct);
            lDLL.lua_pushnumber(L, nAdd);
            wLua.L.Call(5);
        }
        else if (prtc_type == (ushort)GNET.PROTOCOL_TYPE.PRO_TIMESTAMP)
        {
            // The 64-bit server time arrives as two ints, low word first, and goes to the time
            // manager with the receive time from the message's Syncinfo; no Lua function is called
            // for this type.
            int nGMTLow = br.ReadInt32();
            int nGMTHigh = br.ReadInt32();

            ECGameInst.Instance.TimeMgr.OnCmd_ServerTimeStamp(common_data.Syncinfo.RecvTime, nGMTLow, nGMTHigh);
        }
        else
        {
            // Any other type goes to ProcessGameDataSend with the same three arguments as the
            // filtered path.
            lDLL.lua_getglobal(L, "ProcessGameDataSend");
            lDLL.lua_pushnumber(L, (double)prtc_type);
            lStat.addGameObject2Lua(L, br, "BinaryReader");
            lDLL.lua_pushnumber(L, curpos);
            wLua.L.Call(3);
        }

		// Passes the argument-1 handle to RemoveGameObject after every branch, including the
		// timestamp one; the early error return above does not reach this.
		lStat.RemoveGameObject(ptr);

        if (m_bProtoStaticEnable)
        {
            System.DateTime now = System.DateTime.Now;
            // Adds this message's wall-clock milliseconds to the per-type total; the key exists
            // because it was created above under the same flag.
            proto_times[prtc_type] += (now - startTime).TotalMilliseconds;
        }

        return 0;
	}

    //获取服务器GMT 1970年开始的秒数
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int GetServerGMTTime(nint L)
    {
        lDLL.lua_pushinteger(L, ECGameInst.Instance.TimeMgr.GetServerGMTTime());
        return 1;
    }

    //获取服务器GMT 时间误差(精度为毫秒)
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int GetServerTimeError(nint L)
    {
        lDLL.lua_pushinteger(L, ECGameInst.Instance.TimeMgr.GetTimeError());
        return 1;
    }

    //获取一周所用时间
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int GetServerTimeThisWeek(nint L)
    {
        // All four arguments are type-checked before any is read; the first three go through
        // lua_tointeger, the fourth is a boolean, and the manager's result is the single return
        // value.
        if (!lDLL.lua_isnumber(L, 1))
        {
            lDLL.lua_pushstring(L, "GetServerTimeThisWeek: param 1 must be number");
            lDLL.lua_error(L);
            return 1;
        }

        if (!lDLL.lua_isnumber(L, 2))
        {
            lDLL.lua_pushstring(L, "GetServerTimeThisWeek: param 2 must be number");
            lDLL.lua_error(L);
            return 1;
        }

        if (!lDLL.lua_isnumber(L, 3))
        {
            lDLL.lua_pushstring(L, "GetServerTimeThisWeek: param 3 must be number");
            lDLL.lua_error(L);
            return 1;
        }

        if (!lDLL.lua_isboolean(L, 4))
        {
            lDLL.lua_pushstring(L, "GetServerTimeThisWeek: param 4 must be boolean");
            lDLL.lua_error(L);
            return 1;
        }
        lDLL.lua_pushinteger(L, ECGameInst.Instance.TimeMgr.GetServerTimeThisWeek(lDLL.lua_tointeger(L, 1), lDLL.lua_tointeger(L, 2), lDLL.lua_tointeger(L, 3), lDLL.lua_toboolean(L, 4)));
        return 1;
    }

    /// <summary>
    /// Converts a timestamp through the time manager and returns year, month, day, hour, minute,
    /// second and weekday as seven numbers.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int GetTimeStampDateTime(nint L)
    {
        //参数检查
        if (!lDLL.lua_isnumber(L, 1))
        {
            lDLL.lua_pushstring(L, "GetTimeStampDateTime: param 1 must be number");
            lDLL.lua_error(L);
            return 1;
        }

        int nTimeStamp = lDLL.lua_tointeger(L, 1);

        System.DateTime date = ECGameInst.Instance.TimeMgr.GetTimeStampDateTime(nTimeStamp);

        //返回参数
        lDLL.lua_pushnumber(L,date.Year);//年
        lDLL.lua_pushnumber(L,date.Month);//月
        lDLL.lua_pushnumber(L,date.Day);//日
        lDLL.lua_pushnumber(L,date.Hour);//时
        lDLL.lua_pushnumber(L,date.Minute);//分
        lDLL.lua_pushnumber(L,date.Second);//秒
        // Weekday runs 1 to 7 with Sunday as 7, so Monday is 1 and Sunday is 7, unlike
        // SystemLocalTime where Sunday is 0.
        int dayOfWeek = (int)date.DayOfWeek;
        if (date.DayOfWeek == DayOfWeek.Sunday) dayOfWeek = 7;
        lDLL.lua_pushnumber(L, dayOfWeek);//星期

        return 7;
    }

    //获取ms级本地时间
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int GetMillisecondsFromEpoch(nint L)
    {
        // Pushed as a double, which holds whole millisecond counts exactly up to 2^53.
        lDLL.lua_pushnumber(L, ECTimeManager.GetMillisecondsFromEpoch());
        return 1;
    }

	/// <summary>
	/// 获取系统启动至今的毫秒时间
	/// </summary>
	/// <param name="L"></param>
	/// <returns></returns>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetTickCount(nint L)
	{
		// Environment.TickCount is a signed 32-bit value that wraps to negative after about 24.9
		// days of uptime, so differences taken across the wrap come out negative.
		lDLL.lua_pushnumber(L, Environment.TickCount);
		return 1;
	}

    //设置MoveStampSn
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int SetMoveStampSn(nint L)
    {
        int nSn = lDLL.lua_tointeger(L, 1);
        // The cast keeps only the low 8 bits: 300 becomes 44 and -1 becomes 255.
        ECTimeManager.MoveStampSn = (byte)nSn;
        return 0;
    }

    //重置玩家
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int RestHostComponentInfo(nint L)
    {
        ECHostComponentInfo.RestHostComponentInfo();
        return 0;
    }

    /// <summary>
    /// Checks that both arguments are strings, which in Lua also accepts numbers, then passes path
    /// and font name to HUDText2.CreateNGUIFont; nothing is returned.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    public static int PreloadHUDFont(nint L)
    {
        if (!lDLL.lua_isstring(L, 1))
        {
            lDLL.lua_pushstring(L, "PreloadHUDFont: param 1 must be string");
            lDLL.lua_error(L);
            return 1;
        }

        if (!lDLL.lua_isstring(L, 2))
        {
            lDLL.lua_pushstring(L, "PreloadHUDFont: param 2 must be string");
            lDLL.lua_error(L);
            return 1;
        }

		string fontpath = lDLL.lua_tostring(L, 1);
		string fontname = lDLL.lua_tostring(L, 2);
		
		HUDText2.CreateNGUIFont(fontpath, fontname);
        
		return 0;
    }
	
	/// <summary>
	/// Validates all eight arguments before reading any: GameObject userdata, text, font name,
	/// effect style, font size, a table read as Vector3, duration and a scroll flag.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetHudText(nint L)
	{
		if (!lDLL.lua_isuserdata(L, 1))
        {
            lDLL.lua_pushstring(L, "SetHudText: param 1 must be gameobject");
            lDLL.lua_error(L);
            return 1;
        }

		if (!lDLL.lua_isstring(L, 2))
        {
            lDLL.lua_pushstring(L, "SetHudText: param 2 must be string");
            lDLL.lua_error(L);
            return 1;
        }
		if (!lDLL.lua_isstring(L, 3))
        {
            lDLL.lua_pushstring(L, "SetHudText: param 3 must be string");
            lDLL.lua_error(L);
            return 1;
        }
		if (!lDLL.lua_isnumber(L, 4))
        {
            lDLL.lua_pushstring(L, "SetHudText: param 4 must be int");
            lDLL.lua_error(L);
            return 1;
        }
		if (!lDLL.lua_isnumber(L, 5))
        {
            lDLL.lua_pushstring(L, "SetHudText: param 5 must be float");
            lDLL.lua_error(L);
            return 1;
        }
		if (!lDLL.lua_istable(L, 6))
        {
            lDLL.lua_pushstring(L, "SetHudText: param 6 must be Vector3");
            lDLL.lua_error(L);
            return 1;
        }
		if (!lDLL.lua_isnumber(L, 7))
        {
            lDLL.lua_pushstring(L, "SetHudText: param 7 must be float");
            lDLL.lua_error(L);
            return 1;
        }
		if (!lDLL.lua_isboolean(L, 8))
        {
            lDLL.lua_pushstring(L, "SetHudText: param 8 must be bool");
            lDLL.lua_error(L);
            return 1;
        }

		nint ptr = lDLL.lua_touserdata(L, 1);
		
		UnityEngine.GameObject go = null;
		object obj = null;
		
		// The userdata must map to a registered GameObject that carries ECObjectComponent; either
		// failure raises a Lua error with a traceback.
		if (lStat.GetObj(ptr, out obj))
		{
			go = (UnityEngine.GameObject)(obj);
		}
		else
		{
			lStat.traceback(L, "Lua traceback:");
            lDLL.lua_error(L);
            return 1;		
		}

		ECObjectComponent hostComponent = go.GetComponent<ECObjectComponent>();
		if (hostComponent == null)
		{
			lStat.traceback(L, "Lua traceback:");
            lDLL.lua_error(L);
            return 1;
		}
		
		string hudString = lDLL.lua_tostring(L, 2);
		string fontName = lDLL.lua_tostring(L, 3);
		// The style number is truncated toward zero by the int cast, so 2.7 becomes 2.
		int effectStyle = (int)lDLL.lua_tonumber(L, 4);
		float fontSize = (float)lDLL.lua_tonumber(L, 5);
		UnityEngine.Vector3 destPos = lStat.ReadVector3FromLua(L, 6);
		float duration = (float)lDLL.lua_tonumber(L, 7);
		bool isScroll = lDLL.lua_toboolean(L, 8);

		hostComponent.SetHudTextString(hudString, fontName, effectStyle, fontSize, destPos, duration, isScroll);
		return 0;
	}
}
