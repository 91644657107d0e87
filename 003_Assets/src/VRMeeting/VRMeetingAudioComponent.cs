using CommonComponent;
using UnityEngine;

namespace VRMeeting
{
    // A sound of the app's audio sets: its clip resource is loaded and released by the audio loader.
    public class VRMeetingAudioComponent : AudioComponent
    {
        [SerializeField]
        private AudioClipResource audioClipResource = new AudioClipResource();

        public AudioClipResource AudioClipResource
        {
            get
            {
                // Recreated on demand, so callers never get null even if the serialized field was
                // cleared.
                if (audioClipResource == null)
                {
                    audioClipResource = new AudioClipResource();
                }
                return audioClipResource;
            }
        }
    }
}
