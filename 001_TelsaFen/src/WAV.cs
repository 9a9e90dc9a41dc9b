using System;
using System.Text;

/// <summary>
/// Reads a 16-bit PCM .wav file; LeftChannel holds the first channel as floats in [-1, 1).
/// </summary>
public class WAV {

  public float[] LeftChannel { get; private set; }
  public int SampleCount { get; private set; }
  public int Frequency { get; private set; }

  public WAV(byte[] wav) {
    int channels = BitConverter.ToInt16(wav, 22);
    Frequency = BitConverter.ToInt32(wav, 24);

    // Chunks follow the 12-byte RIFF header; the samples are in the "data" chunk.
    var pos = 12;
    while (Encoding.ASCII.GetString(wav, pos, 4) != "data") {
      pos += 8 + BitConverter.ToInt32(wav, pos + 4);
    }
    var size = Math.Min(BitConverter.ToInt32(wav, pos + 4), wav.Length - pos - 8);
    pos += 8;

    SampleCount = size / (2 * channels);
    LeftChannel = new float[SampleCount];
    for (var i = 0; i < SampleCount; i++) {
      LeftChannel[i] = BitConverter.ToInt16(wav, pos + i * 2 * channels) / 32768f;
    }
  }

} // class WAV
