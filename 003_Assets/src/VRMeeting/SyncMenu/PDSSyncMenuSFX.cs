/*
 * Holds a pool of audio sources for sync menu sound effects and hands them out in rotation through
 * Source; the first instance to wake becomes the static Instance.
 */
using UnityEngine;

namespace VRMeeting.SyncMenu
{
    public class PDSSyncMenuSFX : MonoBehaviour
    {
        public static PDSSyncMenuSFX Instance;

        private int _sources;
        /// <summary>
        /// Each read advances and wraps the index before returning it: with three sources, reads
        /// give 1, 2, 0, 1 and so on.
        /// </summary>
        public int sources
        {
            get
            {
                _sources++;
                if (_sources == audioSources.Length)
                {
                    _sources = 0;
                }
                return _sources;
            }

            set
            {

            }
        }

        public AudioSource[] audioSources;
        public AudioSource Source
        {
            get
            {
                return audioSources[sources];
            }
        }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }
    }
}
