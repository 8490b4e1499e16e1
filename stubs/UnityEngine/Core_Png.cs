// Stand-in for the Unity engine: PNG encoding and decoding for Texture2D (rows bottom-up as Unity keeps them).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
  internal static class Png
  {
    static readonly uint[] crcTable = BuildTable();
    static uint[] BuildTable()
    {
      var t = new uint[256];
      for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
      return t;
    }
    static uint Crc(byte[] b, int start, int len)
    {
      uint c = 0xFFFFFFFFu;
      for (int i = start; i < start + len; i++) c = crcTable[(c ^ b[i]) & 0xFF] ^ (c >> 8);
      return c ^ 0xFFFFFFFFu;
    }
    static void BE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
    static void Chunk(Stream s, string type, byte[] data)
    {
      BE(s, (uint)data.Length);
      byte[] td = new byte[4 + data.Length];
      Encoding.ASCII.GetBytes(type).CopyTo(td, 0); data.CopyTo(td, 4);
      s.Write(td, 0, td.Length);
      BE(s, Crc(td, 0, td.Length));
    }

    /// <summary>
    /// The image is always written as 8-bit RGBA (colour type 6). With opaque set, the alpha bytes
    /// are 255 rather than the channel being left out. Unity's EncodeToPNG writes no alpha channel
    /// for an RGB24 texture.
    /// </summary>
    internal static byte[] Encode(int w, int h, Color[] px, bool opaque)
    {
      var raw = new MemoryStream();
      for (int y = h - 1; y >= 0; y--)
      {
        raw.WriteByte(0);
        for (int x = 0; x < w; x++) { Color32 c = px[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(opaque ? (byte)255 : c.a); }
      }
      var z = new MemoryStream();
      using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
      var o = new MemoryStream();
      o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
      var hdr = new MemoryStream(); BE(hdr, (uint)w); BE(hdr, (uint)h); hdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
      Chunk(o, "IHDR", hdr.ToArray());
      Chunk(o, "IDAT", z.ToArray());
      Chunk(o, "IEND", new byte[0]);
      return o.ToArray();
    }

    // 8-bit non-interlaced grey, RGB, palette, grey+alpha and RGBA images; null for anything else.
    internal static Color[] Decode(byte[] d, out int w, out int h)
    {
      w = h = 0;
      // Only the PNG signature is accepted, so a JPG, which Unity's LoadImage also reads, gives
      // null here.
      if (d == null || d.Length < 8 || d[0] != 137 || d[1] != 80 || d[2] != 78 || d[3] != 71) return null;
      int depth = 0, type = 0, interlace = 0; byte[] pal = null, trns = null;
      var idat = new MemoryStream();
      for (int p = 8; p + 8 <= d.Length;)
      {
        int len = (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3];
        string t = Encoding.ASCII.GetString(d, p + 4, 4);
        int s = p + 8;
        if (len < 0 || s + len > d.Length) return null;
        if (t == "IHDR") { w = (d[s] << 24) | (d[s + 1] << 16) | (d[s + 2] << 8) | d[s + 3]; h = (d[s + 4] << 24) | (d[s + 5] << 16) | (d[s + 6] << 8) | d[s + 7]; depth = d[s + 8]; type = d[s + 9]; interlace = d[s + 12]; }
        else if (t == "PLTE") { pal = new byte[len]; Array.Copy(d, s, pal, 0, len); }
        else if (t == "tRNS") { trns = new byte[len]; Array.Copy(d, s, trns, 0, len); }
        else if (t == "IDAT") idat.Write(d, s, len);
        else if (t == "IEND") break;
        p = s + len + 4;
      }
      int bpp = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : type == 6 ? 4 : 0;
      if (depth != 8 || interlace != 0 || bpp == 0 || w <= 0 || h <= 0) return null;
      byte[] raw;
      try { idat.Position = 0; var m = new MemoryStream(); using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(m); raw = m.ToArray(); }
      catch (InvalidDataException) { return null; }
      int stride = w * bpp;
      if (raw.Length < h * (stride + 1)) return null;
      var cur = new byte[stride]; var prev = new byte[stride];
      var px = new Color[w * h];
      for (int y = 0; y < h; y++)
      {
        int f = raw[y * (stride + 1)], o = y * (stride + 1) + 1;
        for (int i = 0; i < stride; i++)
        {
          int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, x = raw[o + i];
          int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
          cur[i] = (byte)(f == 1 ? x + a : f == 2 ? x + b : f == 3 ? x + (a + b) / 2 : f == 4 ? x + (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : x);
        }
        for (int xx = 0; xx < w; xx++)
        {
          int i = xx * bpp; byte r, g, bl, al = 255;
          switch (type)
          {
            case 0: r = g = bl = cur[i]; break;
            case 4: r = g = bl = cur[i]; al = cur[i + 1]; break;
            case 3: int k = cur[i]; if (pal == null || k * 3 + 2 >= pal.Length) return null; r = pal[k * 3]; g = pal[k * 3 + 1]; bl = pal[k * 3 + 2]; if (trns != null && k < trns.Length) al = trns[k]; break;
            default: r = cur[i]; g = cur[i + 1]; bl = cur[i + 2]; if (type == 6) al = cur[i + 3]; break;
          }
          px[(h - 1 - y) * w + xx] = new Color32(r, g, bl, al);
        }
        var tmp = prev; prev = cur; cur = tmp;
      }
      return px;
    }
  }
}
