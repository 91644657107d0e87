using System;
using System.IO;
using UnityEngine;

namespace CommonComponent.Utilities
{
    /// <summary>
    /// Writes audio clips as PCM wave files.
    /// </summary>
    public static class AudioFileWriter
    {
        /// <summary>
        /// Writes nothing and only logs an error for a null clip, an empty file name or a null
        /// format. The clip's own channels and rate are not checked against inFormat.
        /// </summary>
        public static void AudioClipToFile(AudioClip inClip, string inFileName, WaveFormat inFormat)
        {
            if (inClip == null || string.IsNullOrEmpty(inFileName) || inFormat == null)
            {
                Debug.LogError("[AudioFileWriter][AudioClipToFile] Invalid arguments.");
                return;
            }

            // GetData fills interleaved samples of all channels, so the buffer is samples ×
            // channels long; one second of stereo at 48000 Hz is 96000 floats.
            float[] samples = new float[inClip.samples * inClip.channels];
            inClip.GetData(samples, 0);
            SamplesToFile(samples, inFileName, inFormat);
        }

        public static void SamplesToFile(float[] inSamples, string inFileName, WaveFormat inFormat)
        {
            // A bare file name has no folder part, so there is nothing to create for it.
            string folder = Path.GetDirectoryName(inFileName);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // Integer division: 16 bits gives 2 bytes and 8 bits gives 1. Only a width of 1 byte
            // takes the 8-bit branch below.
            int bytesPerSample = inFormat.BitsPerSample / 8;
            int dataSize = inSamples.Length * bytesPerSample;

            using (FileStream stream = new FileStream(inFileName, FileMode.Create, FileAccess.Write))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // BinaryWriter encodes chars with its default UTF-8 encoding, which writes each of
                // these ASCII tags as one byte.
                writer.Write(new char[] { 'R', 'I', 'F', 'F' });
                // The RIFF size counts everything after this field: 4 ("WAVE") + 24 (fmt chunk) +
                // 8 (data header) = 36, plus the data. One second of 16-bit mono at 44100 Hz gives
                // 88200 data bytes and 88236 here.
                writer.Write(36 + dataSize);
                writer.Write(new char[] { 'W', 'A', 'V', 'E' });
                writer.Write(new char[] { 'f', 'm', 't', ' ' });
                // Length of the fmt body that follows. It is 16 bytes for plain PCM.
                writer.Write(16);
                // Format tag 1 means uncompressed PCM.
                writer.Write((short)1);
                writer.Write((short)inFormat.Channels);
                writer.Write(inFormat.SampleRate);
                writer.Write(inFormat.AverageBytesPerSecond);
                writer.Write((short)inFormat.BlockAlign);
                writer.Write((short)inFormat.BitsPerSample);
                writer.Write(new char[] { 'd', 'a', 't', 'a' });
                writer.Write(dataSize);

                for (int i = 0; i < inSamples.Length; i++)
                {
                    // The clamp keeps out-of-range samples from wrapping around in the integer
                    // casts below.
                    float sample = Mathf.Clamp(inSamples[i], -1.0f, 1.0f);
                    if (bytesPerSample == 1)
                    {
                        // 8-bit PCM is unsigned: -1 maps to 0, 0 to 127 (127.5 truncated) and 1 to
                        // 255.
                        writer.Write((byte)((sample + 1.0f) * 127.5f));
                    }
                    else
                    {
                        // 16-bit PCM is signed: 1 maps to 32767 and -1 to -32767.
                        writer.Write((short)Math.Round(sample * short.MaxValue));
                    }
                }
            }
        }
    }
}
