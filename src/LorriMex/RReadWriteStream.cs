using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace LorriMex
{
    /// <summary>
    /// In-memory byte stream that is written and read back through one position, such as a UDP
    /// packet. With IsReverseBytes set, int, short, uint and ushort are big-endian.
    /// </summary>
    public class RReadWriteStream
    {
        protected string filename;
        protected MemoryStream stream;
        public bool IsReverseBytes;
        protected const int blockSize = 1 << 20;
        byte[] buffer;
        /// <summary>
        /// Copy buffer of blockSize bytes, made on first use.
        /// </summary>
        protected byte[] bytes { get { return buffer ?? (buffer = new byte[blockSize]); } }

        public RReadWriteStream()
        {
            stream = new MemoryStream();
        }

        /// <summary>
        /// Nothing is read from the file; a subclass may write the buffer to it on Close.
        /// </summary>
        public RReadWriteStream(string filename) : this()
        {
            this.filename = filename;
        }

        /// <summary>
        /// Reads the given bytes from position 0; writing appends after them.
        /// </summary>
        public RReadWriteStream(byte[] data) : this()
        {
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }

        public long Position { get { return stream.Position; } set { stream.Position = value; } }
        public long Length { get { return stream.Length; } }
        public byte[] Bytes { get { return stream.ToArray(); } }

        public virtual void Close()
        {
            stream.Dispose();
        }

        public void WriteBytes(byte[] b)
        {
            stream.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Unicode text takes two bytes per char (RStringExtensions.encoding); otherwise one byte
        /// per char.
        /// </summary>
        public void WriteBytes(string s, bool unicode)
        {
            WriteBytes(unicode ? RStringExtensions.encoding.GetBytes(s) : Encoding.Latin1.GetBytes(s));
        }

        /// <summary>
        /// Writes each item's text followed by a tab.
        /// </summary>
        public void WriteTab(params object[] items)
        {
            foreach (object item in items)
                WriteBytes(item + "\t", false);
        }

        /// <summary>
        /// Writes the items separated by tabs, then CR LF.
        /// </summary>
        public void WriteTabLine(params object[] items)
        {
            WriteBytes(string.Join("\t", items) + "\r\n", false);
        }

        public short ReverseBytes(short v) { return IsReverseBytes ? BinaryPrimitives.ReverseEndianness(v) : v; }
        public ushort ReverseBytes(ushort v) { return IsReverseBytes ? BinaryPrimitives.ReverseEndianness(v) : v; }
        public int ReverseBytes(int v) { return IsReverseBytes ? BinaryPrimitives.ReverseEndianness(v) : v; }
        public uint ReverseBytes(uint v) { return IsReverseBytes ? BinaryPrimitives.ReverseEndianness(v) : v; }

        byte[] Read(int n)
        {
            var b = new byte[n];
            if (stream.Read(b, 0, n) < n) throw new EndOfStreamException();
            return b;
        }

        public static RReadWriteStream operator +(RReadWriteStream s, byte v) { s.WriteBytes(new[] { v }); return s; }
        public static RReadWriteStream operator +(RReadWriteStream s, ushort v) { s.WriteBytes(BitConverter.GetBytes(s.ReverseBytes(v))); return s; }
        public static RReadWriteStream operator +(RReadWriteStream s, int v) { s.WriteBytes(BitConverter.GetBytes(s.ReverseBytes(v))); return s; }
        public static RReadWriteStream operator +(RReadWriteStream s, uint v) { s.WriteBytes(BitConverter.GetBytes(s.ReverseBytes(v))); return s; }

        public static explicit operator byte(RReadWriteStream s) { return s.Read(1)[0]; }
        public static explicit operator ushort(RReadWriteStream s) { return s.ReverseBytes(BitConverter.ToUInt16(s.Read(2), 0)); }
        public static explicit operator int(RReadWriteStream s) { return s.ReverseBytes(BitConverter.ToInt32(s.Read(4), 0)); }
        public static explicit operator uint(RReadWriteStream s) { return s.ReverseBytes(BitConverter.ToUInt32(s.Read(4), 0)); }
    }
}
