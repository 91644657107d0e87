using UnityEngine;

namespace CommonComponent
{
    /// <summary> The settings of a sound, on its clip prefab: the clip, how loud, when and how it starts and ends. </summary>
    public class AudioComponent : MonoBehaviour
    {
        public AudioClip Clip;
        /// <summary>
        /// Also the volume a fade-in ends at.
        /// </summary>
        [Range(0f, 1f)] public float Volume = 1.0f;
        public float Pitch = 1.0f;
        public bool Loop = false;
        /// <summary> Seconds before the sound starts. </summary>
        public float Delay = 0.0f;
        public bool FadeInOnStartSound = false;
        public float FadeInTime = 0.0f;
        public float FadeOutTime = 0.0f;
        /// <summary> Start at the same relative place as the music playing now (to keep the tempo). </summary>
        public bool DynamicTempoSeek = false;
        /// <summary>
        /// The seek to the music's place runs only when DynamicTempoSeek is set and this is false.
        /// </summary>
        public bool StartFromBeginning = true;
        /// <summary> How many of this sound may play at once; the oldest stops for a new one. </summary>
        public int MaxInstances = 1;

        /// <summary>
        /// Not saved with the prefab; recounted from the playing sources just before each spawn.
        /// </summary>
        [System.NonSerialized] public int CurrentInstances = 0;
    }
}
