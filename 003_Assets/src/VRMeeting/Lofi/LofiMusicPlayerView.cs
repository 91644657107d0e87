using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Lofi
{
    // Play / pause buttons, volume slider, mute icon and loading mark of the lo-fi music player.
    public class LofiMusicPlayerView : MonoBehaviour
    {
        [SerializeField] private GameObject playButton = null;
        [SerializeField] private GameObject pauseButton = null;
        [SerializeField] private GameObject loadingMark = null;
        [SerializeField] private GameObject muteIcon = null;
        [SerializeField] private GameObject unmuteIcon = null;
        [SerializeField] private Slider volumeSlider = null;

        private float audioVolume = 0f;

        // Shows the play button when the music is paused, the pause button when it plays.
        public void SetPlayPause(bool showPlay)
        {
            // Showing either button means the loading state is over, so the loading mark is always
            // cleared here.
            SetActive(playButton, showPlay);
            SetActive(pauseButton, !showPlay);
            SetIsLoading(false);
        }

        public void SetIsLoading(bool isLoading)
        {
            SetActive(loadingMark, isLoading);
        }

        public void SetAudioVolume(float volume)
        {
            audioVolume = volume;
            if (volumeSlider != null)
            {
                volumeSlider.SetValueWithoutNotify(volume);
            }
            // The cast truncates, so any volume below 1 (for example 0.7) shows the mute icon.
            SetMute((int)volume == 0);
        }

        public float GetAudioVolume()
        {
            // The slider wins when assigned; without one the last value passed to SetAudioVolume
            // is returned.
            return volumeSlider != null ? volumeSlider.value : audioVolume;
        }

        public void SetMute(bool isMute)
        {
            SetActive(muteIcon, isMute);
            SetActive(unmuteIcon, !isMute);
        }

        private static void SetActive(GameObject go, bool active)
        {
            // Null objects are skipped, and SetActive is called only when the state actually
            // changes.
            if (go != null && go.activeSelf != active)
            {
                go.SetActive(active);
            }
        }
    }
}
