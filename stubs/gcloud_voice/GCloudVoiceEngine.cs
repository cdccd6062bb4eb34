// Stand-in for the GCloudVoice SDK's engine: no network and no microphone. It keeps the state its
// calls set and answers from it with the SDK's error codes. A recording is a WAV of silence
// (8 kHz, 16-bit, mono) as long as the recording lasted; an upload is a copy kept under a new file
// id in Path.GetTempPath()/gcloud_voice_stub, readable via LastFileID. Not thread-safe.

using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using static gcloud_voice.GCloudVoiceErr;

namespace gcloud_voice
{
    public class GCloudVoiceEngine : IGCloudVoice
    {
        private const int SampleRate = 8000, BytesPerSecond = SampleRate * 2;

        /// <summary>Where uploads are kept, one "&lt;fileID&gt;.wav" each.</summary>
        public static readonly string StoreDirectory = Path.Combine(Path.GetTempPath(), "gcloud_voice_stub");

        private string recordPath, playPath;
        private bool initialised, keyApplied;
        private GCloudVoiceMode mode = GCloudVoiceMode.RealTime;
        private GCloudVoiceRole role;
        private int micVolume = 100, speakerVolume = 100, maxMessageMs = 60000;
        private long playLengthMs;
        private readonly Stopwatch recordClock = new Stopwatch(), playClock = new Stopwatch();

        // What the calls set, readable for checks.
        public (string AppID, string AppKey, string OpenID) AppInfo { get; private set; }
        public string ServerUrl { get; private set; }
        public bool LogEnabled { get; private set; }
        public bool SpeakerOn { get; private set; }
        public (uint EventRequestID, uint EventCode, uint Param, uint[] Bytes) LastInvoke { get; private set; }
        /// <summary>The joined room, or null, and the member id it was joined with.</summary>
        public string RoomName { get; private set; }
        public int MemberID { get; private set; }
        public bool IsMicOpen { get; private set; }
        public bool IsSpeakerOpen { get; private set; }
        public bool IsPaused { get; private set; }
        public bool IsRecording => recordPath != null;
        /// <summary>True from PlayRecordedFile until StopPlayFile or until the file's length has elapsed.</summary>
        public bool IsPlaying => playPath != null && playClock.ElapsedMilliseconds < playLengthMs;
        /// <summary>The id given by the last successful UploadRecordedFile, or null.</summary>
        public string LastFileID { get; private set; }

        // ---- Setup and lifecycle ----

        public override int SetAppInfo(string appID, string appKey, string openID) =>
            Run(() => AppInfo = (appID, appKey, openID),
                When(string.IsNullOrEmpty(appID) || string.IsNullOrEmpty(appKey) || string.IsNullOrEmpty(openID), GCLOUD_VOICE_PARAM_NULL));
        // Needs only SetAppInfo, so the server can be set before or after Init.
        public override int SetServerInfo(string url) =>
            Run(() => ServerUrl = url, When(AppInfo.AppID == null, GCLOUD_VOICE_NEED_SETAPPINFO), When(string.IsNullOrEmpty(url), GCLOUD_VOICE_PARAM_NULL));
        public override int Init() => Run(() => initialised = true, When(AppInfo.AppID == null, GCLOUD_VOICE_NEED_SETAPPINFO));
        // The mode can't change inside a room or while recording or playing.
        public override int SetMode(GCloudVoiceMode mode) =>
            Run(() => this.mode = mode, Ready(), When(!Enum.IsDefined(mode), GCLOUD_VOICE_PARAM_INVALID),
                When(mode != this.mode && (RoomName != null || IsRecording || IsPlaying), GCLOUD_VOICE_MODE_STATE_ERR));
        /// <summary>
        /// Dispatches nothing, unlike the SDK's Poll, which delivers the callbacks reporting the
        /// outcome of asynchronous calls such as joining a room, uploading or downloading; no such
        /// callback ever comes from this stub.
        /// </summary>
        public override int Poll() => Run(null, Ready());
        public override int Pause() => Run(() => IsPaused = true, Ready());
        public override int Resume() => Run(() => IsPaused = false, Ready());
        public override int EnableLog(bool enable) => Run(() => LogEnabled = enable, Ready());
        public override int invoke(uint eventRequestID, uint eventCode, uint param, uint[] bytes) =>
            Run(() => LastInvoke = (eventRequestID, eventCode, param, bytes), Ready());

        // ---- Real-time rooms: RealTime or HIGHQUALITY mode, one room at a time ----

