using System;
using UnityEngine;

using lDLL = LuaInterface.LuaDLL;

// Versions and the update server's dir info, the build flags, the store, and the device's state.
public partial class GameLuaInterface
{
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetCurCodeVersion(IntPtr L)
	{
		lDLL.lua_pushstring(L, BuildSettings.Get("code_version"));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetProgramCurrentVersionInfo(IntPtr L)
	{
		lDLL.lua_pushstring(L, Application.version);
		return 1;
	}

	// The local resource version, and the update server's once its dir info has come (else nil).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetResouceVersions(IntPtr L)
	{
		lDLL.lua_pushstring(L, UpdateInfo.LocalVersion());
		lDLL.lua_pushstring(L, UpdateInfo.Got ? UpdateInfo.Version : null);
		return 2;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetLocalResourceVersion(IntPtr L)
	{
		lDLL.lua_pushstring(L, UpdateInfo.LocalVersion());
		return 1;
	}

	// Asks the update server (build setting dir_url) for its dir info; HasGotDirInfo tells when it came.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RequestDirInfo(IntPtr L)
	{
		UpdateInfo.Request();
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int HasGotDirInfo(IntPtr L)
	{
		lDLL.lua_pushboolean(L, UpdateInfo.Got);
		return 1;
	}

	// The resource version the update server offers; nil until its dir info has come.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetDirVersion(IntPtr L)
	{
		lDLL.lua_pushstring(L, UpdateInfo.Got ? UpdateInfo.Version : null);
		return 1;
	}

	// true when the dir info has come and offers the local resource version.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int IsNoResourceUpdate(IntPtr L)
	{
		lDLL.lua_pushboolean(L, UpdateInfo.Got && UpdateInfo.Version == UpdateInfo.LocalVersion());
		return 1;
	}

	// { {name =, host =, port =}, ... } from the dir info; empty until it has come.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetServerList(IntPtr L)
	{
		lDLL.lua_newtable(L);
		if (!UpdateInfo.Got) return 1;
		for (int i = 0; i < UpdateInfo.Servers.Count; i++)
		{
			UpdateInfo.Server s = UpdateInfo.Servers[i];
			lDLL.lua_newtable(L);
			lDLL.lua_pushstring(L, s.Name);
			lDLL.lua_setfield(L, -2, "name");
			lDLL.lua_pushstring(L, s.Host);
			lDLL.lua_setfield(L, -2, "host");
			lDLL.lua_pushinteger(L, s.Port);
			lDLL.lua_setfield(L, -2, "port");
			lDLL.lua_rawseti(L, -2, i + 1);
		}
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetAnnouncementDownloadURL(IntPtr L)
	{
		lDLL.lua_pushstring(L, BuildSettings.Get("announcement_url"));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int DestroyGameUpdateBackgroundDialog(IntPtr L)
	{
		GameObject dialog = GameObject.Find("GameUpdateBackgroundDialog");
		if (dialog != null)
			UnityEngine.Object.Destroy(dialog);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int IsRunningInEditor(IntPtr L)
	{
		lDLL.lua_pushboolean(L, Application.isEditor);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int IsEvaluation(IntPtr L)
	{
		lDLL.lua_pushboolean(L, BuildSettings.Flag("evaluation"));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int IsOfficialEvaluation(IntPtr L)
	{
		lDLL.lua_pushboolean(L, BuildSettings.Flag("official_evaluation"));
		return 1;
	}

	// The official iOS build: on an iPhone, and built as one.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int IsiOSOfficial(IntPtr L)
	{
		lDLL.lua_pushboolean(L, Application.platform == RuntimePlatform.IPhonePlayer && BuildSettings.Flag("ios_official"));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int IsForceGuest(IntPtr L)
	{
		lDLL.lua_pushboolean(L, BuildSettings.Flag("force_guest"));
		return 1;
	}

	// Whether the store has a newer version of the game.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int YYBCheckNeedUpdate(IntPtr L)
	{
		lDLL.lua_pushboolean(L, AppStore.NeedUpdate);
		return 1;
	}

	// The store's popup (no store UI here: it is counted and logged).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int YYBPopup(IntPtr L)
	{
		AppStore.Popups++;
		Debug.Log("YYBPopup");
		return 0;
	}

	// 0..1, or -1 when the device does not tell.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetBatteryRatio(IntPtr L)
	{
		lDLL.lua_pushnumber(L, SystemInfo.batteryLevel);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int IsPushNotificationEnabled(IntPtr L)
	{
		lDLL.lua_pushboolean(L, NotificationServices.enabledRemoteNotificationTypes != RemoteNotificationType.None);
		return 1;
	}

	// true when the device has no network.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int CheckIsLinkBroken(IntPtr L)
	{
		lDLL.lua_pushboolean(L, Application.internetReachability == NetworkReachability.NotReachable);
		return 1;
	}
}
