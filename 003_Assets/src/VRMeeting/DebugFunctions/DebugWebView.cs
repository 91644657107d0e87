/*
 * Debug panel behaviour that resets stored bookmarks and the lo-fi playlist and flips three static
 * switches: the default web search page, the lo-fi music source and forced 360 video. Each toggle
 * inverts its static flag, logs the new value and rewrites its TextMeshPro label. Awake writes all
 * three labels once so they match the flags at start-up. Because the flags are static, a label
 * reflects a change made elsewhere only when a toggle or Awake runs again.
 */
using TMPro;
using UnityEngine;
using SelteRen;
using VRMeeting.Lofi.PlayList;

namespace VRMeeting.DebugFunctions
{
    public class DebugWebView : MonoBehaviour
    {
        /// <summary>
        /// All three labels must be assigned in the inspector, because the update methods write to
        /// them without a null check.
        /// </summary>
        [SerializeField] private TextMeshPro musicTypeButtonText;
        [SerializeField] private TextMeshPro defaultSearchText;
        [SerializeField] private TextMeshPro force360VideoText;

        public void Awake()
        {
            UpdateLofiMusicTypeText();
            UpdateDefaultSearchText();
            UpdateForce360VideoText();
        }

        public void ResetBookmarks()
        {
            // The reset calls are skipped silently when the singleton instance is absent.
            if (VRMeetingWebViewBookmarkManager.instance != null)
            {
                VRMeetingWebViewBookmarkManager.instance.ResetAllBookmarks();
            }
        }

        public void ResetPlaylist() 
        {
            if (VRMeeting.Lofi.LofiMusicPlayerDataCenter.instance != null)
            {
                VRMeeting.Lofi.LofiMusicPlayerDataCenter.instance.ResetPlaylist();
            }
        }

        public void ChangeWebViewDefaultPage()
        {
            // Toggles rather than sets, so two calls restore the original value.
            WebViewSettings.ForceUseDefaultBaidu = !WebViewSettings.ForceUseDefaultBaidu;
            Debug.Log($"DebugWebView ChangeWebViewDefaultPage -- ForceUseDefaultBaidu: {WebViewSettings.ForceUseDefaultBaidu}");
            
            UpdateDefaultSearchText();
        }

        public void ChangeLofiMusicType()
        {
            VRMeeting.Lofi.LofiMusicPlayerDataCenter.ForceUseAzure = !VRMeeting.Lofi.LofiMusicPlayerDataCenter.ForceUseAzure;
            Debug.Log($"DebugWebView ChangeLofiMusicType -- ForceUseAzure: {VRMeeting.Lofi.LofiMusicPlayerDataCenter.ForceUseAzure}");

            UpdateLofiMusicTypeText();
        }

        public void ChangeForce360Video()
        {
            VRMeeting.PDS.UI.ContentWindow.PDSContentWindowMovMenuController.Force360Video = !VRMeeting.PDS.UI.ContentWindow.PDSContentWindowMovMenuController.Force360Video;
            Debug.Log($"DebugWebView ChangeForce360Video -- Force360Video: {VRMeeting.PDS.UI.ContentWindow.PDSContentWindowMovMenuController.Force360Video}");

            UpdateForce360VideoText();
        }

        /// <summary>
        /// Picks the label from the current flag: true shows Azure, false shows YouTube.
        /// </summary>
        private void UpdateLofiMusicTypeText()
        {
            if (VRMeeting.Lofi.LofiMusicPlayerDataCenter.ForceUseAzure)
            {
                musicTypeButtonText.text = $"Lofi musicType\n - Azure";
            }
            else
            {
                musicTypeButtonText.text = $"Lofi musicType\n - YouTube";
            }
        }

        private void UpdateDefaultSearchText()
        {
            if (WebViewSettings.ForceUseDefaultBaidu)
            {
                defaultSearchText.text = $"default search\n - baidu";
            }
            else
            {
                defaultSearchText.text = $"default search\n - google";
            }
        }

        private void UpdateForce360VideoText()
        {
            // True shows "true" and false shows "false", mirroring the static flag.
            if (VRMeeting.PDS.UI.ContentWindow.PDSContentWindowMovMenuController.Force360Video)
            {
                force360VideoText.text = $"Force360Video\n - true";
            }
            else
            {
                force360VideoText.text = $"Force360Video\n - false";
            }
        }


        public void StartStopXBoxRecording()
        {
            
        }

    }

}