        public override int JoinTeamRoom(string roomName, int msTimeout) =>
            Join(roomName, "", 0, GCloudVoiceRole.ANCHOR, msTimeout);
        public override int JoinTeamRoom(string roomName, string authBuffer, int memberID, int msTimeout) =>
            Join(roomName, authBuffer, memberID, GCloudVoiceRole.ANCHOR, msTimeout);
        public override int JoinNationalRoom(string roomName, GCloudVoiceRole role, int msTimeout) =>
            Join(roomName, "", 0, role, msTimeout);
        public override int JoinNationalRoom(string roomName, string authBuffer, int memberID, GCloudVoiceRole role, int msTimeout) =>
            Join(roomName, authBuffer, memberID, role, msTimeout);
        // An FM room is listen-only: its members join as audience.
        public override int JoinFMRoom(string roomName, int msTimeout) =>
            Join(roomName, "", 0, GCloudVoiceRole.AUDIENCE, msTimeout);
        public override int QuitRoom(string roomName, int msTimeout) =>
            Run(() => { RoomName = null; IsMicOpen = IsSpeakerOpen = false; },
                Ready(), When(string.IsNullOrEmpty(roomName), GCLOUD_VOICE_PARAM_NULL), When(roomName != RoomName, GCLOUD_VOICE_QUIT_ROOMNAME_ERR));
        public override int OpenMic() =>
            Run(() => IsMicOpen = true, InRoom(), When(IsPaused, GCLOUD_VOICE_MODE_STATE_ERR),
                When(role != GCloudVoiceRole.ANCHOR, GCLOUD_VOICE_OPENMIC_NOTANCHOR_ERR));
        public override int CloseMic() => Run(() => IsMicOpen = false, InRoom());
        public override int OpenSpeaker() => Run(() => IsSpeakerOpen = true, InRoom(), When(IsPaused, GCLOUD_VOICE_MODE_STATE_ERR));
        public override int CloseSpeaker() => Run(() => IsSpeakerOpen = false, InRoom());
        /// <summary>
        /// memberID and enable are ignored, unlike the SDK, where this call mutes or unmutes that
        /// member's voice.
        /// </summary>
        public override int ForbidMemberVoice(int memberID, bool enable) =>
            Run(null, InRoom());

        // ---- Voice messages: Messages mode (Translation too for the key and SpeechToText) ----

        public override int ApplyMessageKey(int msTimeout) =>
            Run(() => keyApplied = true, ForMessages(false, true), When(msTimeout < 0, GCLOUD_VOICE_PARAM_INVALID));
        public override int ApplyMessageKey(string roomName, int memberID, int msTimeout) =>
            Run(() => keyApplied = true, ForMessages(false, true), When(string.IsNullOrEmpty(roomName), GCLOUD_VOICE_PARAM_NULL),
                When(msTimeout < 0, GCLOUD_VOICE_PARAM_INVALID));
        public override int SetMaxMessageLength(int msTime) =>
            Run(() => maxMessageMs = msTime, Ready(), When(msTime <= 0, GCLOUD_VOICE_PARAM_INVALID));

