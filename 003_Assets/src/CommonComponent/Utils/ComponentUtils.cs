using UnityEngine;

namespace CommonComponent.Utils
{
    /// <summary> Helpers to copy component settings. </summary>
    public static class ComponentUtils
    {
        /// <summary>
        /// Copies the playing settings (3D sound, volume, effects) of one audio source to another, not its clip.
        /// With excludeOutputMixerGroup the target keeps its own mixer group.
        /// </summary>
        public static void CopyAudioSource(AudioSource from, AudioSource to, bool excludeOutputMixerGroup)
        {
            // If either source is null, nothing is copied.
            if (from == null || to == null)
            {
                return;
            }
            // Set excludeOutputMixerGroup when the target must keep routing through its own mixer
            // group, for example a separate volume group.
            if (!excludeOutputMixerGroup)
            {
                to.outputAudioMixerGroup = from.outputAudioMixerGroup;
            }
            // Besides the clip, loop, playOnAwake and the custom rolloff curves are not copied
            // either. The playing state of the target does not change.
            to.volume = from.volume;
            to.pitch = from.pitch;
            to.mute = from.mute;
            to.bypassEffects = from.bypassEffects;
            to.bypassListenerEffects = from.bypassListenerEffects;
            to.bypassReverbZones = from.bypassReverbZones;
            to.spatialize = from.spatialize;
            to.spatializePostEffects = from.spatializePostEffects;
            to.spatialBlend = from.spatialBlend;
            to.panStereo = from.panStereo;
            to.reverbZoneMix = from.reverbZoneMix;
            to.dopplerLevel = from.dopplerLevel;
            to.spread = from.spread;
            to.priority = from.priority;
            to.minDistance = from.minDistance;
            to.maxDistance = from.maxDistance;
            to.rolloffMode = from.rolloffMode;
            to.velocityUpdateMode = from.velocityUpdateMode;
            to.ignoreListenerVolume = from.ignoreListenerVolume;
            to.ignoreListenerPause = from.ignoreListenerPause;
        }
    }
}
