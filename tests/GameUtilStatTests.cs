/*
 * Drives the GameUtil Lua functions through LuaTest's Lua and LuaError helpers, then checks what
 * they do on the C# side: DebugStat switches and logs, cooldowns, UI components, build settings
 * and update info. Game time moves forward through PlayerLoop.RunFrame, called directly, through
 * Frames, or through PumpUntil. PumpUntil also sleeps between frames, so replies from a local
 * DirServer can arrive. Shared static state in DebugStat, CoolDownMan, UpdateInfo, AppStore and
 * ShakeDetector is reset before and after each test, so no test starts with another's switches or
 * data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>GameUtil's statistics and debug, cooldowns and UI, version, update and platform functions.</summary>
public class GameUtilStatTests : LuaTest
{
    public GameUtilStatTests()
    {
        // Resetting here as well as in Dispose means each test starts with every stat switch off
        // except the Lua log, and with empty logs, cooldowns and update data.
        ResetStatics();
    }

    public override void Dispose()
    {
        ResetStatics();
        // Clears the folders a test pointed the settings and downloaded data at, so the next test
        // does not read another test's temporary files.
        Application.streamingAssetsPath = null;
        Application.persistentDataPath = null;
        base.Dispose();
    }

    static void ResetStatics()
    {
        DebugStat.Fps = DebugStat.Stat = DebugStat.Mem = DebugStat.UiDebug = DebugStat.IoOn = DebugStat.ResOn = false;
        // The Lua log is the one switch that is on by default; checks built on print depend on its
        // output reaching Logs.
        DebugStat.LuaOn = true;
        DebugStat.Infos.Clear();
        DebugStat.IoLog.Clear();
        DebugStat.ResLog.Clear();
        CoolDownMan.Data.Clear();
        ShakeDetector.Cb = 0;
        UpdateInfo.Got = false;
        UpdateInfo.Version = null;
        UpdateInfo.Servers.Clear();
        AppStore.NeedUpdate = false;
        AppStore.Popups = 0;
    }

    /// <summary>
    /// Runs n frames of dt seconds each; for example, Frames(4, 0.25f) advances one second of game
    /// time.
    /// </summary>
    static void Frames(int n, float dt)
    {
        for (int i = 0; i < n; i++) PlayerLoop.RunFrame(dt);
    }

    // A fresh assets folder holding these build settings.
    static void Settings(string text)
    {
        string assets = TempDir();
        File.WriteAllText(assets + "/build_settings.txt", text);
        Application.streamingAssetsPath = assets;
        // FlagsAreOnOnlyWhereTheSettingsSayOne takes the same two steps, a path change and then an
        // unload, before it expects the settings to be read again from the new folder.
        Resources.UnloadUnusedAssets();
    }

    // An update server on a free 127.0.0.1 port: /dir answers Reply, any other path 404; Hits counts requests.
    sealed class DirServer : IDisposable
    {
        public const string Reply = "version=1.2\nserver=Alpha,10.0.0.1,29000\nserver=Beta,127.0.0.1,29001\n";
        public readonly string Url;
        public int Hits;
        readonly HttpListener listener = new HttpListener();

        public DirServer()
        {
            // Port 0 makes the system pick a free port; the TcpListener is stopped again at once
            // and is only used to learn the port number for the HttpListener prefix.
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port + "/";
            t.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(async () =>
            {
                // Serves one request at a time until Dispose closes the listener.
                while (listener.IsListening)
                {
                    HttpListenerContext c = await listener.GetContextAsync();
                    byte[] body = Encoding.UTF8.GetBytes(Reply);
                    if (c.Request.Url.AbsolutePath == "/dir") c.Response.OutputStream.Write(body, 0, body.Length);
                    else c.Response.StatusCode = 404;
                    c.Response.Close();
                    // Counted only after the response is closed, so a test waiting on Hits already
                    // has its reply sent.
                    Interlocked.Increment(ref Hits);
                }
            });
        }

        public void Dispose() { listener.Close(); }
    }

    // Runs frames of dt (WebJobs delivers in Update) until done holds, for at most 10 seconds.
    static void PumpUntil(Func<bool> done, float dt = 0.01f)
    {
        // At most 1000 rounds of one frame plus a 10 ms sleep, about 10 seconds; the sleep lets
        // the server's thread answer between frames.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            PlayerLoop.RunFrame(dt);
            Thread.Sleep(10);
        }
        // Asserted once more so that running out of rounds fails the test instead of returning
        // quietly.
        Assert.True(done());
    }

    [Fact]
    public void StatLogRunsOncePerSecondWhileSwitchedOn()
    {
        PlayerLoop.RunFrame(1f);
        UICamera.hoveredObject = new GameObject("Button");
        // ToggleUIDebug flips the UI debug switch and returns its new value, here true after the
        // reset's false; the hovered object is what the UI log line names.
        Assert.Equal("true", Lua("GameUtil.ShowFPS(true) GameUtil.ShowStat(true) GameUtil.ShowMemAlloc(true) GameUtil.AddStatInfo('hp', '100') return GameUtil.ToggleUIDebug()"));
        Logs.Clear();
        // Three quarter-second frames make 0.75 s, short of a second, so nothing is logged. The
        // fourth frame completes the second, and four lines come out in order: FPS (4 frames in
        // that second), each stat info, memory, then the hovered UI object.
        Frames(3, 0.25f);
        Assert.Empty(Logs);
        PlayerLoop.RunFrame(0.25f);
        Assert.Equal(4, Logs.Count);
        Assert.Equal("Log: FPS 4,Log: hp: 100", Logs[0] + "," + Logs[1]);
        Assert.Matches(@"^Log: Mem \d+$", Logs[2]);
        Assert.Equal("Log: UI Button", Logs[3]);

        // RemoveAllStatInfo drops hp before mp is added. FPS, memory and, on the next line, UI
        // debug are switched off, which leaves only the stat info line.
        Lua("GameUtil.RemoveAllStatInfo() GameUtil.AddStatInfo('mp', '7') GameUtil.ShowFPS(false) GameUtil.ShowMemAlloc(false)");
        Assert.Equal("false", Lua("return GameUtil.ToggleUIDebug()"));
        Logs.Clear();
        Frames(4, 0.25f);
        Assert.Equal(new[] { "Log: mp: 7" }, Logs);
        // With ShowStat off, two further seconds log nothing, so the one mp line stays the only
        // entry.
        Lua("GameUtil.ShowStat(false)");
        Frames(8, 0.25f);
        Assert.Single(Logs);
    }

    [Fact]
    public void MemoryFunctionsReportTheHeap()
    {
        // GC runs first; both memory figures only need to be positive.
        Assert.Equal("true,true", Lua("GameUtil.GC() return GameUtil.GetMonoTotalMemory() > 0, GameUtil.GetUsedHeap() > 0"));
    }

    [Fact]
    public void IoLogListsFileOperationsWhileOn()
    {
        string f = TempDir() + "/a/io.bin";
        // Creating the folder before the log is on keeps this call out of the log; the second
        // mkdir below is logged even though the folder already exists.
        Lua($"GameUtil.CreateDirectoryForFile('{f}')");
        Lua($@"GameUtil.EnableIOLog(true)
            GameUtil.CreateDirectoryForFile('{f}') GameUtil.IsFileExist('{f}')
            GameUtil.RecordProtocolBegin('{f}') GameUtil.RecordProtocolEnd() GameUtil.ReadFileAllContent('{f}')
            GameUtil.ReplayProtocolBegin('{f}') GameUtil.ReplayProtocolEnd()
            GameUtil.SetFileLastAccessTime('{f}', 0) GameUtil.GetFileLastAccessTime('{f}') GameUtil.DeleteFile('{f}')
            GameUtil.EnableIOLog(false) GameUtil.IsFileExist('{f}')");
        // Each call adds one line of operation and path. The record pair logs a single write, the
        // replay pair a second read, and IsFileExist after EnableIOLog(false) adds nothing.
        Assert.Equal($"mkdir {f}\nexists {f}\nwrite {f}\nread {f}\nread {f}\nsetatime {f}\ngetatime {f}\ndelete {f}\n", Lua("return GameUtil.GetIOLog()"));
    }

    [Fact]
    public void ResLogAndLuaLogFollowTheirSwitches()
    {
        Lua("GameUtil.EnableResLog(true)");
        Assert.True(DebugStat.ResOn);
        // Appended straight to the log; GetResLog is read before the switch goes off.
        DebugStat.ResLog.Append("ui/bag 3\n");
        Assert.Equal("ui/bag 3\n", Lua("local s = GameUtil.GetResLog() GameUtil.EnableResLog(false) return s"));
        Assert.False(DebugStat.ResOn);

        // print reaches Logs only while the Lua log is on.
        Lua("GameUtil.EnableLuaLog(false) print('hidden') GameUtil.EnableLuaLog(true) print('shown')");
        Assert.Contains("Log: shown", Logs);
        Assert.DoesNotContain("Log: hidden", Logs);
    }

    [Fact]
    public void ProfilerSamplesPairUp()
    {
        // Nested samples close innermost first; the extra EndSamp below has no open sample and
        // logs the profiler's mismatch error.
        Lua("GameUtil.BeginSamp('frame') GameUtil.BeginSamp('ui') GameUtil.EndSamp() GameUtil.EndSamp()");
        Assert.DoesNotContain(Logs, l => l.StartsWith("Error"));
        Lua("GameUtil.EndSamp()");
        Assert.Contains(Logs, l => l.StartsWith("Error: Non matching Profiler.EndSample"));
    }

    [Fact]
    public void LuaProfilerListsCalledFunctionsLargestFirst()
    {
        // Line 4 fails: its frame is left by the error without a return, and the caller on line 5
        // still counts as itself.
        Lua(@"GameUtil.LuaProfilerStart()
            local function slow() local s = 0 for i = 1, 300000 do s = s + i end return s end
            local function quick() return 1 end
            local function fails() error('x') end
            local function guarded() pcall(fails) end
            for i = 1, 3 do slow() quick() guarded() end
            GameUtil.LuaProfilerStop()
            quick()");
        // Each line gives the chunk, the line where the function is defined, its call count, then
        // further figures. slow and quick were called 3 times each, and slow, the costlier, comes
        // first. The call to quick after LuaProfilerStop is not counted; otherwise the count would
        // read 4.
        int slow = Logs.FindIndex(l => l.StartsWith("Log: [string \"test\"]:2 3 "));
        int quick = Logs.FindIndex(l => l.StartsWith("Log: [string \"test\"]:3 3 "));
        Assert.True(slow >= 0 && quick > slow);
        Assert.Contains(Logs, l => l.StartsWith("Log: [string \"test\"]:5 3 "));
        Assert.DoesNotContain(Logs, l => l.StartsWith("Log: [string \"test\"]:4 "));

        Logs.Clear();
        // A start and stop with nothing called in between lists no function from the test chunk,
        // so the earlier counts do not carry over.
        Lua("GameUtil.LuaProfilerStart() GameUtil.LuaProfilerStop()");
        Assert.DoesNotContain(Logs, l => l.Contains("test"));
    }

    [Fact]
    public void ObjectMapCountsObjectsHandedToLua()
    {
        SetGlobal("hero", new GameObject("Hero"));
        // Counts are taken relative to n, because earlier objects are already in the map: one
        // writer adds 1, a second makes 2, and UnbindUserData on w2 brings the count back to 1.
        Assert.Equal("1,2,1", Lua(@"local n = GameUtil.GetObjMapCount()
            w1 = BinaryWriter.Create() local a = GameUtil.GetObjMapCount() - n
            w2 = BinaryWriter.Create() local b = GameUtil.GetObjMapCount() - n
            GameUtil.UnbindUserData(w2) return a, b, GameUtil.GetObjMapCount() - n"));
        // w3 joins w1, so BinaryWriter reads 2 and the hero GameObject reads 1; the per-type lines
        // are sorted by count, largest first.
        Lua("w3 = BinaryWriter.Create() GameUtil.PrintObjMapTypesInfo()");
        List<int> counts = new List<int>();
        foreach (string l in Logs)
        {
            Match m = Regex.Match(l, @"^Log: (\w+) (\d+)$");
            if (m.Success) counts.Add(int.Parse(m.Groups[2].Value));
        }
        Assert.Contains("Log: BinaryWriter 2", Logs);
        Assert.Contains("Log: GameObject 1", Logs);
        for (int i = 1; i < counts.Count; i++) Assert.True(counts[i] <= counts[i - 1]);

        Lua("GameUtil.PrintObjTraceInfo()");
        // The trace lists each mapped object as a number, its type and its name.
        Assert.Contains(Logs, l => Regex.IsMatch(l, @"^Log: \d+ GameObject Hero$"));
    }

    [Fact]
    public void SimuCrashRaisesAnError()
    {
        // The error message is the function's own name.
        Assert.Equal("SimuCrash", LuaError("GameUtil.SimuCrash()"));
    }

    [Fact]
    public void CooldownsFallWithGameTimeAndFillTheirIcon()
    {
        UISprite sprite = SetGlobal("icon", new GameObject("Icon")).AddComponent<UISprite>();
        // Cooldown 1 starts full at 4 of 4 seconds, UpdateCoolDownData sets cooldown 2 to 1 second
        // left of 5, and the icon is bound to cooldown 1.
        Lua("GameUtil.AddCoolDownData(1, 4) GameUtil.AddCoolDownComponent(icon, 1) GameUtil.UpdateCoolDownData(2, 1, 5)");
        const string left = @"local r1, t1 = GameUtil.GetCoolDownData(1) local r2, t2 = GameUtil.GetCoolDownData(2)
            return string.format('%.2f %g %.2f %g', r1, t1, r2, t2)";
        Assert.Equal("4.00 4 1.00 5", Lua(left));
        // After 1 s, cooldown 1 has 3 of 4 left, so the icon fills 3/4 = 0.75; cooldown 2 reaches
        // 0.
        PlayerLoop.RunFrame(1f);
        Assert.Equal("3.00 4 0.00 5", Lua(left));
        Assert.Equal(0.75f, sprite.fillAmount, 3);
        // Five more seconds would take cooldown 1 to -2; it reads 0 instead, and the icon empties.
        PlayerLoop.RunFrame(5f);
        Assert.Equal("0.00 4 0.00 5", Lua(left));
        Assert.Equal(0f, sprite.fillAmount);
        // An unknown cooldown id returns nil rather than a pair.
        Assert.Equal("nil", Lua("return GameUtil.GetCoolDownData(3)"));
    }

    [Fact]
    public void TimeStampCountDownShowsTheTimeLeft()
    {
        UILabel soon = SetGlobal("soon", new GameObject("Soon")).AddComponent<UILabel>();
        UILabel past = SetGlobal("past", new GameObject("Past")).AddComponent<UILabel>();
        int now = ECGameInst.Instance.TimeMgr.GetServerGMTTime();
        // 3723 s is 1 h 2 min 3 s; a time stamp already in the past shows zero.
        Lua($"GameUtil.AddTimeStampCountDownComponent(soon, {now + 3723}) GameUtil.AddTimeStampCountDownComponent(past, {now - 5})");
        PlayerLoop.RunFrame(0.1f);
        // A second may tick over between reading the server time and running the frame, so one
        // second less is also accepted.
        Assert.Contains(soon.text, new[] { "01:02:03", "01:02:02" });
        Assert.Equal("00:00:00", past.text);
    }

    [Fact]
    public void SetProgressSetsTheBar()
    {
        UIProgressBar bar = SetGlobal("bar", new GameObject("Bar")).AddComponent<UIProgressBar>();
        SetGlobal("plain", new GameObject("Plain"));
        Lua("GameUtil.SetProgress(bar, 0.4)");
        Assert.Equal(0.4f, bar.value);
        // A GameObject without a UIProgressBar raises an error rather than being skipped.
        Assert.Equal("SetProgress: param 1 has no UIProgressBar", LuaError("GameUtil.SetProgress(plain, 0.4)"));
    }

    [Fact]
    public void ShakeCallsBackOnALargeChangeAtMostOncePerInterval()
    {
        // A change of more than 0.5 in acceleration calls back, at most once per 1 second.
        Lua("shakes = 0 GameUtil.SetShakeDetectorParam(0.5, 1, function() shakes = shakes + 1 end)");
        List<string> seen = new List<string>();
        // Frames are 0.1 s apart. The count is already 1 after the first frame, and neither later
        // step raises it: the 0.3 change is under the threshold, and the change of 1 falls within
        // the interval.
        foreach (Vector3 a in new[] { new Vector3(0, -1, 0), new Vector3(0, -1, 0), new Vector3(0.3f, -1, 0), new Vector3(1, -1, 0) })
        {
            Input.SetAcceleration(a);
            PlayerLoop.RunFrame(0.1f);
            seen.Add(Lua("return shakes"));
        }
        Assert.Equal("1,1,1,1", string.Join(",", seen));
        Input.SetAcceleration(new Vector3(0, -1, 0));
        // A full second later, the change of 1 back is past the interval and calls back again.
        PlayerLoop.RunFrame(1f);
        Assert.Equal("2", Lua("return shakes"));

        // With interval 0 and a new function, the large change calls only the new callback, and
        // shakes stays at 2.
        Lua("GameUtil.SetShakeDetectorParam(0.5, 0, function() other = true end)");
        Input.SetAcceleration(new Vector3(1, -1, 0));
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal("2,true", Lua("return shakes, other"));
    }

    [Fact]
    public void NGUIDepthsAreFoundAndRaisedThroughTheTree()
    {
        GameObject root = SetGlobal("ui", new GameObject("Root"));
        UIPanel panel = root.AddComponent<UIPanel>();
        panel.depth = 2;
        GameObject a = new GameObject("A");
        a.transform.SetParent(root.transform);
        UISprite sprite = a.AddComponent<UISprite>();
        sprite.depth = 5;
        GameObject b = new GameObject("B");
        b.transform.SetParent(a.transform);
        UILabel label = b.AddComponent<UILabel>();
        label.depth = 9;
        b.SetActive(false);
        SetGlobal("empty", new GameObject("Empty"));
        // The inactive label still counts, so the maximum is 9. Adding 10 raises panel, sprite and
        // label to 12, 15 and 19, and an object with no NGUI widgets gives 0.
        Assert.Equal("9,19,0", Lua(@"local m = GameUtil.GetMaxNGUIDepthRecursively(ui) GameUtil.AddNGUIDepthRecursively(ui, 10)
            return m, GameUtil.GetMaxNGUIDepthRecursively(ui), GameUtil.GetMaxNGUIDepthRecursively(empty)"));
        Assert.Equal("12,15,19", panel.depth + "," + sprite.depth + "," + label.depth);
    }

    [Fact]
    public void UIReleaseInactiveDestroysClosedChildren()
    {
        GameObject root = SetGlobal("root", new GameObject("Root"));
        GameObject open = new GameObject("Open"), closed = new GameObject("Closed"), inner = new GameObject("Inner");
        open.transform.SetParent(root.transform);
        closed.transform.SetParent(root.transform);
        inner.transform.SetParent(open.transform);
        closed.SetActive(false);
        inner.SetActive(false);
        // Only the inactive direct child is destroyed; the inactive grandchild under an active
        // child stays. A destroyed Unity object compares as false.
        Lua("GameUtil.UIReleaseInactive(root)");
        Assert.False(closed);
        Assert.True(open && inner);
    }

    [Fact]
    public void FontGetsTheRequestedCharacters()
    {
        Font font = new Font();
        SetGlobal("font", font, "Font");
        // Requesting b again at the same size adds no second entry, so the font holds a and b once
        // each at size 20.
        Lua("GameUtil.FontRequestCharactersInTexture(font, 'ab', 20) GameUtil.FontRequestCharactersInTexture(font, 'b', 20)");
        Assert.Equal("a20,b20", string.Join(",", Array.ConvertAll(font.characterInfo, c => (char)c.index + "" + c.size)));
    }

    [Fact]
    public void AndroidKeyboardOpensAndCloses()
    {
        Lua("GameUtil.EnableAndroidKeyBoard(true)");
        Assert.True(TouchScreenKeyboard.visible);
        Lua("GameUtil.EnableAndroidKeyBoard(false)");
        Assert.False(TouchScreenKeyboard.visible);
    }

    [Fact]
    public void VersionsAndFlagsAreWhatTheShippedSettingsSay()
    {
        // Reads the Assets folder beside the test binaries, with an empty data folder so no
        // downloaded resource version replaces the shipped one.
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "Assets");
        Application.persistentDataPath = TempDir();
        Assert.Equal("1.0.0,1.0.0,1,,false,false,false,false", Lua(@"return GameUtil.GetProgramCurrentVersionInfo(), GameUtil.GetCurCodeVersion(),
            GameUtil.GetLocalResourceVersion(), GameUtil.GetAnnouncementDownloadURL(),
            GameUtil.IsEvaluation(), GameUtil.IsOfficialEvaluation(), GameUtil.IsiOSOfficial(), GameUtil.IsForceGuest()"));
    }

    [Fact]
    public void FlagsAreOnOnlyWhereTheSettingsSayOne()
    {
        const string flags = @"return GameUtil.GetCurCodeVersion(), GameUtil.GetAnnouncementDownloadURL(),
            GameUtil.IsEvaluation(), GameUtil.IsOfficialEvaluation(), GameUtil.IsiOSOfficial(), GameUtil.IsForceGuest()";
        // Keys and values are trimmed of spaces and \r. evaluation=1 turns its flag on, but
        // official_evaluation=true leaves its flag off.
        Settings("code_version = 2.3\r\nannouncement_url=http://127.0.0.1:1/news.txt\nevaluation=1\nofficial_evaluation=true\nios_official=1\nforce_guest=1\n");
        // ios_official needs an iPhone too, and this is not one.
        Assert.Equal("2.3,http://127.0.0.1:1/news.txt,true,false,false,true", Lua(flags));
        // An empty assets folder with no settings file gives empty strings and false flags, not an
        // error.
        Application.streamingAssetsPath = TempDir();
        Resources.UnloadUnusedAssets();
        Assert.Equal(",,false,false,false,false", Lua(flags));
    }

    [Fact]
    public void DirInfoComesFromTheUpdateServerAndIsComparedWithTheLocalVersion()
    {
        string data = TempDir();
        Application.persistentDataPath = data;
        using (DirServer server = new DirServer())
        {
            Settings($"res_version=1.1\ndir_url={server.Url}dir\n");
            const string state = @"local l, d = GameUtil.GetResouceVersions() local names = {}
                for _, s in ipairs(GameUtil.GetServerList()) do names[#names + 1] = s.name .. '@' .. s.host .. ':' .. s.port end
                return GameUtil.HasGotDirInfo(), GameUtil.GetDirVersion(), table.concat(names, ' '), GameUtil.IsNoResourceUpdate(), l, d";
            // Before any request nothing has been received, the dir version is nil, and the local
            // version 1.1 comes from the settings.
            Assert.Equal("false,nil,,false,1.1,nil", Lua(state));
            Lua("GameUtil.RequestDirInfo()");
            // The reply is delivered in a frame's Update, so frames keep running until
            // UpdateInfo.Got is set.
            PumpUntil(() => UpdateInfo.Got);
            // IsNoResourceUpdate stays false while the local 1.1 differs from the server's 1.2.
            Assert.Equal("true,1.2,Alpha@10.0.0.1:29000 Beta@127.0.0.1:29001,false,1.1,1.2", Lua(state));

            // The version downloaded last is the local one: no update then.
            File.WriteAllText(data + "/res_version.txt", "1.2\n");
            // A res_version.txt in the data folder takes precedence over the settings' 1.1.
            Assert.Equal("true,1.2", Lua("return GameUtil.IsNoResourceUpdate(), GameUtil.GetLocalResourceVersion()"));

            // A failed request changes nothing.
            Settings($"res_version=1.1\ndir_url={server.Url}missing\n");
            Lua("GameUtil.RequestDirInfo()");
            // The 404 is the server's second hit; 20 more frames give any result time to be
            // applied before the state is checked.
            PumpUntil(() => server.Hits == 2);
            Frames(20, 0.01f);
            // The server list and dir version are kept from the first reply, and the local 1.2 now
            // matches the server's version.
            Assert.Equal("true,1.2,Alpha@10.0.0.1:29000 Beta@127.0.0.1:29001,true,1.2,1.2", Lua(state));
        }
    }

    [Fact]
    public void DeviceStoreAndEditorAnswersFollowTheirSources()
    {
        const string answers = "return GameUtil.GetBatteryRatio(), GameUtil.IsPushNotificationEnabled(), GameUtil.CheckIsLinkBroken(), GameUtil.YYBCheckNeedUpdate(), GameUtil.IsRunningInEditor()";
        // The defaults are battery -1, notifications off, a reachable network, no store update and
        // not running in the editor.
        Assert.Equal("-1,false,false,false,false", Lua(answers));
        try
        {
            SystemInfo.batteryLevel = 0.5f;
            NotificationServices.enabledRemoteNotificationTypes = RemoteNotificationType.Alert;
            Application.internetReachability = NetworkReachability.NotReachable;
            AppStore.NeedUpdate = true;
            // CheckIsLinkBroken follows NotReachable and YYBCheckNeedUpdate follows
            // AppStore.NeedUpdate, while IsRunningInEditor stays false.
            Assert.Equal("0.5,true,true,true,false", Lua(answers));
        }
        finally
        {
            // The device values are restored in finally, so a failed assertion does not leave them
            // behind; AppStore.NeedUpdate is reset by ResetStatics.
            SystemInfo.batteryLevel = -1f;
            NotificationServices.enabledRemoteNotificationTypes = RemoteNotificationType.None;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        Lua("GameUtil.YYBPopup()");
        Assert.Equal(1, AppStore.Popups);
        Assert.Contains("Log: YYBPopup", Logs);

        GameObject dialog = new GameObject("GameUpdateBackgroundDialog");
        // The dialog is found by its name; the second call, with the dialog already gone, must not
        // raise.
        Lua("GameUtil.DestroyGameUpdateBackgroundDialog() GameUtil.DestroyGameUpdateBackgroundDialog()");
        Assert.False(dialog);
    }

    [Fact]
    public void ExampleDebugScriptShowsStatsProfileObjectsCooldownsAndDirInfo()
    {
        // Climbs parent folders from the test binaries until one holds example/debug.lua.
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "example", "debug.lua"))) dir = Path.GetDirectoryName(dir);
        Application.persistentDataPath = TempDir();
        using (DirServer server = new DirServer())
        {
            Settings($"code_version=1.0.0\nres_version=1.2\ndir_url={server.Url}dir\n");
            // As the example host: a cooldown icon and a countdown label on the UI.
            UISprite icon = SetGlobal("cdIcon", new GameObject("CoolDownIcon")).AddComponent<UISprite>();
            UILabel time = SetGlobal("cdTime", new GameObject("CountDownTime")).AddComponent<UILabel>();
            // Runs the script in the shared Lua state, where cdIcon and cdTime are already set as
            // globals.
            wLua.L.DoFile(Path.Combine(dir, "example", "debug.lua"));
            // Runs 1/30 s frames until the script has logged the dir info and more than 5 s of
            // game time have passed, enough for the ticks checked below.
            PumpUntil(() => Logs.Exists(l => l.StartsWith("Log: dir version:")) && Time.time > 5f, 1f / 30f);

            Assert.Contains(Logs, l => Regex.IsMatch(l, @"^Log: \S*debug\.lua:10 1973 "));
            Match objs = Regex.Match(Logs.Find(l => l.StartsWith("Log: objects handed to Lua:")), @"(\d+)\t(\d+)\t(\d+)$");
            // The three tab-separated counts are taken before, after one more object and after
            // unbinding it, so the middle count is one higher and the last equals the first.
            Assert.Equal(int.Parse(objs.Groups[1].Value) + 1, int.Parse(objs.Groups[2].Value));
            Assert.Equal(objs.Groups[1].Value, objs.Groups[3].Value);
            Assert.Contains("Log: dir version:\t1.2\tservers:\tAlpha@10.0.0.1:29000 Beta@127.0.0.1:29001\tno update:\ttrue", Logs);

            // The stat info is in the once-a-second log until tick 3 turns it off, and not after.
            int off = Logs.FindIndex(l => l.StartsWith("Log: tick 3:"));
            // The first and last 'scene: debug' lines both come before tick 3 turns the stat info
            // off, while FPS lines keep coming after it.
            Assert.InRange(Logs.IndexOf("Log: scene: debug"), 0, off);
            Assert.InRange(Logs.LastIndexOf("Log: scene: debug"), 0, off);
            Assert.True(Logs.FindLastIndex(l => l.StartsWith("Log: FPS ")) > off);

            // The cooldown left falls by a second each tick, to 0; the icon shows it, and the label the countdown.
            List<double> left = new List<double>();
            foreach (string l in Logs)
            {
                Match m = Regex.Match(l, @"^Log: tick \d+: cooldown left ([\d.]+)$");
                if (m.Success) left.Add(double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture));
            }
            // There are at least five ticks: the first shows just under 3 s left and the fifth
            // shows 0. The first steps each fall by 1 s, give or take 0.1.
            Assert.True(left.Count >= 5 && left[0] > 2.9 && left[4] == 0);
            for (int i = 1; i < 3; i++) Assert.InRange(left[i - 1] - left[i], 0.9, 1.1);
            Assert.Equal(0f, icon.fillAmount);
            // The countdown label reads between 1:20 and 1:30, depending on how long the pump ran.
            Assert.Matches(@"^00:01:(2\d|30)$", time.text);
        }
    }

    [Fact]
    public void WrongArgumentTypesGiveTheirMessages()
    {
        SetGlobal("go", new GameObject("Go"));
        // Each pair is a call and its expected message; each call passes a value of the wrong
        // type, nil included, to one parameter of one function.
        string[] cases = {
            "ShowFPS(1)", "ShowFPS: param 1 must be boolean",
            "ShowStat(nil)", "ShowStat: param 1 must be boolean",
            "ShowMemAlloc('x')", "ShowMemAlloc: param 1 must be boolean",
            "AddStatInfo({}, 'x')", "AddStatInfo: param 1 must be string",
            "AddStatInfo('k', nil)", "AddStatInfo: param 2 must be string",
            "EnableIOLog(1)", "EnableIOLog: param 1 must be boolean",
            "EnableResLog(nil)", "EnableResLog: param 1 must be boolean",
            "EnableLuaLog('on')", "EnableLuaLog: param 1 must be boolean",
            "BeginSamp(nil)", "BeginSamp: param 1 must be string",
            "UnbindUserData(1)", "UnbindUserData: param 1 must be userdata",
            "AddCoolDownData('a', 1)", "AddCoolDownData: param 1 must be number",
            "AddCoolDownData(1, nil)", "AddCoolDownData: param 2 must be number",
            "UpdateCoolDownData(1, 1, {})", "UpdateCoolDownData: param 3 must be number",
            "GetCoolDownData(nil)", "GetCoolDownData: param 1 must be number",
            "AddCoolDownComponent(1, 1)", "AddCoolDownComponent: param 1 must be GameObject",
            "AddCoolDownComponent(go, 'x')", "AddCoolDownComponent: param 2 must be number",
            "AddTimeStampCountDownComponent(nil, 1)", "AddTimeStampCountDownComponent: param 1 must be GameObject",
            "AddTimeStampCountDownComponent(go, {})", "AddTimeStampCountDownComponent: param 2 must be number",
            "SetProgress({}, 1)", "SetProgress: param 1 must be GameObject",
            "SetProgress(go, nil)", "SetProgress: param 2 must be number",
            "SetShakeDetectorParam('x', 1, print)", "SetShakeDetectorParam: param 1 must be number",
            "SetShakeDetectorParam(1, nil, print)", "SetShakeDetectorParam: param 2 must be number",
            "SetShakeDetectorParam(1, 1, 1)", "SetShakeDetectorParam: param 3 must be function",
            "GetMaxNGUIDepthRecursively(1)", "GetMaxNGUIDepthRecursively: param 1 must be GameObject",
            "AddNGUIDepthRecursively(nil, 1)", "AddNGUIDepthRecursively: param 1 must be GameObject",
            "AddNGUIDepthRecursively(go, 'x')", "AddNGUIDepthRecursively: param 2 must be number",
            "UIReleaseInactive('root')", "UIReleaseInactive: param 1 must be GameObject",
            "FontRequestCharactersInTexture(go, 'a', 1)", "FontRequestCharactersInTexture: param 1 must be Font",
            "EnableAndroidKeyBoard(nil)", "EnableAndroidKeyBoard: param 1 must be boolean",
        };
        // Steps by two, taking the call at i and its message at i + 1.
        for (int i = 0; i < cases.Length; i += 2)
            Assert.Equal(cases[i + 1], LuaError("GameUtil." + cases[i]));
    }
}