        // Writes an empty WAV at once (creating the directory), so a bad path fails here.
        public override int StartRecording(string filePath) =>
            RunIO(() => { if (!WriteSilence(filePath, 0)) return false; recordPath = filePath; recordClock.Restart(); return true; },
                GCLOUD_VOICE_PATH_ACCESS_ERR, ForMessages(false, false), When(string.IsNullOrEmpty(filePath), GCLOUD_VOICE_PARAM_NULL),
                When(IsPaused, GCLOUD_VOICE_MODE_STATE_ERR), When(IsRecording, GCLOUD_VOICE_RECORDING_ERR));
        // Rewrites the file with the elapsed time, capped at SetMaxMessageLength (60 s until set).
        public override int StopRecording() =>
            RunIO(() =>
            {
                string path = recordPath;
                recordPath = null; recordClock.Stop();
                return WriteSilence(path, Math.Min(recordClock.ElapsedMilliseconds, maxMessageMs));
            }, GCLOUD_VOICE_PATH_ACCESS_ERR, Ready(), When(!IsRecording, GCLOUD_VOICE_RECORDING_ERR));
        /// <summary>
        /// The copy is finished before the call returns, and LastFileID takes the place of the file
        /// id that the SDK reports to its upload callback once an upload completes.
        /// </summary>
        public override int UploadRecordedFile(string filePath, int msTimeout)
        {
            string id = Guid.NewGuid().ToString("N");
            return RunIO(() => { if (!CopyFile(filePath, StoredPath(id))) return false; LastFileID = id; return true; },
                GCLOUD_VOICE_UPLOAD_ERR, ForMessages(true, false), When(string.IsNullOrEmpty(filePath), GCLOUD_VOICE_PARAM_NULL),
                When(msTimeout < 0, GCLOUD_VOICE_PARAM_INVALID), When(IsRecording && SamePath(filePath, recordPath), GCLOUD_VOICE_RECORDING_ERR),
                When(!File.Exists(filePath), GCLOUD_VOICE_OPENFILE_ERR));
        }
        public override int DownloadRecordedFile(string fileID, string filePath, int msTimeout) =>
            RunIO(() => CopyFile(StoredPath(fileID), filePath), GCLOUD_VOICE_PATH_ACCESS_ERR, ForMessages(true, false),
                When(string.IsNullOrEmpty(fileID) || string.IsNullOrEmpty(filePath), GCLOUD_VOICE_PARAM_NULL),
                When(msTimeout < 0, GCLOUD_VOICE_PARAM_INVALID), When(!IsStored(fileID), GCLOUD_VOICE_DOWNLOAD_ERR));
        public override int PlayRecordedFile(string filePath) =>
            RunIO(() =>
            {
                if (!Measure(filePath, out long ms, out _)) return false;
                playPath = filePath; playLengthMs = ms; playClock.Restart();
                return true;
            }, GCLOUD_VOICE_OPENFILE_ERR, ForMessages(false, false), When(string.IsNullOrEmpty(filePath), GCLOUD_VOICE_PARAM_NULL),
                When(IsPaused, GCLOUD_VOICE_MODE_STATE_ERR));
        public override int StopPlayFile() =>
            Run(() => { playPath = null; playClock.Stop(); }, Ready(), When(!IsPlaying, GCLOUD_VOICE_TVE_PLAYSOUND_ERR));
        // The id must be an upload's; silence has no words, so there is no text to deliver.
        public override int SpeechToText(string fileID, int code, int msTimeout) => SpeechToText(fileID, "", 0, code, msTimeout);
        public override int SpeechToText(string fileID, string language, int appID, int code, int msTimeout) =>
            Run(null, ForMessages(true, true), When(string.IsNullOrEmpty(fileID) || language == null, GCLOUD_VOICE_PARAM_NULL),
                When(msTimeout < 0 || !IsStored(fileID), GCLOUD_VOICE_PARAM_INVALID));
        // Fills msTime[0] with the length in ms and fileSize[0] with the size in bytes.
        public override int GetFileParam(string filePath, int[] msTime, float[] fileSize) =>
            RunIO(() =>
            {
                if (!Measure(filePath, out long ms, out long size)) return false;
                msTime[0] = (int)Math.Min(ms, int.MaxValue); fileSize[0] = size;
                return true;
            }, GCLOUD_VOICE_OPENFILE_ERR, Ready(), When(string.IsNullOrEmpty(filePath) || msTime == null || fileSize == null, GCLOUD_VOICE_PARAM_NULL),
                When(msTime?.Length == 0 || fileSize?.Length == 0, GCLOUD_VOICE_PARAM_INVALID));

        // ---- Devices: a level is the volume last set (100 until set), or an error code ----

        public override int GetMicLevel() => GetMicLevel(false);
        public override int GetMicLevel(bool fadeOut) => Ready() == GCLOUD_VOICE_SUCC ? micVolume : (int)Ready();
        public override int GetSpeakerLevel() => Ready() == GCLOUD_VOICE_SUCC ? speakerVolume : (int)Ready();
        public override int SetMicVolume(int volume) => Run(() => micVolume = volume, Ready(), When(volume < 0, GCLOUD_VOICE_PARAM_INVALID));
        public override int SetSpeakerVolume(int volume) => Run(() => speakerVolume = volume, Ready(), When(volume < 0, GCLOUD_VOICE_PARAM_INVALID));
        public override int EnableSpeakerOn(bool enable) => Run(() => SpeakerOn = enable, Ready());
        /// <summary>
        /// Checks only setup and pause, unlike the SDK, which tests whether a microphone is usable.
        /// </summary>
        public override int TestMic() => Run(null, Ready(), When(IsPaused, GCLOUD_VOICE_MODE_STATE_ERR));

        // ---- Checks: all are evaluated, the first failing one is returned ----

