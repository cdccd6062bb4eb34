using System;

namespace GNET.Common
{
    /// <summary>A byte buffer of which the first size() bytes are the data (handed to Lua as "Octets").</summary>
    public class Octets
    {
        byte[] data;
        int count;

        public Octets(byte[] data, int pos, int size)
        {
            this.data = new byte[size];
            Array.Copy(data, pos, this.data, 0, size);
            count = size;
        }

        public byte[] buffer() { return data; }

        public int size() { return count; }
    }
}
