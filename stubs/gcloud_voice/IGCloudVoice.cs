// Stand-in for the GCloudVoice voice SDK (namespace gcloud_voice): the engine API the game calls
// through LuaIGCloudVoice and GCloudVoice.GetEngine, and the enums it uses. The SDK's servers and
// microphone can't be had here, so GCloudVoiceEngine answers locally. Written from the callers'
// needs; the numbers are those of the Lua tables in LuaEnum.cs.

namespace gcloud_voice
{
    public enum GCloudVoiceMode { RealTime = 0, Messages = 1, Translation = 2, HIGHQUALITY = 4 }
    public enum GCloudVoiceRole { ANCHOR = 1, AUDIENCE = 2 }

    /// <summary>The codes the stand-in returns (LuaEnum's GCloudVoiceErr table has more).</summary>
    public enum GCloudVoiceErr
    {
        GCLOUD_VOICE_SUCC = 0,
        GCLOUD_VOICE_PARAM_NULL = 4097,
        GCLOUD_VOICE_NEED_SETAPPINFO = 4098,
        GCLOUD_VOICE_RECORDING_ERR = 4100,
        GCLOUD_VOICE_MODE_STATE_ERR = 4102,
        GCLOUD_VOICE_PARAM_INVALID = 4103,
        GCLOUD_VOICE_OPENFILE_ERR = 4104,
        GCLOUD_VOICE_NEED_INIT = 4105,
        GCLOUD_VOICE_REALTIME_STATE_ERR = 8193,
        GCLOUD_VOICE_JOIN_ERR = 8194,
        GCLOUD_VOICE_QUIT_ROOMNAME_ERR = 8195,
        GCLOUD_VOICE_OPENMIC_NOTANCHOR_ERR = 8196,
        GCLOUD_VOICE_PATH_ACCESS_ERR = 12290,
        GCLOUD_VOICE_NEED_AUTHKEY = 12292,
        GCLOUD_VOICE_UPLOAD_ERR = 12293,
        GCLOUD_VOICE_DOWNLOAD_ERR = 12295,
        GCLOUD_VOICE_TVE_PLAYSOUND_ERR = 12297,
    }

    /// <summary>
    /// The voice engine. Every method returns a GCloudVoiceErr code as int (GCLOUD_VOICE_SUCC on
    /// success), except GetMicLevel/GetSpeakerLevel, which return a level once the engine is set up.
    /// </summary>
    public abstract class IGCloudVoice
    {
        // Setup and lifecycle.
        public abstract int SetAppInfo(string appID, string appKey, string openID);
        public abstract int SetServerInfo(string url);
        public abstract int Init();
        public abstract int SetMode(GCloudVoiceMode mode);
        public abstract int Poll();
        public abstract int Pause();
        public abstract int Resume();
        public abstract int EnableLog(bool enable);
        public abstract int invoke(uint eventRequestID, uint eventCode, uint param, uint[] bytes);

        // Real-time rooms.
        public abstract int JoinTeamRoom(string roomName, int msTimeout);
        public abstract int JoinTeamRoom(string roomName, string authBuffer, int memberID, int msTimeout);
        public abstract int JoinNationalRoom(string roomName, GCloudVoiceRole role, int msTimeout);
        public abstract int JoinNationalRoom(string roomName, string authBuffer, int memberID, GCloudVoiceRole role, int msTimeout);
        public abstract int JoinFMRoom(string roomName, int msTimeout);
        public abstract int QuitRoom(string roomName, int msTimeout);
        public abstract int OpenMic();
        public abstract int CloseMic();
        public abstract int OpenSpeaker();
        public abstract int CloseSpeaker();
        public abstract int ForbidMemberVoice(int memberID, bool enable);

        // Voice messages.
        public abstract int ApplyMessageKey(int msTimeout);
        public abstract int ApplyMessageKey(string roomName, int memberID, int msTimeout);
        public abstract int SetMaxMessageLength(int msTime);
        public abstract int StartRecording(string filePath);
        public abstract int StopRecording();
        public abstract int UploadRecordedFile(string filePath, int msTimeout);
        public abstract int DownloadRecordedFile(string fileID, string filePath, int msTimeout);
        public abstract int PlayRecordedFile(string filePath);
        public abstract int StopPlayFile();
        public abstract int SpeechToText(string fileID, int code, int msTimeout);
        public abstract int SpeechToText(string fileID, string language, int appID, int code, int msTimeout);
        public abstract int GetFileParam(string filePath, int[] msTime, float[] fileSize);

        // Devices.
        public abstract int GetMicLevel();
        public abstract int GetMicLevel(bool fadeOut);
        public abstract int GetSpeakerLevel();
        public abstract int SetMicVolume(int volume);
        public abstract int SetSpeakerVolume(int volume);
        public abstract int EnableSpeakerOn(bool enable);
        public abstract int TestMic();
    }
}
