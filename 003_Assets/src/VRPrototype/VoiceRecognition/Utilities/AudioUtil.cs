/*
 * Concatenates AudioClips end to end into one new non-streamed clip.
 */
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    public static class AudioUtil
    {
        public static AudioClip Combine(params AudioClip[] clips)
    {
        if (clips == null || clips.Length == 0)
            return null;

        // Validate clips and calculate total number of samples.
        AudioClip referenceClip = null;
        int samples = 0;
        for (int outer = 0; outer < clips.Length; outer++)
        {
            AudioClip clip = clips[outer];
            // Null entries are skipped in both passes, and the first non-null clip sets the
            // channel count, frequency and name of the result.
            if (clip == null)
                continue;

            if (referenceClip != null)   // Validate
            {
                // Any clip whose channel count or frequency differs from the reference aborts the
                // whole merge with null.
                if (referenceClip.channels != clip.channels ||
                    referenceClip.frequency != clip.frequency)
                {
                    Debug.LogError("AudioClipUtil.Combine() requires clips to have the sample number of channels and same frequency.");
                    return null;
                }
            }
            else
            {
                referenceClip = clip;
            }

            // Counts interleaved floats: a stereo clip of 4000 frames adds 8000.
            samples += clip.samples * clip.channels;
        }

        // Allocate memory for the sample data.
        float[] data = new float[samples];

        // Copy sample data for each clip into combined data array.
        samples = 0;
        for (int outer = 0; outer < clips.Length; outer++)
        {
            AudioClip clip = clips[outer];
            if (clip == null)
                continue;

            float[] source = new float[clip.samples * clip.channels];
            clip.GetData(source, 0);
            source.CopyTo(data, samples);
            samples += source.Length;
        }

        // Null is also returned when every clip is null or holds no samples.
        if (samples == 0)
            return null;

        // Create new clip from combined data.
        AudioClip combination = AudioClip.Create(referenceClip.name, samples / referenceClip.channels,
                                                 referenceClip.channels, referenceClip.frequency, false);
        combination.SetData(data, 0);
        return combination;
    }
    }
}
