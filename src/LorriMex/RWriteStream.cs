/*
 * Accumulates values in binary form on the inherited stream and, on Close, saves that buffer to
 * filename when one is set. The Write overloads emit each value as its bare bytes and return the
 * instance, and the + operators build on them, so callers can chain s += a; s += b. Sequences are
 * written as an int count followed by each element. Int, short, uint and ushort pass through
 * ReverseBytes before BitConverter, while long, ulong, float and double are written in the
 * platform's byte order.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace LorriMex
{
	public class RWriteStream : RReadWriteStream
	{
		public RWriteStream(string filename)
			: base(filename)
		{
		}

		public RWriteStream()
		{
		}

		/// <summary>
		/// When filename is set, this replaces the file's content with the whole buffer and then
		/// closes the base; with no filename, only the base is closed.
		/// </summary>
		public override void Close()
		{
			try {
				if(filename.IsNotEmpty()) {
					// Creates any missing folders on the path; a bare file name has an empty
					// directory and skips this step.
					string directory = Path.GetDirectoryName(filename);
					if(directory.IsNotEmpty()) {
						Directory.CreateDirectory(directory);
					}
					if(filename.IsEmpty()) {
						filename = string.Empty;
					}

					// OpenOrCreate leaves the old bytes in place, which is why the length is cut
					// back after writing; FileShare.Read lets others read while the file is open.
					FileStream saveStream = new FileStream( 
							filename,
							FileMode.OpenOrCreate,
							FileAccess.ReadWrite,
							FileShare.Read);

					// Locks the range the file had on opening; for a new file that length is 0.
					saveStream.Lock(0, saveStream.Length);

					saveStream.Position = 0;
					long total = stream.Length;
					// Writes leave the buffer's position at its end, so it is rewound to copy from
					// the first byte.
					stream.Position = 0;
					while(total > 0) {
						// Copies in chunks of at most blockSize, the size of the shared bytes
						// buffer.
						int size = (int)Math.Min(total, blockSize);
						stream.Read(bytes, 0, size);
						saveStream.Write(bytes, 0, size);
						total -= size;
					}

					saveStream.Flush();
					// Truncates any tail left by a longer old file: writing 40 bytes over a
					// 100-byte file leaves exactly 40.
					saveStream.SetLength(saveStream.Position);
					saveStream.Close();
				}
			}
			catch( Exception e ) {
				// The error is logged and rethrown, so base.Close is skipped when saving fails.
				Debug.LogError(e.ToString());
				throw e;
			}
			base.Close();
		}

		public RWriteStream Write(char v)
		{
			// Only the low byte of the char is kept: 'A' (U+0041) writes 0x41, but U+0100 writes
			// 0x00.
			WriteBytes(new byte[] { (byte)v });
			return this;
		}

		public RWriteStream Write(byte v)
		{
			WriteBytes(new byte[] { v });
			return this;
		}

		public RWriteStream Write(sbyte v)
		{
			WriteBytes(new byte[] { (byte)v });
			return this;
		}

		public RWriteStream Write(bool v)
		{
			WriteBytes(new byte[] { v ? (byte)0x01 : (byte)0x00 });
			return this;
		}

		public RWriteStream Write(string v)
		{
			// Null writes a count of 0; otherwise the character count goes out negated, so "abc"
			// writes -3 before its text. An empty string also writes 0, so the prefix alone cannot
			// tell it from null.
			if(v == null) {
				Write(0);
			}
			else {
				Write(-v.Length);
				WriteBytes(v, true);
			}
			return this;
		}

		public RWriteStream Write(double v)
		{
			WriteBytes(BitConverter.GetBytes(v));
			return this;
		}

		public RWriteStream Write(float v)
		{
			WriteBytes(BitConverter.GetBytes(v));
			return this;
		}

		public RWriteStream Write(int v)
		{
			// The int passes through ReverseBytes before BitConverter, and every count written by
			// the sequence operators takes this path.
			WriteBytes(BitConverter.GetBytes(ReverseBytes(v)));
			return this;
		}

		public RWriteStream Write(long v)
		{
			WriteBytes(BitConverter.GetBytes(v));
			return this;
		}

		public RWriteStream Write(short v)
		{
			WriteBytes(BitConverter.GetBytes(ReverseBytes(v)));
			return this;
		}

		public RWriteStream Write(uint v)
		{
			WriteBytes(BitConverter.GetBytes(ReverseBytes(v)));
			return this;
		}

		public RWriteStream Write(ulong v)
		{
			WriteBytes(BitConverter.GetBytes(v));
			return this;
		}

		public RWriteStream Write(ushort v)
		{
			WriteBytes(BitConverter.GetBytes(ReverseBytes(v)));
			return this;
		}

		#region overloaded operators
		public static RWriteStream operator +(RWriteStream s, string v)
		{
			return s.Write(v);
		}

		public static RWriteStream operator +(RWriteStream s, bool v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, bool[] v)
		{
			// Writes the length through the int overload, then each element through its scalar
			// overload; a null array throws on v.Length, unlike the List overloads.
			s += v.Length;
			foreach(bool v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, byte v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, byte[] v)
		{
			s += v.Length;
			foreach(byte v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, char v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, char[] v)
		{
			s += v.Length;
			foreach(char v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, double v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, double[] v)
		{
			s += v.Length;
			foreach(double v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, short v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, short[] v)
		{
			s += v.Length;
			foreach(short v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, ushort v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, ushort[] v)
		{
			s += v.Length;
			foreach(ushort v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, int v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, int[] v)
		{
			s += v.Length;
			foreach(int v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, uint v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, uint[] v)
		{
			s += v.Length;
			foreach(uint v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, long v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, long[] v)
		{
			s += v.Length;
			foreach(long v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, ulong v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, ulong[] v)
		{
			s += v.Length;
			foreach(ulong v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, sbyte v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, sbyte[] v)
		{
			s += v.Length;
			foreach(sbyte v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, float v)
		{
			s.Write(v);
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, float[] v)
		{
			s += v.Length;
			foreach(float v2 in v) {
				s += v2;
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, DateTime v)
		{
			// A DateTime is stored as its Ticks through the long overload.
			return s = s + v.Ticks;
		}

		/// <summary>
		/// Covers arrays with no typed overload; each element is unboxed as byte, so anything other
		/// than a boxed byte throws InvalidCastException.
		/// </summary>
		public static RWriteStream operator +(RWriteStream s, Array v)
		{
			s += v.Length;
			for(int i = 0; i < v.Length; i++) {
				s += (byte)v.GetValue(i);
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, Vector3 v)
		{
			// Components go out as floats in x, y, z order.
			s += v.x;
			s += v.y;
			s += v.z;
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, List<Vector3> v)
		{
			// A null list writes the same 0 count as an empty one.
			if(v == null) {
				s += 0;
			}
			else {
				s += v.Count;
				for(int i = 0; i < v.Count; i++) {
					s += v[i];
				}
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, Vector2 v)
		{
			s += v.x;
			s += v.y;
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, List<Vector2> v)
		{
			if(v == null) {
				s += 0;
			}
			else {
				s += v.Count;
				for(int i = 0; i < v.Count; i++) {
					s += v[i];
				}
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, V3 v)
		{
			// Components go out in x, y, z order, each through whichever + overload matches its
			// type.
			s += v.x;
			s += v.y;
			s += v.z;
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, List<V3> v)
		{
			if(v == null) {
				s += 0;
			}
			else {
				s += v.Count;
				for(int i = 0; i < v.Count; i++) {
					s += v[i];
				}
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, V2 v)
		{
			s += v.x;
			s += v.y;
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, List<V2> v)
		{
			if(v == null) {
				s += 0;
			}
			else {
				s += v.Count;
				for(int i = 0; i < v.Count; i++) {
					s += v[i];
				}
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, V3i v)
		{
			s += v.x;
			s += v.y;
			s += v.z;
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, List<V3i> v)
		{
			if(v == null) {
				s += 0;
			}
			else {
				s += v.Count;
				for(int i = 0; i < v.Count; i++) {
					s += v[i];
				}
			}
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, V2i v)
		{
			s += v.x;
			s += v.y;
			return s;
		}

		public static RWriteStream operator +(RWriteStream s, List<V2i> v)
		{
			if(v == null) {
				s += 0;
			}
			else {
				s += v.Count;
				for(int i = 0; i < v.Count; i++) {
					s += v[i];
				}
			}
			return s;
		}
		#endregion overloaded operators
	}
}
