/*
 * Reads and writes a mix of text and binary values on top of RStream through C# operators: `s +=
 * value` appends a value, and an implicit conversion such as `int n = s` reads the next one.
 * Strings, ints and doubles are written as text and read back as tokens that end at a tab, CR, LF
 * or the EOF sentinel. Most other scalars go through the base binary writer and reader in raw
 * form, and arrays are written as a text count followed by their elements. Line readers and tab
 * writers handle tab-separated rows, with escape markers that keep tabs and line breaks inside a
 * field. The char conversion returns the EOF sentinel instead of throwing, and the line and token
 * readers stop on it, so their loops end at the end of the data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using System.Linq;

namespace LorriMex
{
    /// <summary>
    /// Position, Length, stream, binaryReader and binaryWriter come from RStream. Strings skip
    /// binaryWriter and go straight to stream as ToBytes output.
    /// </summary>
    public class RTextStream : RStream
    {
        public const char CR = '\r';//'\x0D';
        public const char LF = '\n';//'\x0A';
        public const char TB = '\t';
        /// <summary>
        /// The char conversion also returns this when ReadChar throws, so the readers treat a
        /// stored 0xFF char and a failed read alike as the end of data.
        /// </summary>
        public const char EOF = (char)0xFF;// ファイル終端
        /// <summary>
        /// Set by the line readers and the string conversion when they stop on EOF; only the string
        /// conversion clears it before reading.
        /// </summary>
        bool isEndOfFile;
        /// <summary>
        /// Set only by the string conversion, and only when a token ends with a CR LF pair; a bare
        /// LF leaves it false.
        /// </summary>
        bool isEndOfLine;
        /// <summary>
        /// Number of tabs TabWriteLine writes before its own items, after any items queued with
        /// TabWriteAppend.
        /// </summary>
        public int Level;
        /// <summary>
        /// Only the RStrings conversion splits on this, using each of its characters as a
        /// separator.
        /// </summary>
        string delimiter = TB + "";

        public RTextStream() : base()
        {
        }

        public RTextStream(byte[] bytes) : base(bytes)
        {
        }

        public RTextStream(Stream stream) : base(stream)
        {
        }

        public RTextStream(string filename) : base(filename)
        {
        }

        /// <summary>
        /// Returns false with t set to null both when the file is absent and when opening it
        /// throws, so callers only need to check the result.
        /// </summary>
        public static bool Find(string filename, out RTextStream t)
        {
            try
            {
                t = File.Exists(filename) ? new RTextStream(filename) : null;
            }
            catch (Exception)
            {
                t = null;
            }
            return t != null;
        }

        public bool IsEof
        {
            get
            {
                // True at the end of the data, or when the next char, peeked without consuming it,
                // is the EOF sentinel.
                return Position == Length || PeekChar == EOF;
            }
        }

        public char PeekChar
        {
            get
            {
                // Casts the reader's int result to char; the read position does not move.
                return (char)binaryReader.PeekChar();
            }
        }

        public string ReadAll()
        {
            return new string(ReadChars((int)Length));
        }

        /// <summary>
        /// Reads a logical row that can span several physical lines: an LF ends the segment only
        /// when the next char is not a tab, so a line that starts with a tab continues the previous
        /// one. For "a\tb\n\tc\nd" it returns "a\tb\n\tc" and leaves the position at d; the ending
        /// LF is consumed but not kept.
        /// </summary>
        public string ReadSegment
        {
            get
            {
                StringBuilder text = new StringBuilder();
                char c = default(char);
                try
                {
                    c = this;
                    while (c != EOF && (PeekChar == '\t' || c != LF))
                    {
                        text.Append(c);
                        c = this;
                    }
                }
                catch (EndOfStreamException) { }

                // Only the last CR is trimmed, so for "a\r\n\tb\r\n" the result is "a\r\n\tb"; CRs
                // before kept LFs stay in the text.
                if (text.Length > 0 && text[text.Length - 1] == CR)
                    text.Length--;

                if (c == CR && PeekChar == LF)
                    c = this;

                // 0xFF is the EOF sentinel, so the flag is set when the loop stopped on it.
                if (c == 0xff)
                    isEndOfFile = true;

                return text.ToString();
            }
        }

        /// <summary>
        /// Reads up to the first CR, LF or EOF, then swallows the whole run of CR and LF chars
        /// after it, so CR LF endings and blank lines both vanish: for "a\r\n\r\nb" the first call
        /// returns a and the next returns b.
        /// </summary>
        public StringBuilder ReadLineStringBuilder
        {
            get
            {
                StringBuilder text = new StringBuilder();
                char c = default(char);
                try
                {
                    c = this;
                    while (c != CR && c != LF && c != EOF)
                    {
                        text.Append(c);
                        c = this;
                    }
                }
                catch (EndOfStreamException) { }

                // The loop also stops at the EOF sentinel, so it never consumes it; c ends up
                // holding the last break char consumed.
                for (char p = PeekChar; p != EOF && (p == CR || p == LF); p = PeekChar)
                    c = this;

                // c can hold EOF only when the text loop ended on it, because the break-skipping
                // loop assigns only CR or LF.
                if (c == EOF)
                    isEndOfFile = true;

                return text;
            }
        }

        public string ReadLine
        {
            get { return ReadLineStringBuilder.ToString(); }
        }

        public string ReadLineEnter
        {
            get
            {
                // Puts back a single LF even when the source used CR LF or several breaks, and
                // also after a last line that ended at EOF.
                StringBuilder text = ReadLineStringBuilder;
                text.Append(LF);
                return text.ToString();
            }
        }

        public string Delimiter
        {
            get { return delimiter; }
            set { delimiter = value; }
        }

        public bool IsEndOfStream { get { return isEndOfFile; } }

        public bool IsEndOfLine { get { return isEndOfLine; } }

        public string Text
        {
            set
            {
                // Writes the new value at the start through Write, which sends a string as ToBytes
                // output, then rewinds so the next read begins at its first char.
                Position = 0;
                Truncate();
                Write(value);
                Position = 0;
            }
        }

        /// <summary>
        /// Because ReadLine skips runs of line breaks, blank lines that follow a line produce no
        /// entries.
        /// </summary>
        public static RStrings GetLines(string filename)
        {
            RStrings lines = new RStrings();
            RTextStream s = new RTextStream(filename);
            while (!s.IsEof)
                lines.Add(s.ReadLine);
            s.Close();
            return lines;
        }

        /// <summary>
        /// Sends each item to the matching + operator: strings as bytes, and int and double as
        /// ToString text. Null and items of other types are skipped. Items are written back to back
        /// with no separator, so Write(1, 2) gives "12".
        /// </summary>
        public RTextStream Write(params object[] items)
        {
            RTextStream stream = this;

            foreach (var item in items)
            {
                if (item is string)
                {
                    stream += (string)item;
                }
                else if (item is int)
                {
                    stream += (int)item;
                }
                else if (item is double)
                {
                    stream += (double)item;
                }
            }

            return stream;
        }

        public RTextStream WriteLine(params object[] items)
        {
            // The items go first; CR and LF are then written as chars through binaryWriter.
            Write(items);

            RTextStream stream = this;
            stream += CR;
            stream += LF;
            return stream;
        }

        /// <summary>
        /// Writes items as one tab-separated row without a line ending. A Vector3 becomes three
        /// fields through the recursive call. Other values use ToString with CR, LF and tab
        /// replaced by &lt;/r&gt;, &lt;/n&gt; and &lt;/t&gt;, so "a\tb" is stored as a&lt;/t&gt;b
        /// and TabReadLine restores it. Null gives an empty field.
        /// </summary>
        RTextStream TabWrite(params object[] items)
        {
            RTextStream stream = this;

            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];
                if (item is Vector3)
                {
                    var v = (Vector3)item;
                    TabWrite(v.x, v.y, v.z);
                }
                else
                {
                    var text = item == null ? string.Empty : item.ToString().Replace(CR + "", "</r>").Replace(LF + "", "</n>").Replace(TB + "", "</t>");
                    stream += text;
                }
                // Tabs go only between items, never after the last one.
                if (i < items.Length - 1)
                {
                    stream += TB;
                }
            }


            return stream;
        }

        /// <summary>
        /// Items queued by TabWriteAppend; TabWriteLine and TabWriteEnd write them first and then
        /// clear the list.
        /// </summary>
        List<object> TabWriteObjs = new List<object>();

        /// <summary>
        /// Only queues the items; nothing reaches the stream until TabWriteLine or TabWriteEnd
        /// runs.
        /// </summary>
        public RTextStream TabWriteAppend(params object[] items)
        {
            foreach (var item in items)
            {
                TabWriteObjs.Add(item);
            }
            return this;
        }

        /// <summary>
        /// Writes the queued items, then a tab if there are new items, then Level tabs, then the
        /// new items, then CR LF. With Level 1, TabWriteAppend("x") followed by TabWriteLine("y")
        /// writes x, tab, tab, y, CR, LF.
        /// </summary>
        public RTextStream TabWriteLine(params object[] items)
        {
            RTextStream stream = this;

            if (TabWriteObjs.Count > 0)
            {
                TabWrite(TabWriteObjs.ToArray());
                TabWriteObjs.Clear();
                // This separates the queued part from the new items and is skipped when items is
                // empty.
                if (items.Length > 0)
                    stream += TB;
            }

            for (int i = 0; i < Level; i++)
            {
                stream += TB + "";
            }

            TabWrite(items);
            stream += CR;
            stream += LF;
            return stream;
        }

        /// <summary>
        /// Flushes the queued items and ends the row without Level indentation; with nothing queued
        /// it writes only CR LF.
        /// </summary>
        public RTextStream TabWriteEnd()
        {
            RTextStream stream = this;

            if (TabWriteObjs.Count > 0)
            {
                TabWrite(TabWriteObjs.ToArray());
                TabWriteObjs.Clear();
            }
            stream += CR;
            stream += LF;
            return this;
        }

        public RStrings ReadTabSegment()
        {
            // Splits on tabs without undoing the </r>, </n> and </t> escapes, and an LF kept by
            // ReadSegment stays at the end of its field.
            return new RStrings(ReadSegment.Split(TB));
        }

        /// <summary>
        /// Undoes TabWrite's escaping. The line is split on tabs first and each field is restored
        /// afterwards, so an escaped tab never splits a field.
        /// </summary>
        public RStrings TabReadLine()
        {
            var items = new RStrings(ReadLine.Split(TB));
            for (int i = 0; i < items.Count; i++)
            {
                items[i] = items[i].Replace("</r>", CR + "").Replace("</n>", LF + "").Replace("</t>", TB + "");
            }
            return items;
        }

        public string[] SpaceReadLine()
        {
            return ReadLineSeparator(" ");
        }

        /// <summary>
        /// Each char of separator splits on its own, and empty pieces are dropped, so "a  b" split
        /// on a space gives two items, not three.
        /// </summary>
        public string[] ReadLineSeparator(string separator)
        {
            return ReadLine.Split(separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        #region Implicit

        /// <summary>
        /// Read a latest string
        /// </summary>
        public static implicit operator string(RTextStream s)
        {
            // Reads one token: the chars before the first tab, CR, LF or EOF; the terminator is
            // consumed but not returned. For "12\t3.5\r\n" the first call gives 12, and the second
            // gives 3.5, consumes the LF and sets IsEndOfLine. The int, double and string[]
            // conversions build on this.
            StringBuilder str = new StringBuilder();
            string endv = "" + TB + CR + LF + EOF;
            char c;
            while (!(endv.Contains((c = s))))
            {
                str.Append(c);
            }

            // Both flags are recomputed for every token, whereas ReadLine and ReadSegment only
            // ever set the end flag.
            s.isEndOfFile = false;
            s.isEndOfLine = false;
            if (c == EOF)
            {
                s.isEndOfFile = true;
            }
            else if (c == CR)
            {
                if (s.PeekChar == LF)
                {
                    c = s;
                    s.isEndOfLine = true;
                }
                // After the CR, and the LF if one followed, a following EOF char is consumed too,
                // so the next read does not start on it.
                if (s.PeekChar == EOF)
                {
                    s.isEndOfFile = true;
                    c = s;
                }
            }

            // Also catches a data end with no sentinel, such as a last token ended by a tab.
            if (s.IsEof)
                s.isEndOfFile = true;

            return str.ToString();
        }

        public static RTextStream operator +(RTextStream s, string v)
        {
            // No terminator is added, so adjacent values need an explicit TB to be read back as
            // separate tokens.
            byte[] bytes = v.ToBytes();
            s.stream.Write(bytes, 0, bytes.Length);
            return s;
        }

        public static RTextStream operator +(RTextStream s, int v)
        {
            // Ints are written as text, while the other integer types below go through
            // binaryWriter in binary.
            return s += v.ToString();
        }

        public static implicit operator int(RTextStream s)
        {
            // Reads one token and converts it with ToInt, so the int must be followed by a tab, a
            // line break or EOF.
            return ((string)(s)).ToInt();
        }

        #region Implicit Integer Array

        public static implicit operator int[](RTextStream s)
        {
            // The first token is the count, followed by that many tokens, which is the layout of
            // the int[] + operator: [1, 2] is written as 2, tab, 1, tab, 2, tab and is read back
            // the same way.
            var n = (int)s;
            var items = new int[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (int)s;
            }
            return items;
        }

        #endregion

        public static implicit operator Vector3(RTextStream s)
        {
            // Reads three binary floats with one char between each, the layout the Vector3 +
            // operator writes; the separator chars are read and dropped.
            float x = s;
            char sep = s;
            float y = s;
            sep = s;
            float z = s;
            return new Vector3(x, y, z);
        }

        public static RTextStream operator +(RTextStream s, Vector3 v)
        {
            // v.x is a float, so this picks the binary float operator, not text.
            s += v.x;
            s += TB;
            s += v.y;
            s += TB;
            s += v.z;

            return s;
        }

        public static RTextStream operator +(RTextStream s, double v)
        {
            return s += v.ToString();
        }

        public static RTextStream operator +(RTextStream s, double[] v)
        {
            // Count, tab, then each value followed by a tab, so the double[] conversion can read
            // each value as a token.
            s += v.Length;
            s += TB;
            foreach (double item in v)
            {
                s += item;
                s += TB;
            }
            return s;
        }

        public static implicit operator double(RTextStream s)
        {
            return Convert.ToDouble((string)s);
        }

        #region Is Array

        public static RTextStream operator +(RTextStream s, int[] v)
        {
            s += v.Length;
            s += TB;
            foreach (int item in v)
            {
                s += item;
                s += TB;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, string[] v)
        {
            // Items are written unescaped, so each must be free of tab, CR and LF to come back as
            // one token through the string[] conversion.
            s += v.Length;
            s += TB;
            foreach (string item in v)
            {
                s += item;
                s += TB;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, bool v)
        {
            // Binary, through binaryWriter, like the other scalar operators below that are not
            // built on text.
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, bool[] v)
        {
            s += v.Length;
            foreach (bool item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, byte v)
        {
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, byte[] v)
        {
            // Count as text and a tab, then the raw bytes. The byte[] conversion reads the count
            // as a token, which consumes the tab, and then reads exactly that many bytes.
            s += v.Length;
            s += TB;
            foreach (byte item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, char v)
        {
            // Goes through binaryWriter, so the bytes written depend on that writer's encoding;
            // WriteLine's CR and LF use this path.
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, char[] v)
        {
            // Like the other array operators below, writes the count as text and then each element
            // through its own scalar operator.
            s += v.Length;
            foreach (char item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, decimal v)
        {
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, decimal[] v)
        {
            s += v.Length;
            foreach (decimal item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, short v)
        {
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, short[] v)
        {
            s += v.Length;
            foreach (short item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, long v)
        {
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, long[] v)
        {
            s += v.Length;
            foreach (long item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, sbyte v)
        {
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, sbyte[] v)
        {
            s += v.Length;
            foreach (sbyte item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, float v)
        {
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, float[] v)
        {
            s += v.Length;
            foreach (float item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, ushort v)
        {
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, ushort[] v)
        {
            s += v.Length;
            foreach (ushort item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, uint v)
        {
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, uint[] v)
        {
            s += v.Length;
            foreach (uint item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, ulong v)
        {
            s.binaryWriter.Write(v);
            return s;
        }

        public static RTextStream operator +(RTextStream s, ulong[] v)
        {
            s += v.Length;
            foreach (ulong item in v)
            {
                s += item;
            }
            return s;
        }

        public static RTextStream operator +(RTextStream s, DateTime v)
        {
            // Stored as Ticks through the binary long operator. The DateTime conversion rebuilds
            // the value from those ticks, so Kind is not kept.
            return s += v.Ticks;
        }

        public static RTextStream operator +(RTextStream s, Array v)
        {
            s += v.Length;
            s += TB;
            for (int i = 0; i < v.Length; i++)
            {
                // Each element is unboxed as byte, so a non-byte element throws
                // InvalidCastException.
                s += (byte)v.GetValue(i);
            }
            return s;
        }

        public static implicit operator RStrings(RTextStream s)
        {
            // Reads one line and splits it on each char of Delimiter; unlike TabReadLine, the
            // fields are not unescaped.
            return new RStrings(s.ReadLine.Split(s.Delimiter.ToCharArray()));
        }

        #endregion

        #region Is Type

        public static implicit operator bool(RTextStream s)
        {
            // Throws on every call.
            throw new Exception("Not Supported");
        }
        #endregion

        #region Implicit Is Array Type

        public static implicit operator bool[](RTextStream s)
        {
            var n = (int)s;
            var items = new bool[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (bool)s;
            }
            return items;
        }

        #endregion

        public static implicit operator byte(RTextStream s)
        {
            // Reads one raw byte; unlike the char conversion, a read past the end is not turned
            // into EOF.
            return s.binaryReader.ReadByte();
        }

        #region Implicit Type

        public static implicit operator byte[](RTextStream s)
        {
            var n = (int)s;
            var items = new byte[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (byte)s;
            }
            return items;
        }

        public static implicit operator char(RTextStream s)
        {
            try
            {
                // Any exception, including running out of data, becomes the EOF sentinel, which
                // lets the line and token readers stop instead of throwing.
                return s.binaryReader.ReadChar();
            }
            catch (Exception)
            {
                return EOF;
            }
        }

        #endregion

        #region Implicit Char Array

        public static implicit operator char[](RTextStream s)
        {
            // Reads the count token, then that many chars through the char conversion, so running
            // out early fills the rest of the array with EOF.
            var n = (int)s;
            var items = new char[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (char)s;
            }
            return items;
        }

        #endregion Implicit Char Array

        public static implicit operator decimal(RTextStream s)
        {
            // This and the other scalar conversions below read the raw binary form that the
            // matching + operators write through binaryWriter.
            return s.binaryReader.ReadDecimal();
        }

        #region Implicit Decimal Array

        public static implicit operator decimal[](RTextStream s)
        {
            // Like the other array conversions below, reads the count as a text token and then
            // each element through its scalar conversion.
            var n = (int)s;
            var items = new decimal[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (decimal)s;
            }
            return items;
        }
        #endregion Implicit Decimal Array

        #region Implicit Double Array

        public static implicit operator double[](RTextStream s)
        {
            var n = (int)s;
            var items = new double[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (double)s;
            }
            return items;
        }

        #endregion Implicit Double Array

        public static implicit operator short(RTextStream s)
        {
            return s.binaryReader.ReadInt16();
        }

        #region Implicit Short Array

        public static implicit operator short[](RTextStream s)
        {
            var n = (int)s;
            var items = new short[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (short)s;
            }
            return items;
        }

        #endregion Implicit Short Array

        public static implicit operator long(RTextStream s)
        {
            return s.binaryReader.ReadInt64();
        }

        #region Implicit Long Array

        public static implicit operator long[](RTextStream s)
        {
            var n = (int)s;
            var items = new long[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (long)s;
            }
            return items;
        }

        #endregion Implicit Long Array

        public static implicit operator sbyte(RTextStream s)
        {
            return s.binaryReader.ReadSByte();
        }

        #region Implicit Sbyte Array

        public static implicit operator sbyte[](RTextStream s)
        {
            var n = (int)s;
            var items = new sbyte[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (sbyte)s;
            }
            return items;
        }

        #endregion

        public static implicit operator float(RTextStream s)
        {
            return s.binaryReader.ReadSingle();
        }

        #region Implicit Float Array

        public static implicit operator float[](RTextStream s)
        {
            var n = (int)s;
            var items = new float[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (float)s;
            }
            return items;
        }

        #endregion

        #region Implicit String Array

        public static implicit operator string[](RTextStream s)
        {
            var n = (int)s;
            var items = new string[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (string)s;
            }
            return items;
        }

        #endregion

        public static implicit operator ushort(RTextStream s)
        {
            return s.binaryReader.ReadUInt16();
        }

        #region Impilcit UShort Array

        public static implicit operator ushort[](RTextStream s)
        {
            var n = (int)s;
            var items = new ushort[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (ushort)s;
            }
            return items;
        }

        #endregion

        public static implicit operator uint(RTextStream s)
        {
            return s.binaryReader.ReadUInt32();
        }

        #region Implicit Uint Array

        public static implicit operator uint[](RTextStream s)
        {
            var n = (int)s;
            var items = new uint[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (uint)s;
            }
            return items;
        }
        #endregion Implicit Uint Array

        public static implicit operator ulong(RTextStream s)
        {
            return s.binaryReader.ReadUInt64();
        }

        #region Implicit Ulong Array

        public static implicit operator ulong[](RTextStream s)
        {
            var n = (int)s;
            var items = new ulong[n];
            for (int i = 0; i < n; i++)
            {
                items[i] = (ulong)s;
            }
            return items;
        }

        #endregion Implicit Ulong Array
        #region Implicit DateTime

        public static implicit operator DateTime(RTextStream s)
        {
            return new DateTime((long)s);
        }

        #endregion

        public static implicit operator Array(RTextStream s)
        {
            // Always builds a byte array: the count is read as a text token and the elements as
            // raw bytes, which is how the Array + operator writes them.
            int n = (int)s;
            Array items = Array.CreateInstance(typeof(byte), n);
            for (int i = 0; i < n; i++)
            {
                items.SetValue((byte)s, i);
            }
            return items;
        }
        #endregion

        public static implicit operator BinaryReader(RTextStream s)
        {
            // Hands out the base reader itself, so reads through it advance the same reader that
            // the conversions in this class use.
            return s.binaryReader;
        }


    }
}
