/*
 * Each frame, shows or hides a volume label according to the debug manager's ShowDebugInformation
 * flag. While the label is shown, it displays the big-screen player's volume rounded to a whole
 * number, or 0 when no such player exists.
 */
using CommonComponent;
using JalveVik;
using UnityEngine;
using UnityEngine.UI;


namespace VRMeeting.Menu
{
    /// <summary>
    ///     顯示音量的介面view.
    /// </summary>
    public class MovieVolumeView : MenuView
    {
        [SerializeField]
        private TMPro.TMP_Text volumeTexts;

        private void Update()
        {
            volumeTexts.gameObject.SetActive(VRMeetingDebugManager.instance.ShowDebugInformation);
            if (VRMeetingDebugManager.instance.ShowDebugInformation)
            {
                var _movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
                float _volume = (_movieTexture != null) ? _movieTexture.GetVolume() : 0.0f;
                volumeTexts.text = Mathf.Round(_volume).ToString();
            }
        }
    }
}
