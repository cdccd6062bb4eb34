/*
 * Drives the voice engine through Lua scripts, where each Lua call's return values come back
 * joined by commas and are compared as strings. The constructor clears the engine's private static
 * field by reflection and binds v and E, so every test starts from an unconfigured engine. Tests
 * call SetAppInfo and then Init before anything else, because the state test shows that skipping
 * either changes the returned error code.
 */
using System.Reflection;
using gcloud_voice;
using Xunit;

/// <summary>Voice chat from Lua: GCloudVoice.GetEngine and the IGCloudVoice calls on the SDK stand-in.</summary>
public class VoiceTests : LuaTest
{
    public VoiceTests()
    {
        // A fresh engine for each test: GCloudVoice hands out one per process.
        typeof(GCloudVoice).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Lua("v = GCloudVoice.GetEngine() E = GCloudVoiceErr");
    }

    [Fact]
    public void GetEngineTwiceGivesTheSameEngine()
    {
        // b:Init succeeding when only a got app info shows both calls return one shared engine,
        // and the GameUtil check passes when GameUtil is undefined.
        Assert.Equal("true,true", Lua(@"local a, b = GCloudVoice.GetEngine(), GCloudVoice.GetEngine()
            a:SetAppInfo('app', 'key', 'me')
            return b:Init() == E.GCLOUD_VOICE_SUCC, GameUtil == nil or GameUtil.Equals(a, b)"));
    }

    [Fact]
    public void RealTimeRoomInTheRightOrderSucceeds()
    {
        // Each of the eight calls must return 0, with the mic and speaker used only between
        // JoinTeamRoom and QuitRoom.
        Assert.Equal("0,0,0,0,0,0,0,0", Lua(@"return v:SetAppInfo('app', 'key', 'me'), v:Init(), v:SetMode(GCloudVoiceMode.RealTime),
            v:JoinTeamRoom('room1', 5000), v:OpenMic(), v:OpenSpeaker(), v:CloseMic(), v:QuitRoom('room1', 5000)"));
    }

    [Fact]
    public void StateRulesDecideTheErrorCodes()
    {
        // Each flag tests one rule in setup order: app info before Init, Init before joining, a
        // room before the mic, a matching mode, and quitting ends the room.
        Assert.Equal("true,true,true,true,true,true", Lua(@"
            local beforeInfo = v:JoinTeamRoom('room1', 5000) == E.GCLOUD_VOICE_NEED_SETAPPINFO
            v:SetAppInfo('app', 'key', 'me')
            local beforeInit = v:JoinTeamRoom('room1', 5000) == E.GCLOUD_VOICE_NEED_INIT
            v:Init()
            local micOutside = v:OpenMic() == E.GCLOUD_VOICE_REALTIME_STATE_ERR
            local recordInRealTime = v:StartRecording('/tmp/x.wav') == E.GCLOUD_VOICE_MODE_STATE_ERR
            v:SetMode(GCloudVoiceMode.Messages)
            local roomInMessages = v:JoinTeamRoom('room1', 5000) == E.GCLOUD_VOICE_MODE_STATE_ERR
            v:SetMode(GCloudVoiceMode.RealTime) v:JoinTeamRoom('room1', 5000) v:QuitRoom('room1', 5000)
            local micAfterQuit = v:OpenMic() == E.GCLOUD_VOICE_REALTIME_STATE_ERR
            return beforeInfo, beforeInit, micOutside, recordInRealTime, roomInMessages, micAfterQuit"));
    }

    [Fact]
    public void RecordingUploadDownloadAndPlay()
    {
        string dir = TempDir();
        Assert.Equal("0,0", Lua($@"v:SetAppInfo('app', 'key', 'me') v:Init()
            return v:SetMode(GCloudVoiceMode.Messages), v:StartRecording('{dir}/rec/a.wav')"));
        // The pause lets the recording run, and the size check below relies on it.
        System.Threading.Thread.Sleep(500);
        Assert.Equal("0,0,0", Lua($"return v:StopRecording(), v:ApplyMessageKey(5000), v:UploadRecordedFile('{dir}/rec/a.wav', 5000)"));
        Assert.True(new System.IO.FileInfo(dir + "/rec/a.wav").Length > 6000);
        Assert.True(System.IO.File.Exists(dir + "/rec/a.wav"));
        // The upload's file ID is read from the engine object, not returned to Lua, and then feeds
        // DownloadRecordedFile.
        string id = ((GCloudVoiceEngine)GCloudVoice.GetEngine()).LastFileID;
        Assert.Equal("0,0,0,true", Lua($@"return v:DownloadRecordedFile('{id}', '{dir}/b.wav', 5000), v:PlayRecordedFile('{dir}/b.wav'),
            v:StopPlayFile(), v:PlayRecordedFile('{dir}/missing.wav') == E.GCLOUD_VOICE_OPENFILE_ERR"));
        // Identical bytes show the download reproduced the uploaded recording.
        Assert.Equal(System.IO.File.ReadAllBytes(dir + "/rec/a.wav"), System.IO.File.ReadAllBytes(dir + "/b.wav"));
    }

    [Fact]
    public void VolumesReadBackWhatWasSet()
    {
        // Each getter returns the value just set, 70 and then 30.
        Assert.Equal("0,70,0,30", Lua(@"v:SetAppInfo('app', 'key', 'me') v:Init()
            return v:SetSpeakerVolume(70), v:GetSpeakerLevel(), v:SetMicVolume(30), v:GetMicLevel()"));
    }
}
