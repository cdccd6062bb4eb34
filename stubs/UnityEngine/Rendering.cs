// Stand-in for Unity's rendering objects: Texture, Texture2D (real pixels; PNG/JPG through
// StbImageSharp and StbImageWriteSharp), Shader, Material, Renderer, LineRenderer and Light.
// Nothing is drawn: the renderer-only types keep what is set and report it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        internal int w, h;

        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    // Pixels are stored row by row with row 0 at the bottom, as in Unity. Coordinates outside the
    // texture wrap around (the default Repeat wrap mode).
    public class Texture2D : Texture
    {
        Color[] pixels;

        internal override void OnCloned() { pixels = (Color[])pixels.Clone(); }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        /// <summary>
        /// The mipmap argument is ignored here: no mip levels are made, unlike Unity, which builds
        /// a mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Allocate(width, height);
        }

        public TextureFormat format { get; private set; }

        void Allocate(int width, int height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture2D: negative size");
            w = width;
            h = height;
            pixels = new Color[width * height];
        }

        int Index(int x, int y)
        {
            x %= w; if (x < 0) x += w;
            y %= h; if (y < 0) y += h;
            return y * w + x;
        }

        public Color GetPixel(int x, int y) { return pixels.Length == 0 ? Color.clear : pixels[Index(x, y)]; }

        public void SetPixel(int x, int y, Color color)
        {
            if (pixels.Length != 0) pixels[Index(x, y)] = color;
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h)
                throw new ArgumentException("Texture2D.GetPixels: block is out of the texture");
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(pixels, (y + j) * w + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels: array size must be width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>
        /// Apply does nothing in this stub, because the pixels are only ever held in memory; Unity
        /// uploads them to the GPU here.
        /// </summary>
        public void Apply() { }

        // RGBA bytes, top row first (the order image files use).
        byte[] ToRgbaTopDown()
        {
            byte[] data = new byte[w * h * 4];
            for (int row = 0; row < h; row++)
            {
                int src = (h - 1 - row) * w, dst = row * w * 4;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[src + x];
                    data[dst++] = c.r; data[dst++] = c.g; data[dst++] = c.b; data[dst++] = c.a;
                }
            }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(ToRgbaTopDown(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(ToRgbaTopDown(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, Mathf.Clamp(quality, 1, 100));
                return ms.ToArray();
            }
        }

        // Decodes PNG/JPG (and the other formats stb_image reads); the texture takes the image's size.
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            Allocate(img.Width, img.Height);
            for (int row = 0; row < h; row++)
            {
                int src = row * w * 4, dst = (h - 1 - row) * w;
                for (int x = 0; x < w; x++, src += 4)
                    pixels[dst + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
            }
            return true;
        }
    }

    // Find always succeeds: one Shader per name.
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader(string name) { this.name = name; }

        /// <summary>
        /// A name with no shader still gives a new Shader here, where Unity's Shader.Find returns
        /// null.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (shaders)
            {
                Shader s;
                if (!shaders.TryGetValue(name, out s) || !s) shaders[name] = s = new Shader(name);
                return s;
            }
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            if (shader) name = shader.name;
        }

        public Shader shader { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        internal override void OnCloned() { positions = (Vector3[])positions.Clone(); }

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; private set; } = 1f;
        public float endWidth { get; private set; } = 1f;
        public Color startColor { get; private set; } = Color.white;
        public Color endColor { get; private set; } = Color.white;

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetVertexCount(int count) { Array.Resize(ref positions, Math.Max(0, count)); }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition: index " + index + " out of bounds (" + positions.Length + " vertices)");
                return;
            }
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public enum LightType
    {
        Point = 2,
    }

    public enum LightShadows
    {
        None = 0,
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public Texture cookie { get; set; }
        public float cookieSize { get; set; } = 10f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
    }
}
