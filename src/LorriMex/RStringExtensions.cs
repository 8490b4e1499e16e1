/*
 * String, byte and file-path helpers written as extension methods, plus a reversible text encoding
 * for byte arrays and a plain-text-to-HTML converter. Encode/Decode pack each 3 bytes into four
 * 6-bit values and map each value through the private single-character Encode/Decode to a letter,
 * digit or underscore. Encrypt/Decrypt use the same packing but add an offset to each value, taken
 * from RRandom after reseeding it. Decrypt only inverts Encrypt if it repeats the same sequence of
 * Randomize and Int calls. The marker methods (Before, After, Between and their variants) cut
 * strings around separators, and the GetHtml family builds on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace LorriMex
{
    public static class RStringExtensions
    {
        /// <summary>
        /// Shared by ToBytes and BytesToString, so assigning a different Encoding here changes what
        /// both produce.
        /// </summary>
        public static Encoding encoding = new UnicodeEncoding();

        static Func<string, int, dv<string, int>> hi;

        /// <summary>
        /// Strips every occurrence of each character in chs, searching again from the start after
        /// each removal; the string may shrink to empty.
        /// </summary>
        public static string RemoveInvalidChars(this string s, char[] chs)
        {
            foreach (var ch in chs)
            {
                var iC = s.IndexOf(ch);
                while (iC >= 0)
                {
                    s = s.Remove(iC, 1);
                    iC = s.IndexOf(ch);
                }
            }
            return s;
        }

        /// <summary>
        /// Treats pairs as (old, new) couples applied in order, so a later pair sees the result of
        /// earlier ones; an odd trailing entry is ignored because the loop stops at Length - 1.
        /// Example: "a-b".ReplaceAll("-", "_") gives "a_b".
        /// </summary>
        public static string ReplaceAll(this string s, params string[] pairs)
        {
            for (int i = 0; i < pairs.Length - 1; i += 2)
                if (s.Contains(pairs[i])) s = s.Replace(pairs[i], pairs[i + 1]);
            return s;
        }

        public static string RemoveInvalidPathChars(this string s)
        {
            return s.RemoveInvalidChars(Path.GetInvalidPathChars());
        }

        public static string RemoveInvalidFilenameChars(this string s)
        {
            return s.RemoveInvalidChars(Path.GetInvalidFileNameChars());
        }

        /// <summary>
        /// The "x2" format is a minimum width, so characters above 0xFF print more digits: 'A'
        /// gives "0x41".
        /// </summary>
        public static string ToHex(this char c)
        {
            string pre = "0x";
            var i = (uint)c;
            return pre + i.ToString("x2");
        }

        public static string ToHex(this byte c)
        {
            string pre = "0x";
            var i = (int)c;
            return pre + i.ToString("x2");
        }

        /// <summary>
        /// Hex formatting of a negative short uses its 16-bit two's complement, so -1 gives
        /// "0xffff".
        /// </summary>
        public static string ToHex(this short c)
        {
            string pre = "0x";
            short i = c;
            return pre + i.ToString("x4");
        }

        /// <summary>
        /// Always eight digits for an int, with negatives shown in 32-bit two's complement, so 255
        /// gives "0x000000ff".
        /// </summary>
        public static string ToHex(this int c)
        {
            string pre = "0x";
            int i = c;
            return pre + i.ToString("x8");
        }

        /// <summary>
        /// Maps a 6-bit value to a symbol: 0-25 to 'a'-'z', 26-51 to 'A'-'Z' (adding 39), 52-61 to
        /// '0'-'9' (subtracting 4), 62 to '_'. Callers reduce values mod 63 first, so the '-'
        /// branch is not reached from them.
        /// </summary>
        static char Encode(char ch)
        {
            if (ch < 0x1A)
                ch = (char)(((int)ch) + 'a');
            else if (ch < '4')
                ch = (char)(((int)ch) + '\'');
            else if (ch < '>')
                ch = (char)(((int)ch) - 4);
            else if (ch == '>')
                ch = (char)'_';
            else
                ch = (char)'-';
            return ch;
        }

        /// <summary>
        /// Inverse of the character Encode. Any symbol outside the alphabet becomes '?' (63), which
        /// callers then reduce mod 63 to 0.
        /// </summary>
        static char Decode(char ch)
        {
            if (ch >= 'a' && ch <= 'z')
                ch = (char)(((int)ch) - 'a');
            else if (ch >= 'A' && ch <= 'Z')
                ch = (char)(((int)ch) - '\'');
            else if (ch >= '0' && ch <= '9')
                ch = (char)(((int)ch) + 4);
            else if (ch == '_')
                ch = '>';
            else
                ch = '?';
            return ch;
        }

        /// <summary>
        /// Splits every 3 input bytes into four 6-bit values; a trailing 1 or 2 bytes yield 2 or 3
        /// values, with the leftover bits flushed after the loop. Example: { 0x41 } gives 16 and
        /// 16, which map to "qq".
        /// </summary>
        public static string Encode(this byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            // Carries the leftover low bits of the current byte into the next 6-bit value.
            char bits = '\0';
            for (int i = 0; i < bytes.Length; i++)
            {
                char ch = (char)bytes[i];
                switch (i % 3)
                {
                    case 0:
                        bits = (char)((ch >> 2) & 0x3f);
                        sb.Append(bits);
                        bits = (char)((ch & 0x03) << 4);
                        break;
                    case 1:
                        bits |= (char)((ch >> 4) & 0xf); sb.Append(bits);
                        bits = (char)((ch & 0xf) << 2);
                        break;
                    case 2:
                        bits |= (char)((ch >> 6) & 0x3); sb.Append(bits);
                        bits = (char)(ch & 0x3f); sb.Append(bits);
                        break;
                }
            }
            // Flushes the partial value, so the encoded length is 4 per full group plus 2 or 3 for
            // a remainder. For example, 4 bytes produce 6 characters.
            if ((bytes.Length % 3) != 0)
                sb.Append(bits);
            // Each value is reduced mod 63 before the character mapping. The range 0-62 is all the
            // mapping alphabet covers.
            for (int i = 0; i < sb.Length; i++)
                sb[i] = Encode((char)(sb[i] % 63));
            var result = sb.ToString();
            return result;
        }

        /// <summary>
        /// Reverses Encode: each character becomes a 6-bit value, and every second, third and
        /// fourth character of a group completes one byte, written through RSaveStream. A lone
        /// trailing character writes nothing. Example: "qq" gives 16, then 16, and (16 &lt;&lt; 2)
        /// + 1 = 65.
        /// </summary>
        public static byte[] Decode(this string str)
        {
            RSaveStream ret = new RSaveStream();
            byte bits = 0;
            for (int i = 0; i < str.Length; i++)
            {
                char ch = (char)((Decode(str[i]) + 63) % 63);
                switch (i % 4)
                {
                    case 0:
                        bits = (byte)(ch << 2);
                        break;
                    case 1:
                        bits += (byte)((ch & 0x30) >> 4);
                        ret.WriteByte(bits);
                        bits = (byte)((ch & 0xf) << 4);
                        break;
                    case 2:
                        bits += (byte)((ch & 0x3c) >> 2);
                        ret.WriteByte(bits);
                        bits = (byte)((ch & 3) << 6);
                        break;
                    case 3:
                        bits += (byte)ch;
                        ret.WriteByte(bits);
                        break;
                }
            }
            return ret.Bytes;
        }

        /// <summary>
        /// The first output character hides a tweak value. The rest are packed like Encode, then
        /// each value has an RRandom offset added mod 63, using a seed chosen by the tweak.
        /// </summary>
        public static string Encrypt(this byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();

            // The tweak is drawn before reseeding, so it depends on whatever state RRandom already
            // had. It indexes RMath.Prime below.
            char tweak = (char)RRandom.Int(6, 32);
            // Reseeding with the fixed 17 makes the first offset reproducible, so Decrypt can
            // strip it from the header character.
            RRandom.Randomize(17);
            var chTweak = Encode((char)((tweak + RRandom.Int(0, 63)) % 63));
            sb.Append(chTweak);

            char bits = '\0';
            for (int i = 0; i < bytes.Length; i++)
            {
                char ch = (char)bytes[i];
                switch (i % 3)
                {
                    case 0:
                        bits = (char)((ch >> 2) & 0x3f);
                        sb.Append(bits);
                        bits = (char)((ch & 0x03) << 4);
                        break;
                    case 1:
                        bits |= (char)((ch >> 4) & 0xf); sb.Append(bits);
                        bits = (char)((ch & 0xf) << 2);
                        break;
                    case 2:
                        bits |= (char)((ch >> 6) & 0x3); sb.Append(bits);
                        bits = (char)(ch & 0x3f); sb.Append(bits);
                        break;
                }
            }
            if ((bytes.Length % 3) != 0)
                sb.Append(bits);
            // Seeds the payload offsets from the tweak-selected prime. Decrypt must recover the
            // same tweak to get the same offsets.
            RRandom.Randomize(RMath.Prime[tweak]);
            // Starts at 1 because the header character at index 0 is already encoded and must not
            // get a second offset.
            for (int i = 1; i < sb.Length; i++)
                sb[i] = Encode((char)((sb[i] + RRandom.Int(0, 63)) % 63));
            var result = sb.ToString();
            return result;
        }

        /// <summary>
        /// Undoes Encrypt: it reseeds with 17, removes the first offset from str[0] to get the
        /// tweak, reseeds with RMath.Prime of the tweak, then subtracts one offset per character.
        /// An empty string throws at str[0].
        /// </summary>
        public static byte[] Decrypt(this string str)
        {
            RSaveStream ret = new RSaveStream();

            RRandom.Randomize(17);
            RRandom.Randomize(RMath.Prime[(Decode(str[0]) - RRandom.Int(0, 63) + 63) % 63]);
            byte bits = 0;
            for (int i = 1; i < str.Length; i++)
            {
                var gg = Decode(str[i]);
                var r = RRandom.Int(0, 63);
                // Adding 63 before the mod keeps the result non-negative when the offset exceeds
                // the decoded value.
                var mod = (gg - r + 63) % 63;

                char ch = (char)mod;

                // Uses i - 1 so that the 6-bit grouping lines up with the payload, which starts
                // after the header character.
                switch ((i - 1) % 4)
                {
                    case 0:
                        bits = (byte)(ch << 2);
                        break;
                    case 1:
                        bits += (byte)((ch & 0x30) >> 4);
                        ret.WriteByte(bits);
                        bits = (byte)((ch & 0xf) << 4);
                        break;
                    case 2:
                        bits += (byte)((ch & 0x3c) >> 2);
                        ret.WriteByte(bits);
                        bits = (byte)((ch & 3) << 6);
                        break;
                    case 3:
                        bits += (byte)ch;
                        ret.WriteByte(bits);
                        break;
                }
            }
            var bs = ret.Bytes;
            return bs;
        }

        /// <summary>
        /// Copies to a list and back, so the input array is left unchanged; an index out of range
        /// throws.
        /// </summary>
        public static string[] RemoveAt(this string[] items, int index)
        {
            var stuff = items.ToList();
            stuff.RemoveAt(index);
            return stuff.ToArray();
        }

        public static bool FileExists(this string s)
        {
            return File.Exists(s);
        }

        public static bool Exists(this string s)
        {
            return Directory.Exists(s) || File.Exists(s);
        }

        public static bool DoesNotExist(this string s)
        {
            return !Exists(s);
        }

        /// <summary>
        /// Repeatedly cuts text at the first endOfLine. Empty lines in the middle are kept, but a
        /// trailing separator adds no empty last line. Example: "a\r\n\r\nb\r\n" gives "a", "",
        /// "b". Null or empty text gives an empty array.
        /// </summary>
        public static string[] ToLines(this string text, string endOfLine = "\r\n")
        {
            RStrings lines = new RStrings();

            while (text.IsNotEmpty())
            {
                if (text.Contains(endOfLine))
                {
                    lines.Add(text.Before(endOfLine));
                    text = text.After(endOfLine);
                }
                else
                {
                    lines.Add(text);
                    text = null;
                }
            }

            return lines.ToArray();
        }

        /// <summary>
        /// Tokenizes on any single character found in separators, except inside double quotes or
        /// after a backslash. Quotes and backslashes stay in the token. Adjacent separators give an
        /// empty token, but a trailing one does not: "a  b" on " " gives "a", "", "b".
        /// </summary>
        public static string[] Split(this string text, string separators)
        {
            var args = new RStrings();

            if (text.IsNotEmpty())
            {
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < text.Length; i++)
                {
                    // Each pass of the outer loop builds one token. The outer i++ then skips the
                    // separator that ended it.
                    while (i < text.Length && !separators.Contains(text[i].ToString()))
                    {
                        // Copies a quoted run including the opening quote, with backslash escapes
                        // inside it. The closing quote is appended further down in the same pass.
                        if (text[i] == '"')
                        {
                            sb.Append(text[i++]);
                            while (i < text.Length && text[i] != '"')
                            {
                                if (text[i] == '\\') sb.Append(text[i++]);
                                sb.Append(text[i++]);
                            }
                        }
                        // An unquoted backslash takes the next character with it, even if that
                        // character is a separator, as long as one follows.
                        if (i < text.Length - 1 && text[i] == '\\')
                        {
                            sb.Append(text[i++]);
                            sb.Append(text[i++]);
                            continue;
                        }
                        if (i < text.Length) sb.Append(text[i++]);
                    }

                    args.Add(sb.ToString());
                    sb = new StringBuilder();
                }
            }

            return args.ToArray();
        }

        /// <summary>
        /// True when str holds any single character of label, not the whole label as a substring.
        /// </summary>
        public static bool ContainsAny(this string str, string label)
        {
            return str.IndexOfAny(label.ToCharArray()) >= 0;
        }

        /// <summary>
        /// Cuts at the first character from label, dropping that character; with no match the whole
        /// string is returned.
        /// </summary>
        public static string BeforeAny(this string str, string label)
        {
            int i = str.IndexOfAny(label.ToCharArray());
            return i >= 0 ? str.Substring(0, i) : str;
        }

        public static string BeforeAnyIncluding(this string str, string label)
        {
            int i = str.IndexOfAny(label.ToCharArray());
            return i >= 0 ? str.Substring(0, i + 1) : str;
        }

        public static string AfterAny(this string str, string label)
        {
            int i = str.IndexOfAny(label.ToCharArray());
            return i >= 0 ? str.Substring(i + 1) : str;
        }

        /// <summary>
        /// With no match, Before, After and their Any/Including variants return the whole string
        /// unchanged.
        /// </summary>
        public static string Before(this string str, string label)
        {
            int i = str.IndexOf(label);
            return i >= 0 ? str.Substring(0, i) : str;
        }

        public static string After(this string str, string label)
        {
            int i = str.IndexOf(label);
            return i >= 0 ? str.Substring(i + label.Length) : str;
        }

        public static string AfterIncluding(this string str, string label)
        {
            int i = str.IndexOf(label);
            return i >= 0 ? str.Substring(i) : str;
        }

        /// <summary>
        /// Finds label, but while an exclude match comes before it, both searches restart just past
        /// that exclude match. The result is the text before the first label found this way, or the
        /// whole string if none.
        /// </summary>
        public static string BeforeExcluding(this string str, string label, string exclude)
        {
            int i = str.IndexOf(label);
            int e = str.IndexOf(exclude);

            while (e >= 0 && i >= 0 && e < i)
            {
                i = str.IndexOf(label, e + exclude.Length);
                e = str.IndexOf(exclude, e + exclude.Length);
            }

            return i >= 0 ? str.Substring(0, i) : str;
        }

        public static string AfterExcluding(this string str, string label, string exclude)
        {
            int i = str.IndexOf(label);
            int e = str.IndexOf(exclude);

            while (e >= 0 && i >= 0 && e < i)
            {
                i = str.IndexOf(label, e + exclude.Length);
                e = str.IndexOf(exclude, e + exclude.Length);
            }

            return i >= 0 ? str.Substring(i + label.Length) : str;
        }

        public static string BeforeIncluding(this string str, string label)
        {
            int i = str.IndexOf(label);
            return i >= 0 ? str.Substring(0, i + label.Length) : str;
        }

        /// <summary>
        /// Unlike Before, a missing label gives an empty string here, and in BeforeLastIncluding.
        /// </summary>
        public static string BeforeLast(this string str, string label)
        {
            int i = str.LastIndexOf(label);
            return i >= 0 ? str.Substring(0, i) : string.Empty;
        }

        public static string BeforeLastIncluding(this string str, string label)
        {
            int i = str.LastIndexOf(label);
            return i >= 0 ? str.Substring(0, i + label.Length) : string.Empty;
        }

        public static string AfterLast(this string str, string label)
        {
            int i = str.LastIndexOf(label);
            return i >= 0 ? str.Substring(i + label.Length) : str;
        }

        /// <summary>
        /// Drops from the first `before` through the end of the first `after`, but only when both
        /// occur: "a[b]c" with "[" and "]" gives "ac".
        /// </summary>
        public static string UnBetween(this string s, string before, string after)
        {
            return s.Contains(before) && s.Contains(after) ? s.Before(before) + s.After(after) : s;
        }

        /// <summary>
        /// The first argument is the opening marker: "a[b]c".Between("[", "]") gives "b". A missing
        /// opening marker leaves the whole string to be cut at the closing one.
        /// </summary>
        public static string Between(this string s, string after, string before)
        {
            return s.After(after).Before(before);
        }

        public static string BetweenExcluding(this string s, string after, string before, string exclude)
        {
            return s.After(after).BeforeExcluding(before, exclude);
        }

        public static string BetweenLastFirst(this string s, string afterLast, string beforeFirst)
        {
            return s.AfterLast(afterLast).Before(beforeFirst);
        }

        public static string BetweenLastLast(this string s, string afterLast, string beforeLast)
        {
            return s.AfterLast(afterLast).BeforeLast(beforeLast);
        }

        /// <summary>
        /// result is only assigned on success, so a false return leaves the caller's value as it
        /// was.
        /// </summary>
        public static bool ParseAfter(this string original, string after, ref string result)
        {
            if (original == null || !original.Contains(after)) return false;
            result = original.After(after);
            return true;
        }

        /// <summary>
        /// Joins date and time with a single space before parsing, so the formats must describe
        /// that combined text.
        /// </summary>
        public static DateTime ParseDate(this string dateString, string timeString, string dateFormat, string timeFormat)
        {
            return (dateString + " " + timeString).ParseDate(dateFormat, timeFormat);
        }

        public static DateTime ParseDate(this string str, string dateFormat, string timeFormat)
        {
            return str.ToDateTime(dateFormat, timeFormat);
        }

        public static bool Contains(this string str, char label)
        {
            return str.IndexOf(label) >= 0;
        }

        public static bool Contains(this string str, char label, out int index)
        {
            index = str.IndexOf(label);
            return index >= 0;
        }

        public static byte[] ToBytes(this string str)
        {
            return encoding.GetBytes(str);
        }

        public static string BytesToString(this byte[] bytes)
        {
            return encoding.GetString(bytes);
        }

        /// <summary>
        /// Starts from s and renders each item through AppendEntry, so nulls add nothing.
        /// </summary>
        public static string Append(this string s, params object[] items)
        {
            StringBuilder sb = new StringBuilder(s);
            for (int i = 0; i < items.Length; i++)
                AppendEntry(sb, items, i);
            return sb.ToString();
        }

        /// <summary>
        /// Tabs go between items and "\r\n" after the last one; an empty items array appends
        /// nothing at all.
        /// </summary>
        public static void AppendTabLine(this StringBuilder sb, params object[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                AppendEntry(sb, items, i);
                if (i < items.Length - 1)
                    sb.Append("\t");
                else
                    sb.Append("\r\n");
            }
        }

        /// <summary>
        /// The order of the type tests matters: float[,] must be tested before the general Array
        /// case, which would otherwise print it as one flat list.
        /// </summary>
        static void AppendEntry(StringBuilder sb, object[] items, int i)
        {
            var item = items[i];
            if (item == null) return;
            if (item is REntryFloat) sb.Append(((REntryFloat)item).GetVString());
            else if (item is REntryInt) sb.Append(((REntryInt)item).GetVString());
            else if (item is REntryString) sb.Append(((REntryString)item).v);
            else if (item is REntryDropDownList) sb.Append(((REntryDropDownList)item).GetVString());
            else if (item is REntryBool) sb.Append(((REntryBool)item).v);
            else if (item is REntryV2) sb.Append((object)((REntryV2)item).v);
            else if (item is V2s)
            {
                var v2s = (V2s)item;
                for (int n = 0; n < v2s.Count; n++)
                {
                    sb.Append((object)v2s[n]);
                    if (n < v2s.Count - 1) sb.Append(", ");
                }
            }
            else if (item is float[,])
            {
                float[,] flts = (float[,])item;
                V2i d = new V2i(flts.GetLength(0), flts.GetLength(1));
                // Dimension 1 gives the rows and dimension 0 the columns, so a [2,3] array prints
                // as three lines of two tab-separated values. This two-argument Append call goes
                // back through the params overload.
                for (int n = 0; n < d.y; n++)
                    for (int a = 0; a < d.x; a++)
                        sb.Append(flts[a, n], a < d.x - 1 ? "\t" : "\n");
            }
            else if (item is Array)
            {
                Array arr = (Array)item;
                for (int n = 0; n < arr.Length; n++)
                {
                    sb.Append(arr.GetValue(n));
                    if (n < arr.Length - 1) sb.Append(", ");
                }
            }
            else if (item is M2) sb.Append(((M2)item).ToString("0.000"));
            else if (item is M3) sb.Append(((M3)item).ToString("0.000"));
            else sb.Append(item.ToString());
        }

        public static StringBuilder Append(this StringBuilder sb, params object[] items)
        {
            for (int i = 0; i < items.Length; i++)
                AppendEntry(sb, items, i);
            return sb;
        }

        public static bool IsEmpty(this string s)
        {
            return s == null || s.Length == 0;
        }

        public static bool IsNotEmpty(this string s)
        {
            return !s.IsEmpty();
        }

        /// <summary>
        /// True only when version is strictly later than the date parsed by ToDate.
        /// </summary>
        public static bool After(this DateTime version, string date)
        {
            return version > date.ToDate();
        }

        /// <summary>
        /// Returns the position of the first element equal to s by string ==, or -1 for a null
        /// array or no match. A null s matches the first null element.
        /// </summary>
        public static int IndexOf(this string[] strs, string s)
        {
            if (strs == null) return -1;
            var match = strs
              .Select((a, index) => new dv<string, int>(a, index))
              .FirstOrDefault(a => a.a == s);
            if (match == null) return -1;
            else return match.index;
        }

        public static void Swap<T>(this List<T> strs, int i, int j)
        {
            T o = strs[i];
            strs[i] = strs[j];
            strs[j] = o;
        }

        public static int IndexThatStartsWith(this string[] strs, string s)
        {
            for (int i = 0; i < strs.Length; i++)
                if (strs[i].StartsWith(s)) return i;
            return -1;
        }

        public static int IndexThatStartsWith(this List<string> strs, string s)
        {
            for (int i = 0; i < strs.Count; i++)
                if (strs[i].StartsWith(s)) return i;
            return -1;
        }

        /// <summary>
        /// Checks for non-descending order with the culture-aware CompareTo, so equal neighbours
        /// still count as sorted.
        /// </summary>
        public static bool IsSorted(this string[] strs)
        {
            for (int i = 0; i < strs.Length - 1; i++)
                if (strs[i].CompareTo(strs[i + 1]) > 0) return false;
            return true;
        }

        public static bool IsSorted(this List<string> strs)
        {
            for (int i = 0; i < strs.Count - 1; i++)
                if (strs[i].CompareTo(strs[i + 1]) > 0) return false;
            return true;
        }

        /// <summary>
        /// Each loop pass turns the earliest '_' or '^' into a sub or sup tag. The text up to the
        /// next opposite marker, which is dropped, or to the end goes inside the tag. Example:
        /// "x_2^3" gives "x&lt;sub&gt;2&lt;/sub&gt;3". Each pass removes at least one marker, so
        /// the loop ends.
        /// </summary>
        public static string GetHtml(this string s)
        {
            bool flag = false;
            while (!flag)
            {
                int s0 = s.IndexOf('_');
                int s1 = s.IndexOf('^');
                if (s0 >= 0)
                {
                    if (s1 >= 0)
                    {
                        if (s0 < s1) s = s.Before("_").Append("<sub>", s.Between("_", "^"), "</sub>", s.After("^"));
                        else s = s.Before("^").Append("<sup>", s.Between("^", "_"), "</sup>", s.After("_"));
                    }
                    else s = s.Before("_").Append("<sub>", s.After("_"), "</sub>");
                }
                else if (s1 >= 0)
                    s = s.Before("^").Append("<sup>", s.After("^"), "</sup>");
                else flag = true;
            }
            // Wraps each {...} in a symbol font, pairing a '{' with the first '}' after it. A '{'
            // with no later '}' stops the loop.
            while (s.Contains("{") && s.After("{").Contains("}"))
                s = s.Before("{").Append("<font face=\"symbol\">", s.Between("{", "}"), "</font>", s.After("{").After("}"));
            // Each line is checked for one tag at a time in the order Check, Warning, Error. The
            // matching tag is removed and the line is wrapped in a coloured font. Lines are
            // rejoined with <BR>.
            var lines = s.Split("\r\n");
            s = string.Empty;
            for (int n = 0; n < lines.Length; n++)
            {
                if (lines[n].Contains("[Check]"))
                    lines[n] = "<font style=\"BACKGROUND-COLOR: #9999FF\">" + lines[n].Replace("[Check]", string.Empty) + "</font>";
                else if (lines[n].Contains("[Warning]"))
                    lines[n] = "<font style=\"BACKGROUND-COLOR: #FFFF00\">" + lines[n].Replace("[Warning]", string.Empty) + "</font>";
                else if (lines[n].Contains("[Error]"))
                    lines[n] = "<font style=\"BACKGROUND-COLOR: #FF0000\">" + lines[n].Replace("[Error]", string.Empty) + "</font>";
                s += lines[n];
                if (n < lines.Length - 1) s += "<BR>";
            }
            return s;
        }

        /// <summary>
        /// Rows split on '\r' alone, so a following '\n' stays at the start of the next row's first
        /// cell. Cells split on tabs, and each cell goes through GetHtml on its own.
        /// </summary>
        public static List<string[]> GetHtmlCells(this string s)
        {
            List<string[]> ret = new List<string[]>();
            foreach (var a in s.Split('\r'))
            {
                string[] cs = a.Split('\t');
                for (int n = 0; n < cs.Length; n++)
                    cs[n] = cs[n].GetHtml();
                ret.Add(cs);
            }
            return ret;
        }

        /// <summary>
        /// Cells are rejoined with tabs, and each row ends with "&lt;BR&gt;\r\n".
        /// </summary>
        public static string GetHtmlLines(this string s)
        {
            var h = s.GetHtmlCells();
            s = string.Empty;
            for (int n = 0; n < h.Count; n++)
            {
                var hn = h[n];
                for (int i = 0; i < hn.Length; i++)
                    s += hn[i] + (i < hn.Length - 1 ? "\t" : "<BR>\r\n");
            }
            return s;
        }

        /// <summary>
        /// Builds a bordered table with one &lt;tr&gt; per row. Each cell gets a &lt;td&gt; whose
        /// bgcolor depends on a tag found in the cell text after GetHtml has run.
        /// </summary>
        public static string GetHtmlTable(this string s)
        {
            var h = s.GetHtmlCells();
            s = string.Empty;
            for (int n = 0; n < h.Count; n++)
            {
                string line = string.Empty;
                var hn = h[n];
                foreach (string a in hn)
                {
                    if (a.Contains("[Check]"))
                        line += "<td bgcolor=#9999FF>".Append(a, "</td>");
                    else if (a.Contains("[Warning]"))
                        line += "<td bgcolor=#FFFF00>".Append(a, "</td>");
                    else if (a.Contains("[Error]"))
                        line += "<td bgcolor=#FF0000>".Append(a, "</td>");
                    else line += "<td>".Append(a, "</td>");
                }
                s += "<tr>".Append(line, "</tr>");
            }
            s = "<table border=\"1\">".Append(s, "</table>");
            return s;
        }
    }
}
