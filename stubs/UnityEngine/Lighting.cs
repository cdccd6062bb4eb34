// Stand-in for Unity's baked lighting: LightmapSettings, LightmapData and LightProbes. Nothing is
// lit: the settings keep the lightmaps and probes set and report them.
namespace UnityEngine
{
    public sealed class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
    }

    public sealed class LightProbes : Object
    {
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightProbes lightProbes { get; set; }
    }
}
