// Stand-in for Unity's Resources and TextAsset: assets are files under
// Application.streamingAssetsPath. An image gives a Texture2D, a text file a TextAsset, and an
// empty file <path>.prefab stands for a prefab (missing art is a blank placeholder) and gives a
// blank GameObject named after its last segment (kept out of the scene, like a prefab asset;
// Instantiate it to get one in the scene). A .wav file gives an AudioClip. A path with no asset
// file gives null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] imageExts = { ".png", ".jpg", ".jpeg", ".tga", ".bmp" };
        static readonly string[] textExts = { ".txt", ".bytes", ".json" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        // The same path gives the same asset until UnloadUnusedAssets (or PlayerLoop.Reset).
        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = path.Replace('\\', '/');
            Object o;
            if (cache.TryGetValue(key, out o) && o) return o;
            o = LoadFile(key);
            cache[key] = o;
            return o;
        }

        public static void UnloadUnusedAssets() { cache.Clear(); }

        internal static void ClearCache() { cache.Clear(); }

        static Object LoadFile(string path)
        {
            string full = Path.Combine(Application.streamingAssetsPath, path);
            string ext = Path.GetExtension(full).ToLowerInvariant();
            if (ext == ".wav" && File.Exists(full)) return Sound(full, path);
            if (File.Exists(full + ".wav")) return Sound(full + ".wav", path);
            if (File.Exists(full))
                return Array.IndexOf(imageExts, ext) >= 0 ? Image(full, path) : Text(full, path);
            foreach (string e in new[] { ".png", ".jpg" })
                if (File.Exists(full + e)) return Image(full + e, path);
            foreach (string e in textExts)
                if (File.Exists(full + e)) return Text(full + e, path);
            if (!File.Exists(full + ".prefab")) return null;
            string last = path.TrimEnd('/');
            last = last.Substring(last.LastIndexOf('/') + 1);
            return new GameObject(last, false);
        }

        static Object Image(string file, string path)
        {
            Texture2D tex = new Texture2D(0, 0);
            if (!tex.LoadImage(File.ReadAllBytes(file)))
            {
                Debug.LogError("Resources.Load: can't decode image " + file);
                return null;
            }
            tex.name = Path.GetFileNameWithoutExtension(path);
            return tex;
        }

        static Object Sound(string file, string path)
        {
            AudioClip clip = AudioClip.FromWav(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(path));
            if (clip == null) Debug.LogError("Resources.Load: can't read sound " + file);
            return clip;
        }

        static Object Text(string file, string path)
        {
            TextAsset t = new TextAsset(File.ReadAllBytes(file));
            t.name = Path.GetFileNameWithoutExtension(path);
            return t;
        }
    }
}