        private GCloudVoiceErr Ready() =>
            AppInfo.AppID == null ? GCLOUD_VOICE_NEED_SETAPPINFO : initialised ? GCLOUD_VOICE_SUCC : GCLOUD_VOICE_NEED_INIT;
        private GCloudVoiceErr InRoom() => First(Ready(), When(RoomName == null, GCLOUD_VOICE_REALTIME_STATE_ERR));
        private GCloudVoiceErr ForMessages(bool needKey, bool translationToo) => First(Ready(),
            When(mode != GCloudVoiceMode.Messages && !(translationToo && mode == GCloudVoiceMode.Translation), GCLOUD_VOICE_MODE_STATE_ERR),
            When(needKey && !keyApplied, GCLOUD_VOICE_NEED_AUTHKEY));
        private static GCloudVoiceErr When(bool failed, GCloudVoiceErr code) => failed ? code : GCLOUD_VOICE_SUCC;
        private static GCloudVoiceErr First(params GCloudVoiceErr[] checks) => Array.Find(checks, e => e != GCLOUD_VOICE_SUCC);

        // Applies the change only if every check passed.
        private static int Run(Action change, params GCloudVoiceErr[] checks)
        {
            GCloudVoiceErr e = First(checks);
            if (e == GCLOUD_VOICE_SUCC) change?.Invoke();
            return (int)e;
        }

        // Same, for a change on files that can still fail with ioFailure.
        private static int RunIO(Func<bool> change, GCloudVoiceErr ioFailure, params GCloudVoiceErr[] checks)
        {
            GCloudVoiceErr e = First(checks);
            return (int)(e != GCLOUD_VOICE_SUCC ? e : change() ? GCLOUD_VOICE_SUCC : ioFailure);
        }

        /// <summary>
        /// The room is joined before the call returns and msTimeout is only checked for sign,
        /// unlike the SDK, where joining is asynchronous and its result arrives through a callback
        /// during Poll.
        /// </summary>
        private int Join(string roomName, string authBuffer, int memberID, GCloudVoiceRole role, int msTimeout) =>
            Run(() => { RoomName = roomName; this.role = role; MemberID = memberID; }, Ready(),
                When(mode != GCloudVoiceMode.RealTime && mode != GCloudVoiceMode.HIGHQUALITY, GCLOUD_VOICE_MODE_STATE_ERR),
                When(string.IsNullOrEmpty(roomName) || authBuffer == null, GCLOUD_VOICE_PARAM_NULL),
                When(msTimeout < 0 || !Enum.IsDefined(role), GCLOUD_VOICE_PARAM_INVALID), When(RoomName != null, GCLOUD_VOICE_JOIN_ERR));

        // ---- Files ----

        private static string StoredPath(string fileID) => Path.Combine(StoreDirectory, fileID + ".wav");
        private static bool IsStored(string fileID) => Guid.TryParseExact(fileID, "N", out _) && File.Exists(StoredPath(fileID));
        private static bool SamePath(string a, string b) => a != null && b != null && Path.GetFullPath(a) == Path.GetFullPath(b);
        private static bool CopyFile(string from, string to) => Try(() => { CreateDirectoryOf(to); File.Copy(from, to, true); });

        private static bool WriteSilence(string path, long ms) => Try(() =>
        {
            CreateDirectoryOf(path);
            int data = (int)(ms * BytesPerSecond / 1000) & ~1;
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF"u8); w.Write(36 + data); w.Write("WAVEfmt "u8); w.Write(16);
                w.Write((short)1); w.Write((short)1); w.Write(SampleRate); w.Write(BytesPerSecond);
                w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(data);
                w.Write(new byte[data]);
            }
        });

        // Length from the WAV's "fmt " and "data" chunks; a file that is not a WAV counts as raw
        // 8 kHz 16-bit mono samples.
        private static bool Measure(string path, out long ms, out long size)
        {
            long length = 0, data = 0, rate = BytesPerSecond;
            bool ok = File.Exists(path) && Try(() =>
            {
                using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
                {
                    Func<string> tag = () => Encoding.ASCII.GetString(r.ReadBytes(4));
                    length = data = r.BaseStream.Length;
                    if (length < 12 || tag() != "RIFF" || r.ReadUInt32() < 4 || tag() != "WAVE") return;
                    data = 0;
                    while (r.BaseStream.Position + 8 <= length)
                    {
                        string id = tag();
                        long chunk = r.ReadUInt32(), next = r.BaseStream.Position + chunk + (chunk & 1);
                        if (id == "fmt " && chunk >= 16) { r.ReadUInt64(); rate = r.ReadUInt32(); }
                        else if (id == "data") { data = Math.Min(chunk, length - r.BaseStream.Position); break; }
                        r.BaseStream.Position = next;
                    }
                }
            });
            ms = ok && rate > 0 ? data * 1000 / rate : 0;
            size = length;
            return ok;
        }

        private static void CreateDirectoryOf(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        }

        private static bool Try(Action action)
        {
            try { action(); return true; }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException) { return false; }
        }
    }
}
