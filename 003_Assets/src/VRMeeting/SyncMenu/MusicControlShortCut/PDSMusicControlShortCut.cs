using UnityEngine;

namespace VRMeeting.SyncMenu.MusicControlShortCut
{
    /// <summary>
    /// The music control shortcut of the sync menu; it shows only where the sync menu function settings
    /// allow it (the personal space).
    /// </summary>
    public class PDSMusicControlShortCut : MonoBehaviour
    {
        public static bool ShowMusicControl = false;

        [SerializeField]
        private GameObject musicControlRoot = null;

        private bool lastShowState = false;

        private void OnEnable()
        {
            ApplyShowState();
        }

        /// <summary>
        /// The static flag raises no event, so each enabled instance polls it every frame and
        /// applies it when it changes.
        /// </summary>
        private void Update()
        {
            if (lastShowState != ShowMusicControl)
            {
                ApplyShowState();
            }
        }

        private void ApplyShowState()
        {
            lastShowState = ShowMusicControl;
            if (null != musicControlRoot)
            {
                musicControlRoot.SetActive(ShowMusicControl);
            }
        }
    }
}
