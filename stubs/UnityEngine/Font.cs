// Stand-in for Unity's Font: RequestCharactersInTexture adds each new character at that size to
// characterInfo, the glyphs the font texture holds. Nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CharacterInfo
    {
        public int index;
        public int size;
    }

    public sealed class Font : Object
    {
        readonly List<CharacterInfo> glyphs = new List<CharacterInfo>();

        public CharacterInfo[] characterInfo { get { return glyphs.ToArray(); } }

        public void RequestCharactersInTexture(string characters, int size)
        {
            foreach (char c in characters)
                if (!glyphs.Exists(g => g.index == c && g.size == size))
                    glyphs.Add(new CharacterInfo { index = c, size = size });
        }
    }
}
