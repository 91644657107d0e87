using UnityEngine;
using UnityEngine.Audio;

namespace CommonComponent
{
    /// <summary>
    /// Base of the app's audio mixer manager: holds the mixer, whose exposed parameters are named
    /// "group name + post fix", and sets it up on Awake when one is assigned.
    /// </summary>
    public abstract class AudioMixerManager : MonoBehaviour
    {
        /// <summary>
        /// Suffixes of the mixer's exposed parameters, e.g. group "Music" has "Music_Volume" and
        /// "Music_Pitch".
        /// </summary>
        public const string VolumePostFix = "_Volume";
        public const string PitchPostFix = "_Pitch";

        [SerializeField]
        protected AudioMixer AudioMxr = null;

        /// <summary>
        /// Subclasses that override Awake should call base, or InitializeMixer never runs.
        /// </summary>
        protected virtual void Awake()
        {
            if (AudioMxr != null)
            {
                InitializeMixer();
            }
            else
            {
                Debug.LogWarning("[AudioMixerManager::Awake] No audio mixer is assigned, the mixer groups are not set up.");
            }
        }

        public abstract void InitializeMixer();

        public abstract void SetGlobalSoundVolume(float volume);

        public abstract void SetGlobalMusicVolume(float volume);

        public abstract AudioMixerGroup GetMixerGroup(string groupName);

        /// <summary>
        /// The group methods take the bare group name; the post fix is added to find the parameter.
        /// </summary>
        public abstract bool SetPitch(string groupName, float newPitch);

        public abstract bool SetVolume(string groupName, float newVolume);

        public abstract float GetPitch(string groupName);

        public abstract float GetVolume(string groupName);

        public abstract bool LerpPitch(string groupName, float newPitch, float lerpTime);

        public abstract bool LerpVolume(string groupName, float newVolume, float lerpTime);
    }
}
