// Stand-in for the Unity engine: AudioClip, AudioSource and Microphone. Nothing sounds. Clips keep real samples;
// the microphone "records" the WAV file named by Microphone.WavFile (set by the player), in step with Time.time.
using System;
using System.IO;

namespace UnityEngine
{
  public class AudioClip : Object
  {
    public delegate void PCMReaderCallback(float[] data);
    public delegate void PCMSetPositionCallback(int position);
    internal float[] data = new float[0];
    internal Action fill;   // brings a microphone clip up to date before it is read
    public int samples { get; private set; }
    public int channels { get; private set; }
    public int frequency { get; private set; }
    public float length => frequency > 0 ? (float)samples / frequency : 0f;
    /// <summary>
    /// Always true here, whereas Unity reports false while the clip's audio data is still loading.
    /// </summary>
    public bool isReadyToPlay => true;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
      => Create(name, lengthSamples, channels, frequency, false, stream, null, null);
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream,
      PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
    {
      var c = new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
      if (!stream && pcmreadercallback != null) { pcmsetpositioncallback?.Invoke(0); pcmreadercallback(c.data); }
      return c;
    }
    public bool GetData(float[] data, int offsetSamples)
    {
      fill?.Invoke();
      if (this.data.Length == 0) return false;
      for (int i = 0, j = (offsetSamples * channels) % this.data.Length; i < data.Length; i++, j = (j + 1) % this.data.Length) data[i] = this.data[j];
      return true;
    }
    public bool SetData(float[] data, int offsetSamples)
    {
      if (this.data.Length == 0) return false;
      for (int i = 0, j = (offsetSamples * channels) % this.data.Length; i < data.Length; i++, j = (j + 1) % this.data.Length) this.data[j] = data[i];
      return true;
    }
  }

  public class AudioSource : Behaviour
  {
    float started; bool playing;
    public AudioClip clip { get; set; }
    public float volume { get; set; } = 1f;
    public bool loop { get; set; }
    public bool isPlaying => playing && clip != null && (loop || Time.time - started < clip.length);
    public void Play() { playing = true; started = Time.time; }
    public void Play(ulong delay) { Play(); started += delay / 44100f; }
    public void Stop() { playing = false; }
  }

  public static class AudioSettings { public static int outputSampleRate { get; set; } = 48000; }

  public static class Microphone
  {
    /// <summary>The WAV file the microphone hears (PCM 8/16/24/32-bit or float); none gives silence.</summary>
    public static string WavFile { get; set; }
    /// <summary>
    /// One device named Microphone unless the player sets the list, unlike Unity, which lists the
    /// machine's real input devices.
    /// </summary>
    public static string[] devices { get; set; } = { "Microphone" };
    static AudioClip clip; static float startTime; static bool loop, recording; static long written; static float[] source;

    /// <summary>
    /// The device name is ignored and every device shares one static clip and recording state, so a
    /// second Start replaces the first recording, unlike Unity, which records each device
    /// separately.
    /// </summary>
    public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
    {
      source = Read(WavFile, frequency);
      clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
      clip.fill = Fill;
      Microphone.loop = loop; recording = true; startTime = Time.time; written = 0;
      return clip;
    }
    static long Now(AudioClip c) => (long)((Time.time - startTime) * c.frequency);
    static void Fill()
    {
      if (!recording || clip == null || clip.samples == 0) return;
      long now = Now(clip);
      if (!loop && now >= clip.samples) { now = clip.samples; recording = false; }
      for (long i = Math.Max(written, now - clip.samples); i < now; i++) clip.data[i % clip.samples] = source != null && i < source.Length ? source[i] : 0f;
      written = now;
    }
    public static int GetPosition(string deviceName) { Fill(); return recording && clip.samples > 0 ? (int)(written % clip.samples) : 0; }
    public static bool IsRecording(string deviceName) { Fill(); return recording; }
    public static void End(string deviceName) { Fill(); recording = false; }
    /// <summary>
    /// Always gives 0 and 0 whatever the name; in Unity zeros mean the device accepts any
    /// frequency, while other devices report their real range.
    /// </summary>
    public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }

    // Mono samples of a WAV file at the given rate (channels averaged, linear resampling).
    static float[] Read(string path, int rate)
    {
      if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
      byte[] b = File.ReadAllBytes(path);
      int ch = 1, sr = rate, bits = 16, fmt = 1, pos = 12;
      while (pos + 8 <= b.Length)
      {
        string id = System.Text.Encoding.ASCII.GetString(b, pos, 4); int size = BitConverter.ToInt32(b, pos + 4);
        if (id == "fmt ")
        {
          fmt = BitConverter.ToInt16(b, pos + 8); ch = Math.Max(1, (int)BitConverter.ToInt16(b, pos + 10));
          sr = BitConverter.ToInt32(b, pos + 12); bits = BitConverter.ToInt16(b, pos + 22);
          if (fmt == -2 && size >= 26) fmt = BitConverter.ToInt16(b, pos + 32);   // WAVE_FORMAT_EXTENSIBLE
        }
        else if (id == "data")
        {
          int bps = bits / 8, n = Math.Min(size, b.Length - pos - 8) / (bps * ch);
          var mono = new float[n];
          for (int i = 0; i < n; i++)
          {
            float s = 0;
            for (int c = 0; c < ch; c++)
            {
              int o = pos + 8 + (i * ch + c) * bps;
              s += fmt == 3 ? (bps == 8 ? (float)BitConverter.ToDouble(b, o) : BitConverter.ToSingle(b, o))
                : bps == 1 ? (b[o] - 128) / 128f : bps == 2 ? BitConverter.ToInt16(b, o) / 32768f
                : bps == 3 ? ((b[o] | b[o + 1] << 8 | (sbyte)b[o + 2] << 16) / 8388608f) : BitConverter.ToInt32(b, o) / 2147483648f;
            }
            mono[i] = s / ch;
          }
          if (sr == rate || sr <= 0) return mono;
          var r = new float[(int)((long)n * rate / sr)];
          for (int i = 0; i < r.Length; i++)
          {
            double t = (double)i * sr / rate; int k = (int)t; float f = (float)(t - k);
            r[i] = k + 1 < n ? mono[k] * (1 - f) + mono[k + 1] * f : mono[Math.Min(k, n - 1)];
          }
          return r;
        }
        pos += 8 + size + (size & 1);
      }
      return null;
    }
  }
}
