/*
 * Reads a binary stream in which most values start with a one-byte type tag. The obj property
 * reads that tag and dispatches to the raw Read methods, which fill the shared eight-byte buffer
 * through ReadFully and decode it with BitConverter. The implicit conversion operators call obj
 * and coerce its result, so each cast such as (int)this consumes one whole tagged value. Most
 * array readers take a tagged count, checked by CheckLength, then that many tagged elements;
 * ReadByteArray and ReadV2s instead read raw elements after their tagged count. Input can come
 * from a byte array, an open stream, or a file loaded wholly into memory.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace LorriMex
{
	public class RLoadSaveStream
	{
		/// <summary>
		/// One mebibyte. Files shorter than this are read in a single call; longer ones are copied
		/// in chunks of this size.
		/// </summary>
		protected const int blockSize = 1048576;
		/// <summary>
		/// Every read draws from this stream, which each RLoadStream constructor sets; the
		/// end-of-stream checks need it to support Length and Position.
		/// </summary>
		public Stream stream;
		/// <summary>
		/// Scratch buffer for scalar reads, eight bytes so it holds the widest value (long, ulong,
		/// double); each read overwrites it from index 0.
		/// </summary>
		protected byte[] bytes = new byte[8];
		public RLoadSaveStream()
		{ }

		/// <summary>
		/// UTF-16 little-endian, two bytes per character, so the length prefix ReadString reads
		/// counts bytes, not characters.
		/// </summary>
		public static Encoding encoding = new UnicodeEncoding();
	}

	public class RLoadStream : RLoadSaveStream
	{
		/// <summary>
		/// Wraps the given array, with the position on its first byte.
		/// </summary>
		public RLoadStream(byte[] bytes)
		{
			stream = new MemoryStream(bytes);
			stream.Position = 0;
		}

		/// <summary>
		/// Reads from the caller's stream at its current position; Close will also close that
		/// stream.
		/// </summary>
		public RLoadStream(Stream stream)
			: base()
		{
			this.stream = stream;
		}

		/// <summary>
		/// Loads the whole file into memory and closes the file before returning, so later reads
		/// never touch it. For example, a 2621440-byte file takes the chunked branch and is copied
		/// as 1048576, 1048576 and 524288 bytes.
		/// </summary>
		public RLoadStream(string filename)
		{
			FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
			long total = stream.Length;
			byte[] bytes;
			if(total < blockSize) {
				bytes = new byte[total];
				stream.Read(bytes, 0, bytes.Length);
				this.stream = new MemoryStream(bytes);
			}
			else {
				bytes = new byte[blockSize];
				this.stream = new MemoryStream();
				while(total > 0) {
					int size = total < blockSize ? (int)total : blockSize;
					stream.Read(bytes, 0, size);
					this.stream.Write(bytes, 0, size);
					total -= size;
				}
			}
			stream.Close();
			// The chunked branch leaves the position at the end after writing, so without this
			// rewind the first read would hit end of stream.
			this.stream.Position = 0;
		}

		public void Close()
		{
			stream.Close();
		}

		/// <summary>
		/// True once every byte has been consumed; it needs a seekable stream, since Length is not
		/// available otherwise.
		/// </summary>
		public bool IsEof { get { return stream.Position == stream.Length; } }
		public bool IsNotEof { get { return !IsEof; } }

		/// <summary>
		/// Rejects a negative count, and on a seekable stream one larger than the bytes left,
		/// before any array is sized from it. With 100 bytes remaining, a prefix of 500 throws;
		/// non-seekable streams get only the negative check.
		/// </summary>
		int CheckLength(int length)
		{
			if(length < 0 || (stream.CanSeek && length > stream.Length - stream.Position)) {
				throw new InvalidDataException("Length prefix exceeds the remaining data.");
			}
			return length;
		}

		/// <summary>
		/// Reads a raw, untagged four-byte length, then that many bytes decoded as UTF-16: a prefix
		/// of 6 gives a three-character string, and 0 gives an empty one.
		/// </summary>
		string ReadString()
		{
			int Size = CheckLength(ReadInt());
			byte[] bytes = new byte[Size];
			ReadFully(bytes, bytes.Length);
			return encoding.GetString(bytes);
		}

		byte ReadByte()
		{
			// Each scalar read fills the shared bytes buffer and returns a value decoded from it; the
			// end of the stream throws, as in the wider reads, instead of giving the buffer's last byte.
			ReadFully(bytes, 1);
			return bytes[0];
		}

		public char ReadChar()
		{
			// Only one byte is read, so the result is always a code point from 0 to 255.
			ReadFully(bytes, 1);
			return (char)bytes[0];
		}

		public bool ReadBool()
		{
			// Any nonzero byte reads as true, not just 1.
			ReadFully(bytes, 1);
			return (bytes[0] == 0x00) ? false : true;
		}

		public sbyte ReadSByte()
		{
			ReadFully(bytes, 1);
			return (sbyte)bytes[0];
		}

		/// <summary>
		/// Stream.Read may return fewer bytes than asked, so this loops until count bytes sit in
		/// buffer from index 0. Asking for 4 with only 3 left reads 3, then gets 0 and throws
		/// EndOfStreamException.
		/// </summary>
		void ReadFully(byte[] buffer, int count)
		{
			int offset = 0;
			while(offset < count) {
				int actual = stream.Read(buffer, offset, count - offset);
				if(0 == actual)
					throw new EndOfStreamException();
				offset += actual;
			}
		}

		int ReadInt()
		{
			ReadFully(bytes, 4);
			// Decoded in the platform's byte order, as are all the BitConverter reads below.
			return BitConverter.ToInt32(bytes, 0);
		}

		public float ReadFloat()
		{
			ReadFully(bytes, 4);
			return BitConverter.ToSingle(bytes, 0);
		}

		public double ReadDouble()
		{
			ReadFully(bytes, 8);
			return BitConverter.ToDouble(bytes, 0);
		}

		public uint ReadUInt()
		{
			ReadFully(bytes, 4);
			return BitConverter.ToUInt32(bytes, 0);
		}

		public short ReadShort()
		{
			ReadFully(bytes, 2);
			return BitConverter.ToInt16(bytes, 0);
		}

		public ushort ReadUShort()
		{
			ReadFully(bytes, 2);
			return BitConverter.ToUInt16(bytes, 0);
		}

		public long ReadLong()
		{
			ReadFully(bytes, 8);
			return BitConverter.ToInt64(bytes, 0);
		}

		public ulong ReadULong()
		{
			ReadFully(bytes, 8);
			return BitConverter.ToUInt64(bytes, 0);
		}

		/// <summary>
		/// Each element goes through obj, so elements may carry different tags, including nested
		/// arrays or null.
		/// </summary>
		public object[] ReadObjectArray()
		{
			// (int)this reads a full tagged value and converts it, so the count has its own tag
			// byte; a Null tag converts to 0 and gives an empty array.
			int Size = CheckLength((int)this);
			object[] list = new object[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = this.obj;
			}
			return list;
		}

		public int[] ReadIntArray()
		{
			int Size = CheckLength((int)this);
			int[] list = new int[Size];
			for(int i = 0; i < Size; i++) {
				// Elements are tagged values coerced by Convert, so a Double element of 2.5
				// becomes 2 under its round-half-to-even rule.
				list[i] = (int)this;
			}
			return list;
		}

		public string[] ReadStringArray()
		{
			int Size = CheckLength((int)this);
			string[] list = new string[Size];
			for(int i = 0; i < Size; i++) {
				// A Null element becomes an empty string, because Convert.ToString on null returns
				// String.Empty.
				list[i] = (string)this;
			}
			return list;
		}

		public char[] ReadCharArray()
		{
			int Size = CheckLength((int)this);
			char[] list = new char[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = (char)this;
			}
			return list;
		}

		public bool[] ReadBoolArray()
		{
			int Size = CheckLength((int)this);
			bool[] list = new bool[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = (bool)this;
			}
			return list;
		}

		public sbyte[] ReadSByteArray()
		{
			int Size = CheckLength((int)this);
			sbyte[] list = new sbyte[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = (sbyte)this;
			}
			return list;
		}

		public float[] ReadFloatArray()
		{
			int Size = CheckLength((int)this);
			float[] list = new float[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = (float)this;
			}
			return list;
		}

		public double[] ReadDoubleArray()
		{
			int Size = CheckLength((int)this);
			double[] list = new double[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = (double)this;
			}
			return list;
		}

		public uint[] ReadUIntArray()
		{
			int Size = CheckLength((int)this);
			uint[] list = new uint[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = (uint)this;
			}
			return list;
		}

		public short[] ReadShortArray()
		{
			int Size = CheckLength((int)this);
			short[] list = new short[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = (short)this;
			}
			return list;
		}

		public ushort[] ReadUShortArray()
		{
			int Size = CheckLength((int)this);
			ushort[] list = new ushort[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = (ushort)this;
			}
			return list;
		}

		public long[] ReadLongArray()
		{
			int Size = CheckLength((int)this);
			long[] list = new long[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = (long)this;
			}
			return list;
		}

		public ulong[] ReadULongArray()
		{
			int Size = CheckLength((int)this);
			ulong[] list = new ulong[Size];
			for(int i = 0; i < Size; i++) {
				list[i] = (ulong)this;
			}
			return list;
		}

		/// <summary>
		/// Unlike the other array readers, this returns null rather than throwing when the count
		/// exceeds the bytes left or the stream ends early; the bytes after the tagged count are
		/// raw, not tagged.
		/// </summary>
		public byte[] ReadByteArray()
		{
			int Size = (int)this;
			if(Size >= 0 && stream.CanSeek && Size > stream.Length - stream.Position)
				return null;
			byte[] list = new byte[Size];
			// Reads are requested in slices no larger than RPackage.maxPacketSize; a short read
			// only moves offset forward and the loop asks again.
			int maxsize = RPackage.maxPacketSize;
			int offset = 0;
			while(offset < Size) {
				int cursize = Math.Min(Size - offset, maxsize);
				int actual = stream.Read(list, offset, cursize);
				if(0 == actual)
					return null;
				offset += actual;
			}
			return list;
		}

		public void Debug(params object[] strs)
		{
			// The message is prefixed with the class name and the local time in 12-hour form with
			// an AM/PM marker.
			RBase.Write("RLoadStream: ", DateTime.Now.ToString("yyyy/MM/dd/ hh:mm:ss tt"), RStringExtensions.Append(", ", strs));
		}

		public object obj {
			// Each access consumes input, so reading obj twice reads two consecutive values.
			get {
				// The first byte is cast straight to ObjTypeEnum; a value matching no case falls
				// to default and returns null, having consumed only that byte.
				ObjTypeEnum type = (ObjTypeEnum)ReadByte();
				switch(type) {
					case ObjTypeEnum.Str: {
						string s = ReadString();
						return s;
					}
					case ObjTypeEnum.Int: {
						int i = ReadInt();
						return i;
					}
					case ObjTypeEnum.Double: {
						double d = ReadDouble();
						return d;
					}
					case ObjTypeEnum.Bool: {
						bool b = ReadBool();
						return b;
					}
					case ObjTypeEnum.Enum: {
						// The payload is the integer value first and then the type's name as a
						// string; both are read before the conversion runs.
						int i = ReadInt();
						string typename = ReadString();
						return LorriMexExtensions.ToType(i, RBase.GetDataType(typename));
					}
					case ObjTypeEnum.Byte: {
						byte b = ReadByte();
						return b;
					}
					case ObjTypeEnum.Char: {
						char c = ReadChar();
						return c;
					}
					case ObjTypeEnum.Short: {
						short s = ReadShort();
						return s;
					}
					case ObjTypeEnum.Long: {
						long l = ReadLong();
						return l;
					}
					case ObjTypeEnum.DateTime: {
						// The payload is a count of DateTime ticks.
						long l = ReadLong();
						return new DateTime(l);
					}
					case ObjTypeEnum.UShort: {
						ushort s = ReadUShort();
						return s;
					}
					case ObjTypeEnum.UInt: {
						uint i = ReadUInt();
						return i;
					}
					case ObjTypeEnum.ULong: {
						ulong l = ReadULong();
						return l;
					}
					case ObjTypeEnum.SByte: {
						sbyte sb = ReadSByte();
						return sb;
					}
					case ObjTypeEnum.Float: {
						float f = ReadFloat();
						return f;
					}
					case ObjTypeEnum.Null:
						return null;
					case ObjTypeEnum.ObjectArray:
						return ReadObjectArray();
					case ObjTypeEnum.ByteArray:
						return ReadByteArray();
					case ObjTypeEnum.IntArray:
						return ReadIntArray();
					case ObjTypeEnum.StringArray:
						return ReadStringArray();
					case ObjTypeEnum.CharArray:
						return ReadCharArray();
					case ObjTypeEnum.BoolArray:
						return ReadBoolArray();
					case ObjTypeEnum.SByteArray:
						return ReadSByteArray();
					case ObjTypeEnum.FloatArray:
						return ReadFloatArray();
					case ObjTypeEnum.DoubleArray:
						return ReadDoubleArray();
					case ObjTypeEnum.UIntArray:
						return ReadUIntArray();
					case ObjTypeEnum.ShortArray:
						return ReadShortArray();
					case ObjTypeEnum.UShortArray:
						return ReadUShortArray();
					case ObjTypeEnum.LongArray:
						return ReadLongArray();
					case ObjTypeEnum.ULongArray:
						return ReadULongArray();
					case ObjTypeEnum.Vector3:
						// C# evaluates arguments left to right, so the floats are taken as x, y, z
						// in stream order.
						return new Vector3(ReadFloat(), ReadFloat(), ReadFloat());
					case ObjTypeEnum.Vector2:
						return new Vector2(ReadFloat(), ReadFloat());
					case ObjTypeEnum.V3:
						return new V3(ReadFloat(), ReadFloat(), ReadFloat());
					case ObjTypeEnum.V3i:
						return new V3i(ReadInt(), ReadInt(), ReadInt());
					case ObjTypeEnum.V2:
						return new V2(ReadFloat(), ReadFloat());
					case ObjTypeEnum.V2i:
						return new V2i(ReadInt(), ReadInt());
					case ObjTypeEnum.V2s:
						return ReadV2s();
					default:
						return null;
				}
			}
		}

		public V2s ReadV2s()
		{
			// The count is tagged, but each V2 is two raw floats with no tag bytes.
			int Size = CheckLength((int)this);
			V2s list = new V2s();
			for(int i = 0; i < Size; i++) {
				list.Add(new V2(ReadFloat(), ReadFloat()));
			}
			return list;
		}

		#region overloaded operators
		/// <summary>
		/// Each of these operators reads one tagged value through obj and converts it with Convert,
		/// so the tag need not match the target: an Int 7 cast to string gives "7", and a Null tag
		/// gives an empty string.
		/// </summary>
		public static implicit operator string(RLoadStream s)
		{
			return Convert.ToString(s.obj);
		}
		public static implicit operator int(RLoadStream s)
		{
			// Null converts to 0, and a string tag is parsed, so non-numeric text throws
			// FormatException.
			return Convert.ToInt32(s.obj);
		}
		public static implicit operator char(RLoadStream s)
		{
			return Convert.ToChar(s.obj);
		}
		public static implicit operator bool(RLoadStream s)
		{
			return Convert.ToBoolean(s.obj);
		}
		public static implicit operator byte(RLoadStream s)
		{
			return Convert.ToByte(s.obj);
		}
		public static implicit operator double(RLoadStream s)
		{
			return Convert.ToDouble(s.obj);
		}
		public static implicit operator short(RLoadStream s)
		{
			return Convert.ToInt16(s.obj);
		}
		public static implicit operator long(RLoadStream s)
		{
			return Convert.ToInt64(s.obj);
		}
		public static implicit operator sbyte(RLoadStream s)
		{
			return Convert.ToSByte(s.obj);
		}
		public static implicit operator float(RLoadStream s)
		{
			// Any exception from the read or the conversion, including end of stream or a rejected
			// length, yields 0f, and the stream stays wherever the failed read stopped.
			try {
				return Convert.ToSingle(s.obj);
			}
			catch(Exception) {
				return 0f;
			}
		}
		public static implicit operator ushort(RLoadStream s)
		{
			return Convert.ToUInt16(s.obj);
		}
		public static implicit operator uint(RLoadStream s)
		{
			return Convert.ToUInt32(s.obj);
		}
		public static implicit operator ulong(RLoadStream s)
		{
			return Convert.ToUInt64(s.obj);
		}
		public static implicit operator DateTime(RLoadStream s)
		{
			return Convert.ToDateTime(s.obj);
		}

		/// <summary>
		/// The array operators cast instead of converting, so the tag must be exactly the matching
		/// array kind or an InvalidCastException follows; a Null tag gives null.
		/// </summary>
		public static implicit operator object[](RLoadStream s)
		{
			return (object[])s.obj;
		}
		public static implicit operator byte[](RLoadStream s)
		{
			return (byte[])s.obj;
		}
		public static implicit operator char[](RLoadStream s)
		{
			return (char[])s.obj;
		}
		public static implicit operator bool[](RLoadStream s)
		{
			return (bool[])s.obj;
		}
		public static implicit operator double[](RLoadStream s)
		{
			return (double[])s.obj;
		}
		public static implicit operator short[](RLoadStream s)
		{
			return (short[])s.obj;
		}
		public static implicit operator int[](RLoadStream s)
		{
			return (int[])s.obj;
		}
		public static implicit operator long[](RLoadStream s)
		{
			return (long[])s.obj;
		}
		public static implicit operator sbyte[](RLoadStream s)
		{
			return (sbyte[])s.obj;
		}
		public static implicit operator float[](RLoadStream s)
		{
			return (float[])s.obj;
		}
		public static implicit operator string[](RLoadStream s)
		{
			return (string[])s.obj;
		}
		public static implicit operator ushort[](RLoadStream s)
		{
			return (ushort[])s.obj;
		}
		public static implicit operator uint[](RLoadStream s)
		{
			return (uint[])s.obj;
		}
		public static implicit operator ulong[](RLoadStream s)
		{
			return (ulong[])s.obj;
		}

		public static implicit operator Vector3(RLoadStream s)
		{
			return s.obj.ToVector3();
		}

		public static implicit operator Vector2(RLoadStream s)
		{
			return s.obj.ToVector2();
		}

		public static implicit operator V3(RLoadStream s)
		{
			return s.obj.ToV3();
		}

		public static implicit operator V2(RLoadStream s)
		{
			return s.obj.ToV2();
		}

		public static implicit operator V3i(RLoadStream s)
		{
			return s.obj.ToV3i();
		}

		public static implicit operator V2i(RLoadStream s)
		{
			return s.obj.ToV2i();
		}

		public static implicit operator V2s(RLoadStream s)
		{
			return s.obj.ToV2s();
		}
		#endregion overloaded operators
	}
}
