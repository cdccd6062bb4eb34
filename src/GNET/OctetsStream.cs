using System;

namespace GNET.Common
{
    /// <summary>
    /// A stream over received bytes, read from the front (handed to Lua as "OctetsStream").
    /// A compact unsigned length is big-endian: one byte below 0x80; two bytes tagged 10 below
    /// 0x4000; four bytes tagged 110 below 0x20000000; else the byte 0xE0 and four bytes.
    /// </summary>
    public class OctetsStream
    {
        readonly byte[] data;
        int pos;

        public OctetsStream(byte[] data) { this.data = data; }

        /// <summary>A compact unsigned length, then that many bytes.</summary>
        public Octets unmarshal_Octets()
        {
            int size = (int)uncompact_uint32();
            Octets o = new Octets(data, pos, size);
            pos += size;
            return o;
        }

        uint uncompact_uint32()
        {
            byte b = data[pos];
            if (b < 0x80) return ReadBig(1);
            if (b < 0xC0) return ReadBig(2) & 0x3FFF;
            if (b < 0xE0) return ReadBig(4) & 0x1FFFFFFF;
            pos++;
            return ReadBig(4);
        }

        uint ReadBig(int n)
        {
            if (pos + n > data.Length) throw new InvalidOperationException("OctetsStream: read past the end");
            uint v = 0;
            for (int i = 0; i < n; i++) v = v << 8 | data[pos++];
            return v;
        }
    }
}
