using System;
using System.IO;
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// Saves an audio clip as a 16 bit wav file.
    /// </summary>
    public static class SavWav
    {
        public static bool Save(string filePath, AudioClip clip)
        {
            if (string.IsNullOrEmpty(filePath) || clip == null)
            {
                Debug.LogError("[SavWav::Save] No file path or clip.");
                return false;
            }
            if (!filePath.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
            {
                // Compared ignoring case, so "a.WAV" is kept as it is and "a" becomes "a.wav".
                filePath += ".wav";
            }
            try
            {
                string directory = Path.GetDirectoryName(filePath);
                // A bare file name has no directory to create.
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.WriteAllBytes(filePath, WaveFile.CreateWAV(clip, 16));
                return true;
            }
            catch (Exception e)
            {
                // Every failure is logged and turned into false; nothing is thrown to the caller.
                Debug.LogError("[SavWav::Save] " + e.Message);
                return false;
            }
        }
    }
}
