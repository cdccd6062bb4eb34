/*
 * Exposes the methods of a gcloud_voice.IGCloudVoice object to Lua as C functions that all follow
 * one stack convention: index 1 holds the object, which Funcs.GetObj maps back to C#, and the
 * later indices are converted in order to the SDK method's parameter types. Each wrapper pushes
 * the SDK's integer result as its only return value, and raises a Lua error with a traceback when
 * index 1 does not resolve to an IGCloudVoice. Register must run first. It fills a method table,
 * publishes it as the global mtIGCloudVoice, and builds mtpIGCloudVoice, whose __index points at
 * that table. SetMtLink then reads mtIGCloudVoice back to build the global IGCloudVoice table,
 * with a name field, a __gc hook and a metatable produced by the Lua function createcstable.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using Object = UnityEngine.Object;

namespace LuaInterface
{
/// <summary>
/// Every wrapper reads all of its input from the Lua stack it is handed and keeps nothing between
/// calls, so wrappers can be called in any order that the SDK itself accepts.
/// </summary>
public class LuaIGCloudVoice
{
	/// <summary>
	/// Holds the same dictionary object as LuaStatic.objs, not a copy, so an entry added or removed
	/// through either name is seen through both.
	/// </summary>
	public static readonly Dictionary<long, object> objs = LuaStatic.objs; 
	
	/// <summary>
	/// Lua passes the object at index 1, as a colon call does, followed by app id, app key and open
	/// id as strings at indices 2 to 4; they reach the SDK in that stack order.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int SetAppInfo(IntPtr L)
	{
		// The as cast turns both a missing object and an object of another type into null, so the
		// check below handles both cases the same way.
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			// The traceback message is placed on the stack first, and lua_error then raises it. A
			// call with a bad self therefore stops in the Lua caller and never reaches the SDK.
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			// The delegate signature needs a value here; in standard Lua, lua_error does not
			// return to this point.
			return 1;
		}
		
		string app_id = null;
		app_id = LuaDLL.lua_tostring(L, 2);
		
		string app_key = null;
		app_key = LuaDLL.lua_tostring(L, 3);
		
		string open_id = null;
		open_id = LuaDLL.lua_tostring(L, 4);
		
		// The SDK status code goes back to Lua unchanged; the wrapper does not interpret it.
		int ret = objSelf.SetAppInfo(app_id, app_key, open_id);
		LuaDLL.lua_pushinteger(L, ret);
		
		// Returning 1 tells Lua that one value at the top of the stack is the result, here the
		// pushed status.
		return 1;
	}
	/// <summary>
	/// Takes one string at index 2 and forwards it as the server address.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int SetServerInfo(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string server = null;
		server = LuaDLL.lua_tostring(L, 2);
		
		int ret = objSelf.SetServerInfo(server);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self; it only forwards the call and returns the SDK's status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int Init(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.Init();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Reads the mode as an integer at index 2 and casts it to GCloudVoiceMode.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int SetMode(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		// The RealTime default is overwritten on the next line, so Lua always decides the mode.
		gcloud_voice.GCloudVoiceMode mode = gcloud_voice.GCloudVoiceMode.RealTime;
		// An enum cast accepts any integer, even one that names no defined member, so an
		// out-of-range mode reaches the SDK unchecked.
		mode = (gcloud_voice.GCloudVoiceMode)LuaDLL.lua_tointeger(L, 2);
		
		int ret = objSelf.SetMode(mode);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no arguments besides self. Only the status from the SDK call reaches Lua through this
	/// wrapper.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int Poll(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.Poll();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self; it forwards the pause request and returns the status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int Pause(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.Pause();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self; it forwards the resume request and returns the status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int Resume(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.Resume();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Lua passes the room name at index 2 and the timeout at index 3; this is the two-argument
	/// overload, and JoinTeamRoom2 maps the longer one.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int JoinTeamRoom(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string roomName = null;
		roomName = LuaDLL.lua_tostring(L, 2);
		
		int timeout = 0;
		// In standard Lua a missing or non-numeric argument reads as 0, so an omitted timeout
		// reaches the SDK as 0.
		timeout = LuaDLL.lua_tointeger(L, 3);
		
		int ret = objSelf.JoinTeamRoom(roomName, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Lua passes room name, role and timeout at indices 2 to 4, in the same order as the SDK
	/// parameters.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int JoinNationalRoom(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string roomName = null;
		roomName = LuaDLL.lua_tostring(L, 2);
		
		gcloud_voice.GCloudVoiceRole role = 0;
		// The role arrives as a plain integer, and the cast accepts any value without checking it
		// against the enum's members.
		role = (gcloud_voice.GCloudVoiceRole)LuaDLL.lua_tointeger(L, 3);
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 4);
		
		int ret = objSelf.JoinNationalRoom(roomName, role, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes the room name and timeout at indices 2 and 3, like JoinTeamRoom.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int JoinFMRoom(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string roomName = null;
		roomName = LuaDLL.lua_tostring(L, 2);
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 3);
		
		int ret = objSelf.JoinFMRoom(roomName, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes the room name and timeout at indices 2 and 3, in the same layout as the join wrappers.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int QuitRoom(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string roomName = null;
		roomName = LuaDLL.lua_tostring(L, 2);
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 3);
		
		int ret = objSelf.QuitRoom(roomName, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self and returns the SDK status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int OpenMic(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.OpenMic();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self and returns the SDK status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int CloseMic(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.CloseMic();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self and returns the SDK status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int OpenSpeaker(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.OpenSpeaker();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self and returns the SDK status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int CloseSpeaker(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.CloseSpeaker();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// This is the timeout-only overload, with the timeout at index 2. ApplyMessageKey2 exposes the
	/// overload that also takes a room and a member.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int ApplyMessageKey(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 2);
		
		int ret = objSelf.ApplyMessageKey(timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Reads one integer at index 2 and forwards it as msTime.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int SetMaxMessageLength(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int msTime = 0;
		msTime = LuaDLL.lua_tointeger(L, 2);
		
		int ret = objSelf.SetMaxMessageLength(msTime);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes the path string at index 2 and forwards it unchanged.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int StartRecording(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string filePath = null;
		filePath = LuaDLL.lua_tostring(L, 2);
		
		int ret = objSelf.StartRecording(filePath);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self and returns the SDK status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int StopRecording(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.StopRecording();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Lua passes the path at index 2 and the timeout at index 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int UploadRecordedFile(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string filePath = null;
		filePath = LuaDLL.lua_tostring(L, 2);
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 3);
		
		int ret = objSelf.UploadRecordedFile(filePath, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// The argument order is file ID at 2, then local path at 3, then timeout at 4; swapping the
	/// two strings in Lua silently passes them to the wrong parameters.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int DownloadRecordedFile(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string fileID = null;
		fileID = LuaDLL.lua_tostring(L, 2);
		
		string filePath = null;
		filePath = LuaDLL.lua_tostring(L, 3);
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 4);
		
		int ret = objSelf.DownloadRecordedFile(fileID, filePath, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes one path string at index 2 and returns the SDK status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int PlayRecordedFile(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string filePath = null;
		filePath = LuaDLL.lua_tostring(L, 2);
		
		int ret = objSelf.PlayRecordedFile(filePath);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self and returns the SDK status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int StopPlayFile(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.StopPlayFile();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes file ID, code and timeout at indices 2 to 4; SpeechToText2 maps the overload that adds
	/// a language and an app ID.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int SpeechToText(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string fileID = null;
		fileID = LuaDLL.lua_tostring(L, 2);
		
		int code = 0;
		code = LuaDLL.lua_tointeger(L, 3);
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 4);
		
		int ret = objSelf.SpeechToText(fileID, code, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Lua passes the member ID at index 2 and the flag at index 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int ForbidMemberVoice(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int memberID = 0;
		memberID = LuaDLL.lua_tointeger(L, 2);
		
		bool flag = false;
		// lua_toboolean follows Lua truth rules: only nil and false give false. A Lua 0 therefore
		// gives true, so passing 0 to mean off still sets the flag.
		flag = LuaDLL.lua_toboolean(L, 3);

        int ret = objSelf.ForbidMemberVoice(memberID, flag);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Reads the switch at index 2 with Lua truth rules, so any value other than nil or false turns
	/// it on.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int EnableLog(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		bool is_enable = false;
		is_enable = LuaDLL.lua_toboolean(L, 2);
		
		int ret = objSelf.EnableLog(is_enable);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Calls the overload with no parameters.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int GetMicLevel(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.GetMicLevel();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Lua table keys must be unique, so the SDK's bool overload of GetMicLevel is registered under
	/// the separate name GetMicLevel2. Its flag at index 2 follows Lua truth rules.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int GetMicLevel2(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		bool fadeOut = false;
		fadeOut = LuaDLL.lua_toboolean(L, 2);
		
		int ret = objSelf.GetMicLevel(fadeOut);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self and returns the level the SDK reports.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int GetSpeakerLevel(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.GetSpeakerLevel();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Reads one integer at index 2; no range check happens here, so any limit is left to the SDK.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int SetSpeakerVolume(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int volume = 0;
		volume = LuaDLL.lua_tointeger(L, 2);
		
		int ret = objSelf.SetSpeakerVolume(volume);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Takes no argument besides self and returns the SDK status.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int TestMic(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int ret = objSelf.TestMic();
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Lua passes a path at index 2 and two array-like tables at indices 3 and 4. The tables are
	/// copied into new C# arrays before the call, and only the SDK status is pushed back, so
	/// nothing the SDK stores in those arrays reaches the Lua tables.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int GetFileParam(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string filePath = null;
		filePath = LuaDLL.lua_tostring(L, 2);
		
		int[] msTime = null;
        List<int> tempList1 = new List<int>();
        // lua_objlen gives the table's border length, so only keys 1 to count1 are read. For
        // example, {10, 20} gives count1 = 2, and the loop builds msTime = [10, 20].
        int count1 = LuaDLL.lua_objlen(L, 3);
        for (int i = 0; i < count1; i++)
        {
            int item = 0;
            // Lua arrays start at 1, so loop index i reads key i + 1.
            LuaDLL.lua_pushinteger(L, i + 1);
            // The absolute index 3 keeps pointing at the table even though the key was just pushed
            // on top.
            LuaDLL.lua_gettable(L, 3);
            item = LuaDLL.lua_tointeger(L, -1);
            // Popping the fetched value after each read keeps the stack at the same height on
            // every pass.
            LuaDLL.lua_pop(L, 1);
            tempList1.Add(item);
        }
        msTime = tempList1.ToArray();
		
		float[] fileSize = null;
        List<float> tempList2 = new List<float>();
        // Each number is read as a double and narrowed to float, so values lose precision beyond
        // float range; for example, 0.1 becomes the nearest float, not exactly 0.1.
        int count2 = LuaDLL.lua_objlen(L, 4);
        for (int i = 0; i < count2; i++)
        {
            float item = 0;
            LuaDLL.lua_pushinteger(L, i + 1);
            // Index -2 is the slot just below the pushed key. It names the table at index 4 only
            // when that table is the top argument, so callers pass exactly four arguments.
            LuaDLL.lua_gettable(L, -2);
            item = (float)LuaDLL.lua_tonumber(L, -1);
            LuaDLL.lua_pop(L, 1);
            tempList2.Add(item);
        }
        fileSize = tempList2.ToArray();
		
		int ret = objSelf.GetFileParam(filePath, msTime, fileSize);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Lua passes request ID, event code and param at indices 2 to 4, and a number table at index
	/// 5. The values are read with lua_tonumber and cast to uint, not read with lua_tointeger, so
	/// values above int range pass through; for example, 3000000000 fits a uint but not an int.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int invoke(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		uint eventRequestID = 0;
		eventRequestID = (uint)LuaDLL.lua_tonumber(L, 2);
		
		uint eventCode = 0;
		eventCode = (uint)LuaDLL.lua_tonumber(L, 3);
		
		uint param = 0;
		param = (uint)LuaDLL.lua_tonumber(L, 4);
		
		uint[] bytes = null;
        List<uint> tempList5 = new List<uint>();
        // Reads the table at index 5 with the same 1-based copy loop as GetFileParam, and each
        // entry is converted to uint.
        int count5 = LuaDLL.lua_objlen(L, 5);
        for (int i = 0; i < count5; i++)
        {
            uint item = 0;
            LuaDLL.lua_pushinteger(L, i + 1);
            // As in GetFileParam, the relative index -2 finds the table only when it is the
            // topmost argument, so the call takes exactly five arguments.
            LuaDLL.lua_gettable(L, -2);
            item = (uint)LuaDLL.lua_tonumber(L, -1);
            LuaDLL.lua_pop(L, 1);
            tempList5.Add(item);
        }
        bytes = tempList5.ToArray();
		
		int ret = objSelf.invoke(eventRequestID, eventCode, param, bytes);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Maps the four-argument JoinTeamRoom overload: room name, auth buffer string, member ID and
	/// timeout at indices 2 to 5.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int JoinTeamRoom2(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string roomName = null;
		roomName = LuaDLL.lua_tostring(L, 2);
		
		string authBuffer = null;
		authBuffer = LuaDLL.lua_tostring(L, 3);
		
		int memberID = 0;
		memberID = LuaDLL.lua_tointeger(L, 4);
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 5);
		
		int ret = objSelf.JoinTeamRoom(roomName, authBuffer, memberID, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Maps the five-argument JoinNationalRoom overload, with role at index 5 and timeout at index
	/// 6. The role cast has the same unchecked range as in JoinNationalRoom.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int JoinNationalRoom2(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string roomName = null;
		roomName = LuaDLL.lua_tostring(L, 2);
		
		string authBuffer = null;
		authBuffer = LuaDLL.lua_tostring(L, 3);
		
		int memberID = 0;
		memberID = LuaDLL.lua_tointeger(L, 4);
		
		gcloud_voice.GCloudVoiceRole role = 0;
		role = (gcloud_voice.GCloudVoiceRole)LuaDLL.lua_tointeger(L, 5);
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 6);
		
		int ret = objSelf.JoinNationalRoom(roomName, authBuffer, memberID, role, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Maps the room-based ApplyMessageKey overload: room name, member ID and timeout at indices 2
	/// to 4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int ApplyMessageKey2(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string roomName = null;
		roomName = LuaDLL.lua_tostring(L, 2);
		
		int memberID = 0;
		memberID = LuaDLL.lua_tointeger(L, 3);
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 4);
		
		int ret = objSelf.ApplyMessageKey(roomName, memberID, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Maps the five-argument SpeechToText overload, with file ID, language, app ID, code and
	/// timeout at indices 2 to 6.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int SpeechToText2(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		string fileID = null;
		fileID = LuaDLL.lua_tostring(L, 2);
		
		string language = null;
		language = LuaDLL.lua_tostring(L, 3);
		
		int appID = 0;
		appID = LuaDLL.lua_tointeger(L, 4);
		
		int code = 0;
		code = LuaDLL.lua_tointeger(L, 5);
		
		int timeout = 0;
		timeout = LuaDLL.lua_tointeger(L, 6);
		
		int ret = objSelf.SpeechToText(fileID, language, appID, code, timeout);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Reads the switch at index 2 with Lua truth rules and forwards it as a bool.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int EnableSpeakerOn(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		bool enable = false;
		enable = LuaDLL.lua_toboolean(L, 2);
		
		int ret = objSelf.EnableSpeakerOn(enable);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}
	/// <summary>
	/// Reads one integer volume at index 2 and forwards it without a range check.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int SetMicVolume(IntPtr L)
	{
		gcloud_voice.IGCloudVoice objSelf = Funcs.GetObj(L, 1) as gcloud_voice.IGCloudVoice;
		
		if (objSelf == null)
		{
			LuaStatic.traceback(L, "nullobj call");
			LuaDLL.lua_error(L);
			return 1;
		}
		
		int volume = 0;
		volume = LuaDLL.lua_tointeger(L, 2);
		
		int ret = objSelf.SetMicVolume(volume);
		LuaDLL.lua_pushinteger(L, ret);
		
		return 1;
	}

	/// <summary>
	/// Builds the method table, publishes it as the global mtIGCloudVoice, and publishes a second
	/// table, mtpIGCloudVoice, whose __index points at the first. It pops its own work table, so
	/// the stack ends at the height it started. SetMtLink reads mtIGCloudVoice, so this must run
	/// first.
	/// </summary>
	public static void Register(IntPtr L)
	{
		// The new table stays at -1 between calls. Each push below puts a function above it at -1,
		// so -2 addresses the table until lua_setfield pops the function into it.
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.SetAppInfo));
		// Each key is the name Lua code will call, so renaming a key here changes the
		// script-facing API, and every Lua call site must change with it.
		LuaDLL.lua_setfield(L, -2, "SetAppInfo");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.SetServerInfo));
		LuaDLL.lua_setfield(L, -2, "SetServerInfo");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.Init));
		LuaDLL.lua_setfield(L, -2, "Init");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.SetMode));
		LuaDLL.lua_setfield(L, -2, "SetMode");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.Poll));
		LuaDLL.lua_setfield(L, -2, "Poll");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.Pause));
		LuaDLL.lua_setfield(L, -2, "Pause");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.Resume));
		LuaDLL.lua_setfield(L, -2, "Resume");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.JoinTeamRoom));
		LuaDLL.lua_setfield(L, -2, "JoinTeamRoom");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.JoinNationalRoom));
		LuaDLL.lua_setfield(L, -2, "JoinNationalRoom");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.JoinFMRoom));
		LuaDLL.lua_setfield(L, -2, "JoinFMRoom");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.QuitRoom));
		LuaDLL.lua_setfield(L, -2, "QuitRoom");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.OpenMic));
		LuaDLL.lua_setfield(L, -2, "OpenMic");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.CloseMic));
		LuaDLL.lua_setfield(L, -2, "CloseMic");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.OpenSpeaker));
		LuaDLL.lua_setfield(L, -2, "OpenSpeaker");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.CloseSpeaker));
		LuaDLL.lua_setfield(L, -2, "CloseSpeaker");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.ApplyMessageKey));
		LuaDLL.lua_setfield(L, -2, "ApplyMessageKey");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.SetMaxMessageLength));
		LuaDLL.lua_setfield(L, -2, "SetMaxMessageLength");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.StartRecording));
		LuaDLL.lua_setfield(L, -2, "StartRecording");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.StopRecording));
		LuaDLL.lua_setfield(L, -2, "StopRecording");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.UploadRecordedFile));
		LuaDLL.lua_setfield(L, -2, "UploadRecordedFile");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.DownloadRecordedFile));
		LuaDLL.lua_setfield(L, -2, "DownloadRecordedFile");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.PlayRecordedFile));
		LuaDLL.lua_setfield(L, -2, "PlayRecordedFile");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.StopPlayFile));
		LuaDLL.lua_setfield(L, -2, "StopPlayFile");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.SpeechToText));
		LuaDLL.lua_setfield(L, -2, "SpeechToText");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.ForbidMemberVoice));
		LuaDLL.lua_setfield(L, -2, "ForbidMemberVoice");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.EnableLog));
		LuaDLL.lua_setfield(L, -2, "EnableLog");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.GetMicLevel));
		LuaDLL.lua_setfield(L, -2, "GetMicLevel");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.GetMicLevel2));
		LuaDLL.lua_setfield(L, -2, "GetMicLevel2");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.GetSpeakerLevel));
		LuaDLL.lua_setfield(L, -2, "GetSpeakerLevel");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.SetSpeakerVolume));
		LuaDLL.lua_setfield(L, -2, "SetSpeakerVolume");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.TestMic));
		LuaDLL.lua_setfield(L, -2, "TestMic");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.GetFileParam));
		LuaDLL.lua_setfield(L, -2, "GetFileParam");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.invoke));
		LuaDLL.lua_setfield(L, -2, "invoke");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.JoinTeamRoom2));
		LuaDLL.lua_setfield(L, -2, "JoinTeamRoom2");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.JoinNationalRoom2));
		LuaDLL.lua_setfield(L, -2, "JoinNationalRoom2");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.ApplyMessageKey2));
		LuaDLL.lua_setfield(L, -2, "ApplyMessageKey2");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.SpeechToText2));
		LuaDLL.lua_setfield(L, -2, "SpeechToText2");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.EnableSpeakerOn));
		LuaDLL.lua_setfield(L, -2, "EnableSpeakerOn");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaIGCloudVoice.SetMicVolume));
		LuaDLL.lua_setfield(L, -2, "SetMicVolume");
		// unbind maps to a shared LuaStatic function rather than one from this class.
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
		LuaDLL.lua_setfield(L, -2, "unbind");
		// The copy is consumed by lua_setglobal, and the original stays on the stack for the
		// __index assignment below.
		LuaDLL.lua_pushvalue(L, -1);
		LuaDLL.lua_setglobal(L, "mtIGCloudVoice");
		// The new table sits at -1 and the method table at -2, so pushvalue -2 copies the method
		// table and setfield stores it as __index.
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushvalue(L, -2);
		LuaDLL.lua_setfield(L, -2, "__index");
		// The global assignment pops the new table, and the final pop removes the method table,
		// which leaves the stack balanced.
		LuaDLL.lua_setglobal(L, "mtpIGCloudVoice");
		LuaDLL.lua_pop(L, 1);
    }
	
	/// <summary>
	/// Runs after Register. It wraps mtIGCloudVoice into a new table, gives that table a name field
	/// and a __gc hook, and stores it as the global IGCloudVoice. Its metatable is built by the Lua
	/// function createcstable.
	/// </summary>
	public static void SetMtLink(IntPtr L)
	{
        // Stack after this call: mtIGCloudVoice at -1. The next table, pushed above it, receives
        // name and __gc.
        LuaDLL.lua_getglobal(L, "mtIGCloudVoice");
        LuaDLL.lua_newtable(L);
        LuaDLL.lua_pushstring(L, "IGCloudVoice");
        LuaDLL.lua_setfield(L, -2, "name");
        LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.GameObjectGC));
        LuaDLL.lua_setfield(L, -2, "__gc");
        // With the method table, the named table, this new table and createcstable stacked in that
        // order, each pushvalue -4 copies one of the first three. Each push shifts the stack by
        // one, so the three pushes copy the method table, then the named table, then this table,
        // and createcstable receives them in that order.
        LuaDLL.lua_newtable(L);
        LuaDLL.lua_getglobal(L, "createcstable");
        LuaDLL.lua_pushvalue(L, -4);
        LuaDLL.lua_pushvalue(L, -4);
        LuaDLL.lua_pushvalue(L, -4);
        // Calls createcstable with three arguments and no results, so after the call the stack
        // again ends with the method table, the named table and this table.
        LuaDLL.lua_pcall(L, 3, 0, 0);
        // Pops the table at the top, the one passed as createcstable's third argument, and makes
        // it the metatable of the named table below it.
        LuaDLL.lua_setmetatable(L, -2);
        // Publishes the named table as IGCloudVoice, and the final pop removes mtIGCloudVoice, so
        // the stack returns to its starting height.
        LuaDLL.lua_setglobal(L, "IGCloudVoice");
        LuaDLL.lua_pop(L, 1);
	}
}
}
