/*
 * Turns values into bytes and back through the reader, writer and stream members that RStream
 * supplies. Typed writes go through the overloaded + operators and reads through the implicit
 * conversions, while Obj puts a one-char type tag in front of a value and uses that tag to read it
 * back. Encode/Decode and Encrypt/Decrypt turn bytes into text of letters, digits, '_' and '-':
 * every three bytes are packed into four 6-bit symbols, and each symbol is shifted by draws from
 * RRandom that are seeded from the first character. Reads must follow the order of the writes, and
 * IsReverseBytes must have the same value on the writing and the reading side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using UnityEngine;

namespace LorriMex
{
/// <summary>
/// Layers the typed write operators, read conversions and text encoders over RStream. Every
/// operator and conversion works at the current position of the one shared stream.
/// </summary>
public class RBinaryStream : RStream
{
	// control characters
	public const char CR  = (char)13;
	public const char LF  = (char)10;
	public const char TB  = (char)9;
	/// <summary>
	/// Same value as the second terminator that ReadToNull stops on.
	/// </summary>
	public const char EOF = '\xFF';

	/* supported types */
	private enum TypeEnum : int
	{
		/// <summary>
		/// The tag that Obj writes is a member's value cast to char, so Int is 0, Double 1, String
		/// 2 and so on. Inserting or reordering members changes the tag of every member after it,
		/// and data written earlier can then no longer be read.
		/// </summary>
		Int, Double, String, Bool, Enum, Byte, Char,
		Short, Long, DateTime, Color, Point, Rectangle, Size,
		Array, IRSerializable, ISerializable, UShort, UInt, ULong, 
		SByte, Float, Decimal, Null, ObjectArray, 
		Vector3, Vector2, V3, V3i, V2, V2i
	}
	
	/// <summary>
	/// When true, short, ushort, int and uint values swap their byte order on both write and read.
	/// Long, ulong and the floating types are written as they are.
	/// </summary>
	public bool IsReverseBytes;
			
	public RBinaryStream() {}
	public RBinaryStream(byte[] bytes) : base(bytes) { }
	public RBinaryStream(Stream stream) : base(stream) { }
	
	public override object Obj
	{
		get
		{
			object obj = null;
			// Reads the tag char that the setter wrote. Each case then reads exactly the fields
			// that its setter branch wrote, in the same order.
			TypeEnum type = (TypeEnum)(char)this;
			switch (type)
			{
				case TypeEnum.Null   : obj = null;               break;
				case TypeEnum.Int    : obj = (int)this;          break;
				case TypeEnum.Double : obj = (double)this;       break;
				
				// C# evaluates arguments left to right, so the components are read in the order
				// they were written: x, then y, then z.
				case TypeEnum.Vector2: obj = new UnityEngine.Vector2((float)this, (float)this); break;
				case TypeEnum.Vector3: obj = new UnityEngine.Vector3((float)this, (float)this, (float)this); break;
				case TypeEnum.V2     : obj = new V2 ((float)this, (float)this); break;
				case TypeEnum.V3     : obj = new V3 ((float)this, (float)this, (float)this); break;
				case TypeEnum.V2i    : obj = new V2i((int  )this, (int  )this); break;
				case TypeEnum.V3i    : obj = new V3i((int  )this, (int  )this, (int  )this); break;
					
				case TypeEnum.String : obj = (string)this;        break;
				case TypeEnum.Bool   : obj = (bool)this;          break;
				case TypeEnum.Enum   :
					string type_name = (string)this;
					int    type_value = (int)this;
					Type   type_type  = RBase.GetDataType(type_name);
					obj = LorriMexExtensions.ToType(type_value, type_type);
					break;
				
				case TypeEnum.Byte   : obj = (byte)this;          break;
				case TypeEnum.Char   : obj = (char)this;          break;
				case TypeEnum.Short  : obj = (short)this;         break;
				case TypeEnum.Long   : obj = (long)this;          break;
				
				case TypeEnum.DateTime: obj = (DateTime)this;     break;
				
				case TypeEnum.Array  : obj = (Array)this;         break;
				// Each element carries its own tag and is read by a recursive Obj call, so arrays
				// of mixed or nested values round-trip. The result is always object[]. Example: an
				// int[] {1,2} is written as the ObjectArray tag, 2, Int tag, 1, Int tag, 2, and it
				// reads back as object[] {1,2}.
				case TypeEnum.ObjectArray:
				{
					int length = (int)this;
					object[] array = new object[length];
					for (int i=0; i<length; i++)
					{
						array[i] = Obj;
					}
					obj = array;
					break;
				}
				
				case TypeEnum.UShort  : obj = (ushort)this; break;
				case TypeEnum.UInt    : obj = (uint)this;   break;
				case TypeEnum.ULong   : obj = (ulong)this;  break;
				case TypeEnum.SByte   : obj = (sbyte)this;  break;
				case TypeEnum.Float   : obj = (float)this;  break;
				case TypeEnum.Decimal : obj = (decimal)this;break;
				case TypeEnum.ISerializable :
					// The formatter reads directly from the underlying Stream at the current
					// position, with no length prefix.
					obj = formatter.Deserialize(Stream);
					break;
				// Tags that have no case, such as Color, Point, Rectangle, Size and
				// IRSerializable, leave obj null and read nothing more.
				default: break;
			}
			return obj;
		}
		set
		{
			object v = value;
			var bs = this;
			// An is-test on a boxed value matches only that exact value type, so a boxed enum
			// fails "v is int" and reaches the IsEnum branch. Each branch writes the tag char
			// first and then the value, in the order the getter expects.
			if      (v is float               ) { bs+=(char)TypeEnum.Float;          bs += (float)v;               }
			else if (v is int                 ) { bs+=(char)TypeEnum.Int;            bs += (int)v;                 }
			else if (v == null                ) { bs+=(char)TypeEnum.Null;                                         }
			else if (v is string              ) { bs+=(char)TypeEnum.String;         bs += (string)v;              }
			else if (v is bool                ) { bs+=(char)TypeEnum.Bool;           bs += (bool)v;                }		
			else if (v!=null && v.GetType().IsEnum)
			{  					
				var v_type   = v.GetType().FullName;
				// Unboxing to int works only when the enum's underlying type is int. Any other
				// underlying type throws InvalidCastException.
				var v_val    = (int)v;
				bs+=(char)TypeEnum.Enum;
				bs+=v_type;
				bs+=v_val;
			}
			else if (v is byte                ) { bs+=(char)TypeEnum.Byte;           bs += (byte)v;                }
			else if (v is char                ) { bs+=(char)TypeEnum.Char;           bs += (char)v;                }
			else if (v is short               ) { bs+=(char)TypeEnum.Short;          bs += (short)v;               }
			else if (v is long                ) { bs+=(char)TypeEnum.Long;           bs += (long)v;                }
			else if (v is DateTime            ) { bs+=(char)TypeEnum.DateTime;       bs += (DateTime)v;            }
			else if (v is double              ) { bs+=(char)TypeEnum.Double;         bs += (double)v;              }
			
			else if (v is UnityEngine.Vector2 ) { bs+=(char)TypeEnum.Vector2;        bs += (UnityEngine.Vector2)v; }
			else if (v is UnityEngine.Vector3 ) { bs+=(char)TypeEnum.Vector3;        bs += (UnityEngine.Vector3)v; }
			else if (v is V2                  ) { bs+=(char)TypeEnum.V2;             bs += (V2)v; }
			else if (v is V3                  ) { bs+=(char)TypeEnum.V3;             bs += (V3)v; }
			else if (v is V2i                 ) { bs+=(char)TypeEnum.V2i;            bs += (V2i)v; }
			else if (v is V3i                 ) { bs+=(char)TypeEnum.V3i;            bs += (V3i)v; }

			else if (v is Array               )
			{ 
				// A byte[] takes the compact form: one tag, a length, then the raw bytes. Any
				// other array is written as ObjectArray, with each element tagged separately.
				if (!(v is byte[]))
				{
					var array = (Array)v;
					bs+=(char)TypeEnum.ObjectArray;
					bs+=array.Length;
					// Assigning to Obj here writes into this same stream, so each element's tag
					// and value follow the array length directly.
					foreach (var a in array) Obj = a;
				}
				else
				{
					bs+=(char)TypeEnum.Array;     
					bs+=(Array)v; 
				}
			}
			else if (v is ushort              ) { bs+=(char)TypeEnum.UShort;         bs += (ushort)v;              }
			else if (v is uint                ) { bs+=(char)TypeEnum.UInt;           bs += (uint)v;                }
			else if (v is ulong               ) { bs+=(char)TypeEnum.ULong;          bs += (ulong)v;               }
			else if (v is sbyte               ) { bs+=(char)TypeEnum.SByte;          bs += (sbyte)v;               }
			else if (v is decimal             ) { bs+=(char)TypeEnum.Decimal;        bs += (decimal)v;             }
			else if (RBase.IsType(v, typeof(ISerializable))) 
			{ 
				bs+=(char)TypeEnum.ISerializable;
				// Needs the same formatter and stream position on the reading side, where the
				// getter's ISerializable case reads it back.
				formatter.Serialize(Stream, v);
			}
			else throw new Exception("Unsupported type <" + v.GetType() + "> in NBinaryStream_set");
		}
	}
	
	/// <summary>
	/// A single raw byte with no tag. Int24 builds on it.
	/// </summary>
	public byte Byte
	{
		get { return binaryReader.ReadByte(); }
		set { binaryWriter.Write(value); }
	}
	
	public int Int24
	{
		// The three bytes are read high first into bits 31..8, and the arithmetic shift right by 8
		// extends the sign. Example: FF FF FE gives 0xFFFFFE00, which is -512, and shifting by 8
		// gives -2.
		get { return ((Byte<<24) + (Byte<<16) + (Byte<<8)) >> 8; }
		set
		{
			// Writes only the low 24 bits, high byte first. Values outside -8388608..8388607 lose
			// their top bits.
			Byte = (byte)(value>>16 & 0xFF);
			Byte = (byte)(value>> 8 & 0xFF);
			Byte = (byte)(value     & 0xFF);
		}
	}
	
	public static string Encode(RBinaryStream b) { return Encode(b.Bytes); }
	public static string Encode(string text)     { return Encode(text.ToBytes()); }
	/// <summary>
	/// The first character carries r1, masked with a draw made after seeding with 17, so that
	/// Decode can recover r1 by repeating that seed. The rest is the bytes packed 3 into 4 as 6-bit
	/// symbols. Each symbol is shifted by a draw from RRandom seeded with RMath.Prime[r1], taken
	/// mod 64, and then mapped to a character.
	/// </summary>
	public static string Encode(byte[] bytes)
	{
		var sb = new StringBuilder();
		var bs = new RBinaryStream();
		
		// to make encoding as random as possible
		RRandom.Randomize();
		// The only part that changes from call to call. Randomize() runs before it, so the same
		// input can produce different text.
		char r1 = (char)RRandom.Int(6, 32);
		RRandom.Randomize(17);
		sb.Append(Encode((char)((r1+RRandom.Int(0,63))%63)));
		
		foreach (var b in bytes)
		{
			// Each byte is written raw, with no length prefix, so temp holds the same bytes as the
			// input.
			bs+=b;
		}
		var temp = bs.Bytes;
		char c = '\0';
		for (int i=0; i<temp.Length; i++)
		{
			char b = (char)temp[i];
			switch (i%3)
			{
				// Example: bytes 0x41 0x42 0x43 split into the symbols 16, 20, 9, 3. Case 0 emits
				// the top six bits of a byte, cases 1 and 2 join the bits left over with the next
				// byte, and case 2 also emits the last six bits.
				case 0 : c=(char)(((b    ) >> 2 & 0x3F)); sb.Append(c);
				         c=(char)(((b & 0x3)<< 4        )); break;
				case 1 : c=(char)(c                   + ((b & 0xF0) >> 4 & 0xF)) ; sb.Append(c);
				         c=(char)(((b         &  0xF)<< 2                 )) ; break;
				case 2 : c=(char)(c                   + ((b & 0xC0) >> 6 & 0x3)) ; sb.Append(c);
				         c=(char)(((b         &  0x3F)                      )) ; sb.Append(c);
				         break;
			}
		}
		// When the length is not a multiple of three, the symbol still pending is flushed, so 1
		// byte gives 2 symbols and 2 bytes give 3.
		if (temp.Length%3!=0)
		sb.Append(c);
		
		// to make encoding as random as possible
		RRandom.Randomize(RMath.Prime[(int)r1]);
		// Starts at 1 so the header character keeps its own masking. Decode must draw the same
		// number of values in the same order.
		for (int i=1; i<sb.Length; i++)
		{
			sb[i] = (char)((sb[i]+RRandom.Int(0, 64))%64);
			sb[i] = Encode(sb[i]);
		}
		
		return sb.ToString();
	}
	
	/// <summary>
	/// Maps 0..25 to 'a'..'z', 26..51 to 'A'..'Z' and 52..61 to '0'..'9' (52 - 4 = 48, which is
	/// '0'). 62 becomes '_' and any other value becomes '-'.
	/// </summary>
	static private char Encode(char ch)
	{
		if      (ch< 26) ch+='a';
		else if (ch< 52) ch+=(char)('A'-26);
		else if (ch< 62) ch-=(char)('4'-'0');
		else if (ch==62) ch ='_';
		else ch = '-';
		return ch; 
	}
	
	/// <summary>
	/// The inverse of Encode(char). '_' gives '&gt;' (62), and any other character outside the
	/// letters and digits, including '-', gives '?' (63).
	/// </summary>
	static private char Decode(char ch)
	{
		if      (ch>='a' && ch<='z') ch-='a';
		else if (ch>='A' && ch<='Z') ch-=(char)('A'-26);
		else if (ch>='0' && ch<='9') ch+=(char)('4'-'0');
		else if (ch=='_' ) ch ='>';
		else ch='?';
		return ch;
	}
	
	/// <summary>
	/// Repeats the seed of 17 and the single draw to unmask r1 from the first character, then
	/// reseeds with RMath.Prime[r1]. Each later symbol is unshifted with the same draws Encode
	/// used. This relies on RRandom producing the same sequence for the same seed.
	/// </summary>
	static public RBinaryStream Decode(string str)
	{
		var bs = new RBinaryStream();

		// to make encoding as random as possible
		RRandom.Randomize(17);
		RRandom.Randomize(RMath.Prime[(Decode(str[0])-RRandom.Int(0, 63)+63)%63]);

		byte b = 0;
		for (int i=1; i<str.Length; i++)
		{
			char ch = (char)((Decode(str[i])-RRandom.Int(0, 64)+64)%64);
			// Rebuilds bytes from four symbols at a time. Example: 16, 20, 9, 3 gives 16<<2 = 64,
			// plus 1 = 0x41; then 4<<4 = 64, plus 2 = 0x42; then 1<<6 = 64, plus 3 = 0x43.
			switch ((i-1)%4)
			{
				case 0 :b =  (byte)(ch               << 2); break;
				case 1 :b += (byte)((ch & 0x30 /*0x30*/)>>4); bs+=b;
				        b =  (byte)((ch & 0xF  /*0xF <<4*/)<<4); break;
				case 2 :b += (byte)((ch & 0x3C /*0x3C*/)>>2); bs+=b;
				        b =  (byte)((ch & 0x3  /*0x3 <<6*/)<<6); break;
				case 3 :b += (byte)ch; bs+=b; break;
			}
		}
		// Flushes the last partly built byte when the symbols do not fill a complete group of
		// four.
		if ((str.Length-1)%4!=0)
		bs+=b;
		// Rewinds so the caller reads the decoded bytes from the start.
		bs.Position = 0;
		return bs;
	}
	
	static public string DecodeString(string str)
	{
		var bs = Decode(str);
		var sb = new StringBuilder();
		// Reads characters through the char conversion, which returns '\0' instead of throwing
		// when a read fails. Every '\0' is left out of the result.
		while (!bs.IsEof)
		{
			char ch = (char)bs;
			if (ch!=0)
			sb.Append(ch);
		}
		return sb.ToString();	
	}
	
	/// <summary>
	/// Each item is tagged on its own through Obj, encoded to text, and appended to this stream as
	/// a length-prefixed string. Call DecodeItem once per item, in the same order.
	/// </summary>
	public void EncodeItems(params object[] items)
	{
		var bs = this;
		foreach (var item in items)
		{
			var bs2 = new RBinaryStream();
			bs2.Obj = item;
			bs+=Encode(bs2);
		}
	}
	
	public object DecodeItem()
	{
		var bs = this;
		// Reads one length-prefixed string written by EncodeItems, decodes it into a new stream,
		// and reads one tagged value from that stream.
		var bs2= Decode((string)bs);
		return bs2.Obj;
	}
	
	/// <summary>
	/// Writes the item count and then every tagged item into one buffer, and appends the whole
	/// buffer to this stream as a single encrypted string. DecryptItems reads it back in the same
	/// order.
	/// </summary>
	public void EncryptItems(params object[] items)
	{
		var dest = this;
		var bs   = new RBinaryStream();
		bs+=items.Length;
		foreach (var item in items)
		{
			bs.Obj = item;
		}
		dest+=Encrypt(bs);
	}
	
	/// <summary>
	/// Writes no count, so the result must be read with DecryptItem, not DecryptItems.
	/// </summary>
	public void EncryptItem(object item)
	{
		var dest = this;
		var bs   = new RBinaryStream();
		bs.Obj   = item;
		dest+=Encrypt(bs);
	}
	
	public object[] DecryptItems()
	{
		var src    = this;
		var bs     = Decrypt((string)src);
		// The count written by EncryptItems sets how many tagged values are read.
		var length = (int)bs;
		var result = new object[length];
		for (int i=0; i<length; i++)
		{
			result[i] = bs.Obj;
		}
		return result;
	}
	
	public object DecryptItem()
	{
		var src = this;
		var bs  = Decrypt((string)src);
		return bs.Obj;
	}
	
	public static string Encrypt(RBinaryStream b) { return Encrypt(b.Bytes); }
	public static string EncryptString(string text)     { return Encrypt(text.ToBytes()); }
	public static string DecryptString(string text)     { return Decrypt(text).Bytes.ToString(); }
	/// <summary>
	/// Packs bytes the same way Encode does, but straight from the array and with no Randomize()
	/// before the r1 draw. Symbols are shifted mod 63 rather than mod 64, and Decrypt uses the same
	/// modulus.
	/// </summary>
	public static string Encrypt(byte[] bytes)
	{
		var sb = new StringBuilder();
				
		// to make encoding as random as possible
		char r1 = (char)RRandom.Int(6, 32);
		RRandom.Randomize(17);
		sb.Append(Encrypt((char)((r1+RRandom.Int(0,63))%63)));
		
		char c = '\0';
		for (int i=0; i<bytes.Length; i++)
		{
			char b = (char)bytes[i];
			switch (i%3)
			{
				case 0 : c=(char)(((b    ) >> 2 & 0x3F)); sb.Append(c);
				         c=(char)(((b & 0x3)<< 4        )); break;
				case 1 : c=(char)(c                   + ((b & 0xF0) >> 4 & 0xF)) ; sb.Append(c);
				         c=(char)(((b         &  0xF)<< 2                 )) ; break;
				case 2 : c=(char)(c                   + ((b & 0xC0) >> 6 & 0x3)) ; sb.Append(c);
				         c=(char)(((b         &  0x3F)                      )) ; sb.Append(c);
				         break;
			}
		}
		if (bytes.Length%3!=0)
		sb.Append(c);
		
		// to make encoding as random as possible
		RRandom.Randomize(RMath.Prime[(int)r1]);
		for (int i=1; i<sb.Length; i++)
		{
			// The shift and the character mapping happen in one step here. Decrypt undoes them
			// with the same seed and modulus 63.
			sb[i] = Encrypt((char)((sb[i]+RRandom.Int(0, 63))%63));
		}
		
		return sb.ToString();
	}
	
	static private char Encrypt(char ch)
	{
		if      (ch< 26) ch+='a';
		else if (ch< 52) ch+=(char)('A'-26);
		else if (ch< 62) ch-=(char)('4'-'0');
		else if (ch==62) ch ='_';
		else ch = '-';
		return ch; 
	}
	
	static private char Decrypt(char ch)
	{
		if      (ch>='a' && ch<='z') ch-='a';
		else if (ch>='A' && ch<='Z') ch-=(char)('A'-26);
		else if (ch>='0' && ch<='9') ch+=(char)('4'-'0');
		else if (ch=='_' ) ch ='>';
		else ch='?';
		return ch;
	}
	
	static public RBinaryStream Decrypt(string str)
	{
		var bs = new RBinaryStream();
		
		// to make encoding as random as possible
		RRandom.Randomize(17);
		// Same header unmasking as Decode, so the same RRandom sequence is replayed before each
		// symbol is unshifted.
		RRandom.Randomize(RMath.Prime[(Decrypt(str[0])-RRandom.Int(0, 63)+63)%63]);
		
		byte b = 0;
		for (int i=1; i<str.Length; i++)
		{
			// Undoes the shift with modulus 63, matching Encrypt.
			char ch = (char)((Decrypt(str[i])-RRandom.Int(0, 63)+63)%63);
			switch ((i-1)%4)
			{
				case 0 :b = (byte)(ch<<2); break;
				case 1 :b += (byte)((ch & 0x30 /*0x30*/)>>4); bs+=b;
				        b =  (byte)((ch & 0xF  /*0xF <<4*/)<<4); break;
				case 2 :b += (byte)((ch & 0x3C /*0x3C*/)>>2); bs+=b;
				        b =  (byte)((ch & 0x3  /*0x3 <<6*/)<<6); break;
				case 3 :b += (byte)ch; bs+=b; break;
			}
		}
		// Rewinds so the caller can read the decrypted values from the start.
		bs.Position = 0;
		return bs; 
	}

	public char PeekChar { get { return (char)binaryReader.PeekChar(); } }
	public string ReadToNull
	{
		get
		{
			var sb = new StringBuilder();
			char ch = '\0';
			try
			{
				// Stops at '\0' or '\xFF'. A failed read also ends the loop, because the char
				// conversion returns '\0' when it catches the failure.
				for (ch=(char)this; ch!='\0' && ch!='\xFF'; ch=(char)this)
				{
	        		sb.Append(ch);
				}               	
			} catch (EndOfStreamException) {}
			return sb.ToString();
		}
	}
				
	/// <summary>
	/// Swaps the two bytes only when IsReverseBytes is set, so 0x1234 becomes 0x3412. The same
	/// method is used on write and on read.
	/// </summary>
	public ushort ReverseBytes(ushort value)
	{
		if (IsReverseBytes)
		return (ushort)( ((value&0x000000FF)<<8) | ((value&0x0000FF00)>>8));
		return value;
	}
	
	public short ReverseBytes(short value)
	{
		if (IsReverseBytes)
		return (short)( ((value&0x000000FF)<<8) | ((value&0x0000FF00)>>8));
		return value;
	}
	
	/// <summary>
	/// Reverses all four bytes, so 0x11223344 becomes 0x44332211.
	/// </summary>
	public uint ReverseBytes(uint value)
	{
		if (IsReverseBytes)
		return (uint)( ((value&0x000000FF)<<24) | ((value&0x0000FF00)<<8) | ((value&0x00FF0000)>>8) | ((value&0xFF000000)>>24));
		return value;
	}
	
	public int ReverseBytes(int value)
	{
		if (IsReverseBytes)
		return (int)( ((value&0x000000FF)<<24) | ((value&0x0000FF00)<<8) | ((value&0x00FF0000)>>8) | ((value&0xFF000000)>>24));
		return value;
	}
	
	#region << RBinaryStream 'set' operator >>
	/// <summary>
	/// Every operator appends at the current position and returns the same instance, so s += v
	/// keeps writing to one stream. Array overloads write an int length first, and that int also
	/// goes through ReverseBytes.
	/// </summary>
	public static RBinaryStream operator + (RBinaryStream s, bool   v) { s.binaryWriter.Write(v); return s; }
	public static RBinaryStream operator + (RBinaryStream s, bool[] v) { s+=v.Length; foreach (bool   a in v) s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, byte   v) { s.binaryWriter.Write(v); return s; }
	public static RBinaryStream operator + (RBinaryStream s, byte[] v) { s+=v.Length; foreach (byte   a in v) s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, char   v) { s.binaryWriter.Write(v); return s; }
	public static RBinaryStream operator + (RBinaryStream s, char[] v) { s+=v.Length; foreach (char   a in v) s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, decimal  v) { s.binaryWriter.Write(v); return s; }
	public static RBinaryStream operator + (RBinaryStream s, decimal[]v) { s+=v.Length; foreach (decimal a in v)  s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, double   v) { s.binaryWriter.Write(v); return s; }
	public static RBinaryStream operator + (RBinaryStream s, double[] v) { s+=v.Length; foreach (double a in v)  s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, short  v) { s.binaryWriter.Write(s.ReverseBytes(v)); return s; }
	public static RBinaryStream operator + (RBinaryStream s, short[]v) { s+=v.Length; foreach (short  a in v)  s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, int  v) { s.binaryWriter.Write(s.ReverseBytes(v)); return s; }
	public static RBinaryStream operator + (RBinaryStream s, int[]v) { s+=v.Length; foreach (int  a in v)  s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, long  v) { s.binaryWriter.Write(v); return s; }
	public static RBinaryStream operator + (RBinaryStream s, long[]v) { s+=v.Length; foreach (long a in v)  s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, sbyte   v) { s.binaryWriter.Write(v); return s; }
	public static RBinaryStream operator + (RBinaryStream s, sbyte[] v) { s+=v.Length; foreach (sbyte  a in v) s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, float   v) { s.binaryWriter.Write(v); return s; }
	public static RBinaryStream operator + (RBinaryStream s, float[] v) { s+=v.Length; foreach (float  a in v) s+=a; return s; }
	
	/// <summary>
	/// Reads an int count, then that many chars decoded by the reader. A null string was written as
	/// length 0, so it reads back as "".
	/// </summary>
	public static implicit operator String (RBinaryStream s) 
	{
		int length = (int)s;
		char[] array = new char[length];
		s.binaryReader.Read(array, 0, length);
		return new string(array);
	}
	public static RBinaryStream operator + (RBinaryStream s, string v) 
	{
		if (v==null) s+=0;
		else
		{
			// The count is in chars, not bytes, and the reader above reads the same number of
			// chars back.
			s+=v.Length; s.binaryWriter.Write(v.ToCharArray());
		}
		return s;
	}
	public static RBinaryStream operator + (RBinaryStream s, string[]v) {s+=v.Length; foreach (string a in v) s+=a; return s;}
	public static RBinaryStream operator + (RBinaryStream s, ushort v) { s.binaryWriter.Write(s.ReverseBytes(v)); return s; }
	public static RBinaryStream operator + (RBinaryStream s, ushort[]v) { s+=v.Length; foreach (ushort a in v) s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, uint v) { s.binaryWriter.Write(s.ReverseBytes(v)); return s; }
	public static RBinaryStream operator + (RBinaryStream s, uint[] v) { s+=v.Length; foreach (uint a in v) s+=a; return s; }
	public static RBinaryStream operator + (RBinaryStream s, ulong v) { s.binaryWriter.Write(v); return s; }
	public static RBinaryStream operator + (RBinaryStream s, ulong[] v) { s+=v.Length; foreach (ulong a in v) s+=a; return s; }
	/// <summary>
	/// A DateTime is stored as its Ticks in a long and rebuilt from it on read.
	/// </summary>
	public static RBinaryStream operator + (RBinaryStream s, DateTime v) { return s = s + v.Ticks; }
	/// <summary>
	/// Every element is unboxed to byte, so arrays of any other element type throw
	/// InvalidCastException. Obj routes only byte[] here.
	/// </summary>
	public static RBinaryStream operator + (RBinaryStream s, Array v) { s+=v.Length; for (int i=0; i<v.Length; i++) s+=(byte)v.GetValue(i); return s; }
	
	/// <summary>
	/// Three floats in x, y, z order. The Vector3 conversion reads them in the same order.
	/// </summary>
	public static RBinaryStream operator + (RBinaryStream s, Vector3 v) { s+=v.x; s+=v.y; s+=v.z; return s; }
	public static RBinaryStream operator + (RBinaryStream s, List<Vector3> v) 
	{ 
		// A null list is written as count 0, so it reads back as an empty list.
		if (v==null) s+=0;
		else
		{
			s+=v.Count; 
			for (int i=0; i<v.Count; i++)
			s+=v[i];
		}
		return s; 
	}
	public static RBinaryStream operator + (RBinaryStream s, Vector2 v) { s+=v.x; s+=v.y; return s; }
	public static RBinaryStream operator + (RBinaryStream s, List<Vector2> v) 
	{ 
		if (v==null) s+=0;
		else
		{
			s+=v.Count; 
			for (int i=0; i<v.Count; i++)
			s+=v[i];
		}
		return s; 
	}
	
	public static RBinaryStream operator + (RBinaryStream s, V3 v) { s+=v.x; s+=v.y; s+=v.z; return s; }
	public static RBinaryStream operator + (RBinaryStream s, List<V3> v) 
	{ 
		if (v==null) s+=0;
		else
		{
			s+=v.Count; 
			for (int i=0; i<v.Count; i++)
			s+=v[i];
		}
		return s; 
	}
	public static RBinaryStream operator + (RBinaryStream s, V2 v) { s+=v.x; s+=v.y; return s; }
	public static RBinaryStream operator + (RBinaryStream s, List<V2> v) 
	{ 
		if (v==null) s+=0;
		else
		{
			s+=v.Count; 
			for (int i=0; i<v.Count; i++)
			s+=v[i];
		}
		return s; 
	}
	
	public static RBinaryStream operator + (RBinaryStream s, V3i v) { s+=v.x; s+=v.y; s+=v.z; return s; }
	public static RBinaryStream operator + (RBinaryStream s, List<V3i> v) 
	{ 
		if (v==null) s+=0;
		else
		{
			s+=v.Count; 
			for (int i=0; i<v.Count; i++)
			s+=v[i];
		}
		return s; 
	}
	public static RBinaryStream operator + (RBinaryStream s, V2i v) { s+=v.x; s+=v.y; return s; }
	public static RBinaryStream operator + (RBinaryStream s, List<V2i> v) 
	{ 
		if (v==null) s+=0;
		else
		{
			s+=v.Count; 
			for (int i=0; i<v.Count; i++)
			s+=v[i];
		}
		return s; 
	}
	#endregion
	
	#region << RBinaryStream 'get' operator >>
	/// <summary>
	/// Each conversion takes bytes from the current position. Array conversions first read an int
	/// count and then that many elements.
	/// </summary>
	public static implicit operator bool (RBinaryStream s) { return s.binaryReader.ReadBoolean(); }
	public static implicit operator Boolean[] (RBinaryStream s) { int size = (int)s; var val = new Boolean[size]; for (int i=0; i<size; i++) val[i]=(Boolean)s; return val; }
	public static implicit operator byte (RBinaryStream s) { return  s.binaryReader.ReadByte(); }
	public static implicit operator Byte[] (RBinaryStream s) { int size = (int)s; var val = new Byte[size]; for (int i=0; i<size; i++) val[i]=(Byte)s; return val; }
	public static implicit operator char (RBinaryStream s) 
	{ 
		char c = '\x0'; 
		try
		{
			c = s.binaryReader.ReadChar(); 
		}catch (Exception ex){Console.WriteLine(ex);}
		return c;
	}
	public static implicit operator Char[] (RBinaryStream s) { int size = (int)s; var val = new Char[size]; for (int i=0; i<size; i++) val[i]=(Char)s; return val; }
	public static implicit operator decimal (RBinaryStream s) { return s.binaryReader.ReadDecimal(); }
	public static implicit operator Decimal[] (RBinaryStream s) { int size = (int)s; var val = new Decimal[size]; for (int i=0; i<size; i++) val[i]=(Decimal)s; return val; }
	public static implicit operator double (RBinaryStream s) { return s.binaryReader.ReadDouble(); }
	public static implicit operator Double[] (RBinaryStream s) { int size = (int)s; var val = new Double[size]; for (int i=0; i<size; i++) val[i]=(Double)s; return val; }
	/// <summary>
	/// Applies the same swap as the short write, so the reader must set IsReverseBytes to the same
	/// value as the writer.
	/// </summary>
	public static implicit operator short (RBinaryStream s) { return s.ReverseBytes(s.binaryReader.ReadInt16()); }
	public static implicit operator Int16[] (RBinaryStream s) { int size = (int)s; var val = new Int16[size]; for (int i=0; i<size; i++) val[i]=(Int16)s; return val; }
	public static implicit operator int (RBinaryStream s) { return s.ReverseBytes(s.binaryReader.ReadInt32()); }
	public static implicit operator Int32[] (RBinaryStream s) { int size = (int)s; var val = new Int32[size]; for (int i=0; i<size; i++) val[i]=(Int32)s; return val; }
	public static implicit operator long (RBinaryStream s) { return s.binaryReader.ReadInt64(); }
	public static implicit operator Int64[] (RBinaryStream s) { int size = (int)s; var val = new Int64[size]; for (int i=0; i<size; i++) val[i]=(Int64)s; return val; }
	public static implicit operator sbyte (RBinaryStream s) { return s.binaryReader.ReadSByte(); }
	public static implicit operator SByte[] (RBinaryStream s) { int size = (int)s; var val = new SByte[size]; for (int i=0; i<size; i++) val[i]=(SByte)s; return val; }
	public static implicit operator float (RBinaryStream s) { return s.binaryReader.ReadSingle(); }
	public static implicit operator Single[] (RBinaryStream s) { int size = (int)s; var val = new Single[size]; for (int i=0; i<size; i++) val[i]=(Single)s; return val; }
	public static implicit operator String[] (RBinaryStream s) { int size = (int)s; var val = new String[size]; for (int i=0; i<size; i++) val[i]=(String)s; return val; }
	public static implicit operator ushort (RBinaryStream s) { return s.ReverseBytes(s.binaryReader.ReadUInt16()); }
	public static implicit operator UInt16[] (RBinaryStream s) { int size = (int)s; var val = new UInt16[size]; for (int i=0; i<size; i++) val[i]=(UInt16)s; return val; }
	public static implicit operator uint (RBinaryStream s) { return s.ReverseBytes(s.binaryReader.ReadUInt32()); }
	public static implicit operator UInt32[] (RBinaryStream s) { int size = (int)s; var val = new UInt32[size]; for (int i=0; i<size; i++) val[i]=(UInt32)s; return val; }
	public static implicit operator ulong (RBinaryStream s) { return s.binaryReader.ReadUInt64(); }
	public static implicit operator UInt64[] (RBinaryStream s) { int size = (int)s; var val = new UInt64[size]; for (int i=0; i<size; i++) val[i]=(UInt64)s; return val; }
	public static implicit operator DateTime (RBinaryStream s) { return new DateTime((long)s); }
	/// <summary>
	/// Builds a byte array behind the Array type, matching the length-prefixed bytes written by the
	/// Array operator.
	/// </summary>
	public static implicit operator Array (RBinaryStream s) { int size = (int)s; var val = Array.CreateInstance(typeof(byte), size); for (int i=0; i<size; i++) val.SetValue((byte)s, i); return val; }
	public static implicit operator Vector3 (RBinaryStream s) { return new Vector3((float)s, (float)s, (float)s); }
	/// <summary>
	/// Reads an int count and then that many Vector3s. A list written as null comes back empty.
	/// </summary>
	public static implicit operator List<Vector3>(RBinaryStream s) { List<Vector3> v = new List<Vector3>(); int count=(int)s; for (int i=0; i<count; i++) v.Add((Vector3)s); return v; }
	public static implicit operator Vector2 (RBinaryStream s) { return new Vector2((float)s, (float)s); }
	public static implicit operator List<Vector2>(RBinaryStream s) { List<Vector2> v = new List<Vector2>(); int count=(int)s; for (int i=0; i<count; i++) v.Add((Vector2)s); return v; }
	/// <summary>
	/// Gives direct access to the reader for reads that the conversions do not cover, at the same
	/// shared position.
	/// </summary>
	public static implicit operator System.IO.BinaryReader (RBinaryStream s) { return s.binaryReader; }
	#endregion
}
}
