/*
 * Serializes values into a tagged binary format in a stream (a MemoryStream unless one is passed
 * in), and can later copy that buffer to a file. Each value is one type-tag byte from ObjTypeEnum
 * followed by its payload. The + operators encode each supported type, and the obj setter picks
 * the right operator from a value's runtime type, so object, string and primitive arrays are
 * written element by element. Writes stay in memory until Close is called with a filename set, and
 * Bytes returns the whole buffer at any time.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace LorriMex
{
    public class RSaveStream: RLoadSaveStream
    {
        /// <summary>
        /// Only the filename constructor sets this; Close writes a file only when it is not empty.
        /// </summary>
        private string filename;

        /// <summary>
        /// Values are buffered in memory; the file at filename is created or overwritten only in
        /// Close, not here.
        /// </summary>
        public RSaveStream(string filename)
        {
            this.filename = filename;
            stream = new MemoryStream();
        }

        /// <summary>
        /// No filename is kept, so the buffer is reachable only through Bytes.
        /// </summary>
        public RSaveStream()
        {
            stream = new MemoryStream();
        }

        /// <summary>
        /// Writes go straight into the given stream; Bytes and Close then need it to support
        /// seeking and reading.
        /// </summary>
        public RSaveStream(Stream stream)
        {
            this.stream = stream;
        }

        public byte[] Bytes
        {
            get {
                // Rewinds before reading, so afterwards Position sits at the end of the data and
                // later writes append; the int cast keeps this to buffers below 2 GB.
                stream.Position = 0;
                int l = (int)stream.Length;
                byte[] bs = new byte[l];
                stream.Read(bs, 0, l);
                return bs;
            }
        }

        public void Close()
        {
            try {
                // Creates any missing parent directories first, so a nested path such as
                // saves/slot1.dat works on a fresh install.
                if (filename.IsNotEmpty()) {
                    string ds = Path.GetDirectoryName(filename);
                    if (ds.IsNotEmpty()) {
                        Directory.CreateDirectory(ds);
                    }
                    if (filename.IsEmpty()) {
                        filename = "";
                    }
                    FileStream fs = new FileStream(filename, FileMode.Create);
                    long length = stream.Length;
                    stream.Position = 0;
                    // Buffers under 1 MiB (1048576 bytes) are copied in one read and write; larger
                    // ones go through a reused blockSize buffer, so the whole payload is never
                    // allocated a second time.
                    if (length < 1048576) {
                        byte[] bs2 = new byte[length];
                        stream.Read(bs2, 0, bs2.Length);
                        fs.Write(bs2, 0, bs2.Length);
                    } else {
                        byte[] bs2 = new byte[blockSize];
                        while (length > 0) {
                            // The last chunk takes what is left, e.g. with 2,500,000 bytes and a
                            // blockSize of 1048576 the loop copies 1048576, 1048576, then 402848.
                            int l2 = length < 1048576 ? (int)length : blockSize;
                            stream.Read(bs2, 0, l2);
                            fs.Write(bs2, 0, l2);
                            length -= l2;
                        }
                    }
                    fs.Close();
                }
            } catch (Exception e) {
                // Logs to the Unity console and rethrows, so the caller still sees the failure.
                Debug.LogError("Error in SaveStream: " + e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// Writes one raw byte with no type tag, unlike operator + for byte.
        /// </summary>
        public RSaveStream WriteByte(byte b)
        {
            return WriteBytes(new [] {b});
        }

        /// <summary>
        /// Writes the raw ASCII bytes with no type tag or length, so a reader must know the length
        /// in advance; characters outside ASCII become '?'.
        /// </summary>
        public RSaveStream WriteString(string str)
        {
            byte[] bs = new ASCIIEncoding().GetBytes(str);
            stream.Write(bs, 0, bs.Length);
            return this;
        }

        /// <summary>
        /// Untagged raw write that every typed operator uses after its tag byte.
        /// </summary>
        public RSaveStream WriteBytes(byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            return this;
        }

        /// <summary>
        /// Every tagged value starts with this single byte taken from the enum value.
        /// </summary>
        RSaveStream WriteObjType(ObjTypeEnum objType)
        {
            return WriteBytes(new [] {(byte)objType});
        }

        RSaveStream WriteObj(ObjTypeEnum objType, byte[] bytes)
        {
            return WriteObjType(objType).WriteBytes(bytes);
        }

        public RSaveStream WriteObj(object obj)
        {
            return this;
        }

        /// <summary>
        /// Write-only dispatcher: tests the runtime type in a fixed order and forwards to the
        /// matching + operator, which appends tag and payload. null writes a lone Null tag. Only
        /// the listed array element types are matched; any other array or type throws before
        /// anything is written for that value.
        /// </summary>
        public object obj
        {
            set {
                object obj = value;
                RSaveStream s = this;
                if (obj is float) {
                    s += (float)obj;
                } else if (obj is int) {
                    s += (int)obj;
                } else if (obj == null) {
                    s += (string)null;
                } else if (obj is string) {
                    s += (string)obj;
                } else if (obj is bool) {
                    s += (bool)obj;
                } else if (obj is byte) {
                    s += (byte)obj;
                } else if (obj is char) {
                    s += (char)obj;
                } else if (obj is short) {
                    s += (short)obj;
                } else if (obj is long) {
                    s += (long)obj;
                } else if (obj is DateTime) {
                    s += (DateTime)obj;
                } else if (obj is double) {
                    s += (double)obj;
                } else if (obj is Vector2) {
                    s += (Vector2)obj;
                } else if (obj is Vector3) {
                    s += (Vector3)obj;
                } else if (obj is V2) {
                    s += (V2)obj;
                } else if (obj is V3) {
                    s += (V3)obj;
                } else if (obj is V2i) {
                    s += (V2i)obj;
                } else if (obj is V3i) {
                    s += (V3i)obj;
                } else if (obj is ushort) {
                    s += (ushort)obj;
                } else if (obj is uint) {
                    s += (uint)obj;
                } else if (obj is ulong) {
                    s += (ulong)obj;
                } else if (obj is sbyte) {
                    s += (sbyte)obj;
                } else if (obj is Array) {
                    if (obj is object[]) {
                        s += (object[])obj;
                    } else if (obj is byte[]) {
                        s += (byte[])obj;
                    } else if (obj is float[]) {
                        s += (float[])obj;
                    } else if (obj is int[]) {
                        s += (int[])obj;
                    } else if (obj is string[]) {
                        s += (string[])obj;
                    } else if (obj is bool[]) {
                        s += (bool[])obj;
                    } else if (obj is char[]) {
                        s += (char[])obj;
                    } else if (obj is short[]) {
                        s += (short[])obj;
                    } else if (obj is long[]) {
                        s += (long[])obj;
                    } else if (obj is double[]) {
                        s += (double[])obj;
                    } else if (obj is ushort[]) {
                        s += (ushort[])obj;
                    } else if (obj is uint[]) {
                        s += (uint[])obj;
                    } else if (obj is ulong[]) {
                        s += (ulong[])obj;
                    } else if (obj is sbyte[]) {
                        s += (sbyte[])obj;
                    } else {
                        throw new Exception("Unsupported type <" + obj.GetType() + "> in RReadWriteStream::Obj.Set() // write");
                    }
                } else {
                    throw new Exception("Unsupported type <" + obj.GetType() + "> in RReadWriteStream::Obj.Set() // write");
                }
            }
        }

        /// <summary>
        /// On the default MemoryStream this has no effect; data reaches disk only through Close.
        /// </summary>
        public void Flush()
        {
            stream.Flush();
        }

        /// <summary>
        /// Layout is the Str tag, an untagged 4-byte length counting encoded bytes rather than
        /// characters, then the bytes from the base class encoding. For example, "ab" in an
        /// encoding with one byte per character takes 1 + 4 + 2 = 7 bytes. A null string is only
        /// the Null tag, so a reader can tell it apart from an empty string, which writes a zero
        /// length.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, string v)
        {
            if (v == null) {
                return s.WriteObjType(ObjTypeEnum.Null);
            } else {
                s.WriteObjType(ObjTypeEnum.Str);
                byte[] vbytes = RLoadSaveStream.encoding.GetBytes(v);
                s.WriteBytes(BitConverter.GetBytes(vbytes.Length));
                return s.WriteBytes(vbytes);
            }
        }
        
        /// <summary>
        /// Only the low 8 bits are kept: 'A' (65) stores 65, while U+0141 stores 0x41.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, char v)
        {
            return s.WriteObj(ObjTypeEnum.Char, new [] {(byte)v});
        }
        
        public static RSaveStream operator +(RSaveStream s, byte v)
        {
            return s.WriteObj(ObjTypeEnum.Byte, new [] {v});
        }
        
        public static RSaveStream operator +(RSaveStream s, sbyte v)
        {
            return s.WriteObj(ObjTypeEnum.SByte, new [] {(byte)v});
        }
        
        /// <summary>
        /// Stored as one byte, 1 for true and 0 for false.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, bool v)
        {
            return s.WriteObj(ObjTypeEnum.Bool, new [] {v ? (byte)1 : (byte)0});
        }
        
        /// <summary>
        /// BitConverter emits 4 bytes in the platform's byte order, so tag plus payload is 5 bytes.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, int v)
        {
            return s.WriteObj(ObjTypeEnum.Int, BitConverter.GetBytes(v));
        }
        
        public static RSaveStream operator +(RSaveStream s, float v)
        {
            return s.WriteObj(ObjTypeEnum.Float, BitConverter.GetBytes(v));
        }
        
        public static RSaveStream operator +(RSaveStream s, double v)
        {
            return s.WriteObj(ObjTypeEnum.Double, BitConverter.GetBytes(v));
        }
        
        public static RSaveStream operator +(RSaveStream s, uint v)
        {
            return s.WriteObj(ObjTypeEnum.UInt, BitConverter.GetBytes(v));
        }
        
        public static RSaveStream operator +(RSaveStream s, short v)
        {
            return s.WriteObj(ObjTypeEnum.Short, BitConverter.GetBytes(v));
        }
        
        public static RSaveStream operator +(RSaveStream s, ushort v)
        {
            return s.WriteObj(ObjTypeEnum.UShort, BitConverter.GetBytes(v));
        }
        
        public static RSaveStream operator +(RSaveStream s, long v)
        {
            return s.WriteObj(ObjTypeEnum.Long, BitConverter.GetBytes(v));
        }
        
        public static RSaveStream operator +(RSaveStream s, ulong v)
        {
            return s.WriteObj(ObjTypeEnum.ULong, BitConverter.GetBytes(v));
        }
        
        /// <summary>
        /// Only Ticks are stored, so DateTime.Kind does not survive the round trip.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, DateTime v)
        {
            return s.WriteObj(ObjTypeEnum.DateTime, BitConverter.GetBytes(v.Ticks));
        }

        /// <summary>
        /// Tag, then x, y and z as 4-byte floats: 13 bytes in all, with no tag per component.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, Vector3 v)
        {
            return s.WriteObjType(ObjTypeEnum.Vector3).WriteBytes(BitConverter.GetBytes(v.x)).WriteBytes(BitConverter.GetBytes(v.y)).WriteBytes(BitConverter.GetBytes(v.z));
        }

        public static RSaveStream operator +(RSaveStream s, Vector2 v)
        {
            return s.WriteObjType(ObjTypeEnum.Vector2).WriteBytes(BitConverter.GetBytes(v.x)).WriteBytes(BitConverter.GetBytes(v.y));
        }

        public static RSaveStream operator +(RSaveStream s, V3 v)
        {
            return s.WriteObjType(ObjTypeEnum.V3).WriteBytes(BitConverter.GetBytes(v.x)).WriteBytes(BitConverter.GetBytes(v.y)).WriteBytes(BitConverter.GetBytes(v.z));
        }

        public static RSaveStream operator +(RSaveStream s, V2 v)
        {
            return s.WriteObjType(ObjTypeEnum.V2).WriteBytes(BitConverter.GetBytes(v.x)).WriteBytes(BitConverter.GetBytes(v.y));
        }

        public static RSaveStream operator +(RSaveStream s, V3i v)
        {
            return s.WriteObjType(ObjTypeEnum.V3i).WriteBytes(BitConverter.GetBytes(v.x)).WriteBytes(BitConverter.GetBytes(v.y)).WriteBytes(BitConverter.GetBytes(v.z));
        }

        public static RSaveStream operator +(RSaveStream s, V2i v)
        {
            return s.WriteObjType(ObjTypeEnum.V2i).WriteBytes(BitConverter.GetBytes(v.x)).WriteBytes(BitConverter.GetBytes(v.y));
        }

        /// <summary>
        /// The count is a tagged int, but the points follow as bare x, y pairs with no tag each,
        /// unlike the primitive arrays below.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, V2s vs)
        {
            s.WriteObjType(ObjTypeEnum.V2s);
            s += vs.Count;
            foreach (V2 v in vs) {
                s.WriteBytes(BitConverter.GetBytes(v.x)).WriteBytes(BitConverter.GetBytes(v.y));
            }
            return s;
        }
        
        /// <summary>
        /// Tag, tagged int length, then each element through obj, so every element carries its own
        /// tag and may be any supported type, including a nested array. An unsupported element
        /// throws partway, leaving the earlier bytes in the stream.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, object[] v)
        {
            s.WriteObjType(ObjTypeEnum.ObjectArray);
            s += v.Length;
            foreach (object vv in v) {
                s.obj = vv;
            }
            return s;
        }
        
        /// <summary>
        /// Elements go through obj, so a null entry writes the Null tag instead of a Str record.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, string[] v)
        {
            s.WriteObjType(ObjTypeEnum.StringArray);
            s += v.Length;
            foreach (string vv in v) {
                s.obj = vv;
            }
            return s;
        }

        /// <summary>
        /// Unlike the other arrays, the payload is raw, one byte per element, after the tagged
        /// length.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, byte[] v)
        {
            s.WriteObjType(ObjTypeEnum.ByteArray);
            s += v.Length;
            s.WriteBytes(v);
            return s;
        }

        /// <summary>
        /// Each char is tagged and then cut to its low byte, as in the char operator.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, char[] v)
        {
            s.WriteObjType(ObjTypeEnum.CharArray);
            s += v.Length;
            foreach (char vv in v) {
                s.obj = vv;
            }
            return s;
        }

        public static RSaveStream operator +(RSaveStream s, sbyte[] v)
        {
            s.WriteObjType(ObjTypeEnum.SByteArray);
            s += v.Length;
            foreach (sbyte vv in v) {
                s.obj = vv;
            }
            return s;
        }

        public static RSaveStream operator +(RSaveStream s, bool[] v)
        {
            s.WriteObjType(ObjTypeEnum.BoolArray);
            s += v.Length;
            foreach (bool vv in v) {
                s.obj = vv;
            }
            return s;
        }

        /// <summary>
        /// Each element is tagged, e.g. {5} gives array tag (1) + tagged length (5) + tagged 5 (5)
        /// = 11 bytes.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, int[] v)
        {
            s.WriteObjType(ObjTypeEnum.IntArray);
            s += v.Length;
            foreach (int vv in v) {
                s.obj = vv;
            }
            return s;
        }

        public static RSaveStream operator +(RSaveStream s, float[] v)
        {
            s.WriteObjType(ObjTypeEnum.FloatArray);
            s += v.Length;
            foreach (float vv in v) {
                s.obj = vv;
            }
            return s;
        }

        public static RSaveStream operator +(RSaveStream s, double[] v)
        {
            s.WriteObjType(ObjTypeEnum.DoubleArray);
            s += v.Length;
            foreach (double vv in v) {
                s.obj = vv;
            }
            return s;
        }

        public static RSaveStream operator +(RSaveStream s, uint[] v)
        {
            s.WriteObjType(ObjTypeEnum.UIntArray);
            s += v.Length;
            foreach (uint vv in v) {
                s.obj = vv;
            }
            return s;
        }

        public static RSaveStream operator +(RSaveStream s, short[] v)
        {
            s.WriteObjType(ObjTypeEnum.ShortArray);
            s += v.Length;
            foreach (short vv in v) {
                s.obj = vv;
            }
            return s;
        }

        public static RSaveStream operator +(RSaveStream s, ushort[] v)
        {
            s.WriteObjType(ObjTypeEnum.UShortArray);
            s += v.Length;
            foreach (ushort vv in v) {
                s.obj = vv;
            }
            return s;
        }

        public static RSaveStream operator +(RSaveStream s, long[] v)
        {
            s.WriteObjType(ObjTypeEnum.LongArray);
            s += v.Length;
            foreach (long vv in v) {
                s.obj = vv;
            }
            return s;
        }

        /// <summary>
        /// Same layout as the other primitive arrays: 8 bytes per element plus its tag, so n values
        /// take 6 + 9n bytes.
        /// </summary>
        public static RSaveStream operator +(RSaveStream s, ulong[] v)
        {
            s.WriteObjType(ObjTypeEnum.ULongArray);
            s += v.Length;
            foreach (ulong vv in v) {
                s.obj = vv;
            }
            return s;
        }
    }
}
