using BRARIBEX.UnityPlugin.Vive3DSP;
using UnityEngine;

namespace CommonComponent
{
    /// <summary> The audio component sync of a sound played through the Vive 3D spatial audio source. </summary>
    public class AudioComponentVive3DSync : AudioComponentSync
    {
        protected override AudioSource Source
        {
            get
            {
                Vive3DSPAudioSource spatialSource = GetComponent<Vive3DSPAudioSource>();
                // Falls back to a plain AudioSource on this object when no Vive 3D source is
                // attached.
                return spatialSource != null ? spatialSource.audioSource : GetComponent<AudioSource>();
            }
        }
    }
}
