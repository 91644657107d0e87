using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// WAV (RIFF, PCM) bytes from an audio clip and back
    /// </summary>
    public static class WaveFile
    {
        /// <summary>
        /// 12-byte RIFF header, 24-byte fmt chunk and 8-byte data chunk header.
        /// </summary>
        private const int HeaderSize = 44;

        /// <summary>
        /// PCM WAV of the clip with 8, 16 or 32 bits per sample
        /// </summary>
        public static byte[] CreateWAV(AudioClip clip, int bitsPerSample)
        {
            if (clip == null)
            {
                return new byte[0];
            }
            if (bitsPerSample != 8 && bitsPerSample != 16 && bitsPerSample != 32)
            {
                throw new ArgumentException("bitsPerSample must be 8, 16 or 32", "bitsPerSample");
            }
            float[] samples = new float[clip.samples * clip.channels];
            clip.GetData(samples, 0);

            int bytesPerSample = bitsPerSample / 8;
            int dataSize = samples.Length * bytesPerSample;
            using (MemoryStream stream = new MemoryStream(HeaderSize + dataSize))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // Excludes the first 8 bytes: one second of 16 kHz mono 16-bit gives 32000 + 36 =
                // 32036.
                writer.Write(HeaderSize - 8 + dataSize);
                writer.Write(Encoding.ASCII.GetBytes("WAVE"));
                writer.Write(Encoding.ASCII.GetBytes("fmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)clip.channels);
                writer.Write(clip.frequency);
                // Byte rate and block align: 16 kHz mono 16-bit gives 32000 bytes per second and 2
                // bytes per frame.
                writer.Write(clip.frequency * clip.channels * bytesPerSample);
                writer.Write((short)(clip.channels * bytesPerSample));
                writer.Write((short)bitsPerSample);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(dataSize);

                foreach (float sample in samples)
                {
                    // Clamping keeps out-of-range samples from overflowing the 8- and 16-bit
                    // casts.
                    float value = Mathf.Clamp(sample, -1f, 1f);
                    switch (bitsPerSample)
                    {
                        case 8:
                            // 8-bit PCM is unsigned: -1 maps to 0, 0 to 127, 1 to 255.
                            writer.Write((byte)((value + 1f) * 127.5f));
                            break;
                        case 16:
                            // -1 maps to -32767, so -32768 is never written.
                            writer.Write((short)(value * short.MaxValue));
                            break;
                        default:
                            writer.Write((int)(value * int.MaxValue));
                            break;
                    }
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Audio clip of PCM WAV bytes; null when the bytes are no PCM WAV
        /// </summary>
        public static AudioClip ParseWAV(string name, byte[] wavBytes)
        {
            if (wavBytes == null || wavBytes.Length < HeaderSize
                || Encoding.ASCII.GetString(wavBytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wavBytes, 8, 4) != "WAVE")
            {
                Debug.LogError("[WaveFile::ParseWAV] not a wav: " + name);
                return null;
            }

            int channels = 1;
            int frequency = 44100;
            // These defaults are used if a data chunk comes before any fmt chunk.
            int bitsPerSample = 16;
            int position = 12;
            while (position + 8 <= wavBytes.Length)
            {
                string chunkId = Encoding.ASCII.GetString(wavBytes, position, 4);
                int chunkSize = BitConverter.ToInt32(wavBytes, position + 4);
                int chunkData = position + 8;
                if (chunkId == "fmt ")
                {
                    short format = BitConverter.ToInt16(wavBytes, chunkData);
                    if (format != 1)
                    {
                        Debug.LogError("[WaveFile::ParseWAV] only PCM is read, format: " + format);
                        return null;
                    }
                    channels = BitConverter.ToInt16(wavBytes, chunkData + 2);
                    frequency = BitConverter.ToInt32(wavBytes, chunkData + 4);
                    // Offset 14 skips byte rate and block align, which follow from these fields.
                    bitsPerSample = BitConverter.ToInt16(wavBytes, chunkData + 14);
                }
                else if (chunkId == "data")
                {
                    int dataSize = Math.Min(chunkSize, wavBytes.Length - chunkData);
                    float[] samples = ReadSamples(wavBytes, chunkData, dataSize, bitsPerSample);
                    // Length is in frames per channel; Max guards a zero channel count.
                    AudioClip clip = AudioClip.Create(name, samples.Length / Math.Max(1, channels), channels, frequency, false);
                    clip.SetData(samples, 0);
                    return clip;
                }
                // An odd-sized chunk is followed by one pad byte: a 5-byte chunk is skipped as 6.
                position = chunkData + chunkSize + (chunkSize % 2);
            }
            Debug.LogError("[WaveFile::ParseWAV] no data chunk: " + name);
            return null;
        }

        private static float[] ReadSamples(byte[] bytes, int offset, int size, int bitsPerSample)
        {
            int bytesPerSample = Math.Max(1, bitsPerSample / 8);
            // A trailing partial sample is dropped: 7 bytes at 16 bits give 3 samples.
            float[] samples = new float[size / bytesPerSample];
            for (int i = 0; i < samples.Length; i++)
            {
                int index = offset + i * bytesPerSample;
                switch (bitsPerSample)
                {
                    case 8:
                        // 0 gives -1 and 255 gives 1; a written 127 reads back near -0.004.
                        samples[i] = bytes[index] / 127.5f - 1f;
                        break;
                    case 16:
                        samples[i] = BitConverter.ToInt16(bytes, index) / 32768f;
                        break;
                    case 24:
                        // The sbyte cast sign-extends the top byte: bytes 00 00 80 give -8388608,
                        // that is -1.
                        int value = (bytes[index] | (bytes[index + 1] << 8) | ((sbyte)bytes[index + 2] << 16));
                        samples[i] = value / 8388608f;
                        break;
                    default:
                        samples[i] = BitConverter.ToInt32(bytes, index) / 2147483648f;
                        break;
                }
            }
            return samples;
        }
    }
}
