// Stand-in for Unity's audio: AudioClip (its length read from a WAV file's header), AudioSource and
// AudioListener. Nothing is heard: a source keeps its clip and reports that it plays; the listener
// keeps its volume.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        // A RIFF/WAVE file: the length is the data chunk's size over the format's bytes per second.
        internal static AudioClip FromWav(byte[] data, string name)
        {
            if (data.Length < 12 || System.Text.Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || System.Text.Encoding.ASCII.GetString(data, 8, 4) != "WAVE") return null;
            int byteRate = 0;
            for (int at = 12; at + 8 <= data.Length; at += 8 + ((BitConverter.ToInt32(data, at + 4) + 1) & ~1))
            {
                string id = System.Text.Encoding.ASCII.GetString(data, at, 4);
                int size = BitConverter.ToInt32(data, at + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(data, at + 16);
                else if (id == "data" && byteRate > 0) return new AudioClip { name = name, length = (float)size / byteRate };
            }
            return null;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
