// Stand-in for the BRIRIRIX base station device (the board the code reaches at 10.0.1.150:58351, with its two transceivers,
// TRs): answers Module_Briririx_BaseStation's UDP protocol on this machine. Packets are big-endian: 1 ADDR BYTES asks for
// BYTES/4 words from ADDR, answered 3 COUNT WORDS; 2 ADDR BYTES WORDS writes them; 3 TR 0 0 0 configures; 4 0 0 0 0 sets
// the TR IDs. An address holds the TR in its upper byte (0 the base station, 0xFF every TR). While the trigger is on
// (register 3, bit 0) and one TR transmits while one receives (their register 0, bits 4 and 5), it sends the receiver's
// data packets to the PC: one per profile p of the transmitter's frequency, phase and amplitude (registers 0x60+2p, 0x61+2p),
// of range-window-duration (register 3) samples of that tone received over the distance between the TRs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BaseStation
{
  public sealed class Device : IDisposable
  {
    const int TrN = 2;
    const double FeetPerSecond = 9.832761e8;   // light in air
    readonly UdpClient udp;
    readonly Dictionary<int, uint> mem = new Dictionary<int, uint>();
    volatile IPEndPoint pc;
    volatile bool done;
    public double DistanceFt;

    public Device(IPEndPoint at, double distanceFt)
    {
      udp = new UdpClient(at);
      DistanceFt = distanceFt;
      new Thread(Listen) { IsBackground = true }.Start();
      new Thread(Stream) { IsBackground = true }.Start();
    }

    public int Port => ((IPEndPoint)udp.Client.LocalEndPoint).Port;
    public uint this[int addr] { get { lock (mem) return mem.TryGetValue(addr, out uint v) ? v : 0; } }

    static uint Word(byte[] b, int i) => (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);
    static void Put(List<byte> b, uint v, int bytes) { for (int k = bytes - 1; k >= 0; k--) b.Add((byte)(v >> 8 * k)); }

    void Listen()
    {
      while (!done)
      {
        IPEndPoint from = null;
        byte[] b;
        try { b = udp.Receive(ref from); }
        catch (SocketException) { continue; }
        catch (ObjectDisposedException) { return; }
        if (b.Length < 5) continue;
        pc = from;
        int addr = b[1] << 8 | b[2], words = (b[3] << 8 | b[4]) / 4;
        switch (b[0])
        {
          case 1:
            var r = new List<byte> { 3 };
            Put(r, (uint)words, 2);
            for (int i = 0; i < words; i++) Put(r, this[addr + i], 4);
            udp.Send(r.ToArray(), r.Count, from);
            Console.WriteLine("read  " + addr.ToString("X4") + " x" + words);
            break;
          case 2:
            for (int i = 0; i < words && 8 + 4 * i < b.Length; i++) Write(addr + i, Word(b, 5 + 4 * i));
            break;
          case 3: Console.WriteLine("configure TR " + b[1]); break;
          case 4: Console.WriteLine("TR IDs 1-" + TrN); break;
        }
      }
    }

    // Register 0 of a TR holds commands: the self-clearing ones are done at once (soft reset, bit 8, clears the TR),
    // transmitter and recorder on (bits 4, 5) stay.
    void Write(int addr, uint v)
    {
      Console.WriteLine("write " + addr.ToString("X4") + " = " + v.ToString("X8"));
      int tr = addr >> 8, reg = addr & 0xFF;
      lock (mem)
        for (int t = tr == 0xFF ? 1 : tr; t <= (tr == 0xFF ? TrN : tr); t++)
        {
          if (t > 0 && reg == 0 && (v & 0x100) != 0)
            foreach (int k in mem.Keys.Where(k => k >> 8 == t).ToList()) mem.Remove(k);
          mem[t << 8 | reg] = t > 0 && reg == 0 ? v & 0x30 : v;
        }
    }

    int Tr(uint bit) { for (int t = 1; t <= TrN; t++) if ((this[t << 8] & bit) != 0) return t; return 0; }

    void Stream()
    {
      for (int p = 0; !done; p++)
      {
        int tx = Tr(0x10), rx = Tr(0x20);
        IPEndPoint to = pc;
        if ((this[3] & 1) == 0 || tx == 0 || rx == 0 || to == null) { p = -1; Thread.Sleep(5); continue; }
        int profiles = Math.Max(1, (int)this[rx << 8 | 5]), n = (int)this[rx << 8 | 3], stacks = Math.Max(1, (int)this[rx << 8 | 4]);
        p %= profiles;
        uint ftw = this[tx << 8 | 0x60 + 2 * p], pa = this[tx << 8 | 0x61 + 2 * p];
        double freq = 700e6 * (1 + ftw / 4294967296.0);   // the DDS's tuning word against its 700 MHz clock
        double phase = (pa & 0xFFFF) / 65535.0 * 2 * Math.PI, amp = (pa >> 16 & 0x3FFF) / 16383.0;
        double x = 8191 * amp / Math.Max(1, DistanceFt) * Math.Cos(phase - 2 * Math.PI * freq * DistanceFt / FeetPerSecond);
        var pk = new List<byte> { 0x0A, 0, 2 };
        Put(pk, (uint)(34 + 2 * n), 2);
        Put(pk, 0x1ACFFC1D, 4);
        pk.Add((byte)p);
        pk.AddRange(new byte[25]);
        Put(pk, 0xAA55, 2);
        for (int i = 0; i < n; i++) Put(pk, (uint)Math.Clamp(8192 + Math.Round(stacks * x), 0, 65535), 2);
        Put(pk, 0xCAFE, 2);
        try { udp.Send(pk.ToArray(), pk.Count, to); } catch (Exception) when (done) { return; } catch (SocketException) { }
        Thread.Sleep(Math.Max(1, (int)(this[2] * stacks / 10000)));   // the pulse repetition interval, in cycles at 10 MHz
      }
    }

    public void Dispose() { done = true; udp.Close(); }

    public static void Main(string[] args)
    {
      string ip = "127.0.0.1";
      int port = 58352;
      double dist = 3;
      for (int i = 0; i + 1 < args.Length; i += 2)
        switch (args[i])
        {
          case "--ip": ip = args[i + 1]; break;
          case "--port": port = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
          case "--distance": dist = double.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
        }
      var d = new Device(new IPEndPoint(IPAddress.Parse(ip), port), dist);
      Console.WriteLine("base station at " + ip + ":" + d.Port + ", TRs " + dist.ToString(CultureInfo.InvariantCulture) + " ft apart");
      Thread.Sleep(Timeout.Infinite);
    }
  }
}
