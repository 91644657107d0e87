// Stand-in for the BRARIBEX.UnityPlugin 3D audio SDK (Vive3DSP): the spatial source wraps the object's AudioSource.
using UnityEngine;

namespace BRARIBEX.UnityPlugin.Vive3DSP
{
    public enum AudioSpatializer { Default, Resonance, ViveCustomized }

    /// <summary>Project-wide choice of spatializer.</summary>
    public class AudioSpatializerSetting : ScriptableObject
    {
        public AudioSpatializer CurrentSpatializer = AudioSpatializer.Default;
    }

    /// <summary>Spatial audio source; playback goes to the AudioSource on the same object.</summary>
    public class Vive3DSPAudioSource : MonoBehaviour
    {
        private AudioSource source;

        public AudioSource audioSource
        {
            get
            {
                if (source == null)
                {
                    source = GetComponent<AudioSource>();
                    if (source == null) source = gameObject.AddComponent<AudioSource>();
                }
                return source;
            }
        }

        public void Play() { audioSource.Play(); }
        public void Stop() { audioSource.Stop(); }
        public void Pause() { audioSource.Pause(); }
    }
}
