using System;
using System.IO;

namespace App.Archive
{
    /// <summary>
    /// A little-endian record of a fixed size, filled value by value and then written out.
    /// </summary>
    sealed class EndOfCentralDirectory
    {
        private readonly byte[] buffer;
        private int length;

        public EndOfCentralDirectory(int size)
        {
            this.buffer = new byte[size];
        }

        internal void WriteUInt32(uint value)
        {
            this.WriteUInt16((ushort)value);
            this.WriteUInt16((ushort)(value >> 16));
        }

        internal void WriteUInt16(ushort value)
        {
            this.buffer[this.length++] = (byte)value;
            this.buffer[this.length++] = (byte)(value >> 8);
        }

        internal void WriteTo(Stream stream)
        {
            stream.Write(this.buffer, 0, this.buffer.Length);
        }
    }
}
