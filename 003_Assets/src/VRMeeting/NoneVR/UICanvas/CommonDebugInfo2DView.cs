/*
 * Drives an on-screen debug panel made of groups of UI objects that a caller shows or hides, and
 * labels that it fills with frame rate, quality settings, temperature, camera count, screen size,
 * rotation sensitivity and texture memory text. Most values are pushed in by the caller. Target
 * frame rate, vSync, anti-aliasing and resolution are instead read from Unity's Application,
 * QualitySettings and Screen when the FPS group is shown. It also returns the text typed into its
 * two input fields, or an empty string when a field is not assigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class CommonDebugInfo2DView : MenuView
    {
        [SerializeField]
        private GameObject rootFpsObject;
        [SerializeField]
        private GameObject rootButtonLineObject;
        [SerializeField]
        private GameObject rotateSensitivityRootObject;
        [SerializeField]
        private GameObject nftRootObject;
        [SerializeField]
        private GameObject agoraRootObject;
        [SerializeField]
        private GameObject changeSceneRootObject;
        [SerializeField]
        private GameObject contentWindowTextureMemoryScrollRoot;
        [SerializeField]
        private GameObject contentWindowTextureMemoryScrollView;
        [SerializeField]
        private TextMeshProUGUI fpsText;
        [SerializeField]
        private TextMeshProUGUI targetFrameRateText;
        [SerializeField]
        private TextMeshProUGUI vSyncCountText;

        [SerializeField]
        private TextMeshProUGUI antialiasText;

        [SerializeField]
        private TextMeshProUGUI temperatureText;
        [SerializeField]
        private TextMeshProUGUI cameraCountText;

        [SerializeField]
        private TextMeshProUGUI screenResolutionText;

        [SerializeField]
        private TextMeshProUGUI sendLogButtonText;
        [SerializeField]
        private TextMeshProUGUI rotateSensitivyX;
        [SerializeField]
        private TextMeshProUGUI rotateSensitivyY;
        [SerializeField]
        private TextMeshProUGUI agoraInfoText;
        [SerializeField]
        private TMP_InputField videoVolumeInputField;
        [SerializeField]
        private TextMeshProUGUI deepFacialTrackingButtonText;
        [SerializeField]
        private TMP_InputField changeSceneInputField;
        [SerializeField]
        private TextMeshProUGUI sceneKeyText;
        [SerializeField]
        private TextMeshProUGUI contentWindowTextureMemoryText;

        /// <summary>
        /// The FPS, button and texture-memory roots follow value, while the rotate-sensitivity root
        /// and the two other optional roots are hidden whatever value is. Hiding also closes the
        /// texture-memory scroll view, but showing leaves it as it was, so it stays collapsed until
        /// it is opened on its own.
        /// </summary>
        public void SetRootsVisible(bool value)
        {
            SetFpsRootVisible(value);
            SetButtonRootVisible(value);
            SetRotateSensitivityRootVisible(false);
            SetNftRootVisible(false);
            SetAgoraRootVisible(false);
            SetChangeSceneRootVisible(value);
            SetContentWindowTextureMemoryScrollRootVisible(value);

            if (!value)
            {
                SetContentWindowTextureMemoryScrollViewVisible(false);
            }
        }

        /// <summary>
        /// Showing the group also re-reads target frame rate, vSync, anti-aliasing and screen size,
        /// so those labels are current each time it opens; hiding leaves them untouched. Needs
        /// rootFpsObject assigned.
        /// </summary>
        public void SetFpsRootVisible(bool value)
        {
            rootFpsObject.SetActive(value);

            if (value)
            {
                UpdateTargetFrameRateText();
                UpdateAntiAliasText();
                UpdateScreenResolutionText();
            }
        }

        /// <summary>
        /// Unlike the NFT and other optional roots, this root and the rotate-sensitivity root have
        /// no null check, so both objects must be assigned.
        /// </summary>
        public void SetButtonRootVisible(bool value)
        {
            rootButtonLineObject.SetActive(value);
        }

        public void SetRotateSensitivityRootVisible(bool value)
        {
            rotateSensitivityRootObject.SetActive(value);
        }

        public void SetNftRootVisible(bool value)
        {
            if (nftRootObject != null)
            {
                nftRootObject.SetActive(value);
            }
        }

        public void SetAgoraRootVisible(bool value)
        {
            if (agoraRootObject != null)
            {
                agoraRootObject.SetActive(value);
            }
        }

        public void SetChangeSceneRootVisible(bool value)
        {
            if (changeSceneRootObject == null)
            {
                return;
            }

            if (!value)
            {
                changeSceneRootObject.SetActive(false);
                return;
            }

            changeSceneRootObject.SetActive(false);
        }

        /// <summary>
        /// Both texture-memory setters ignore the call when their object is unassigned.
        /// </summary>
        public void SetContentWindowTextureMemoryScrollRootVisible(bool value)
        {
            if (contentWindowTextureMemoryScrollRoot == null)
            {
                return;
            }

            contentWindowTextureMemoryScrollRoot.SetActive(value);
        }

        public void SetContentWindowTextureMemoryScrollViewVisible(bool value)
        {
            if (contentWindowTextureMemoryScrollView == null)
            {
                return;
            }

            contentWindowTextureMemoryScrollView.SetActive(value);
        }

        /// <summary>
        /// FPS is supplied by the caller; for example, 60 shows as FPS:60.
        /// </summary>
        public void SetFpsInfo(int fps)
        {
            fpsText.text = "FPS:" + fps.ToString();
        }

        public void UpdateTargetFrameRateText()
        {
            // Application.targetFrameRate is -1 when no target is set, which shows as Target:-1.
            targetFrameRateText.text = "Target:" + Application.targetFrameRate.ToString();
            vSyncCountText.text = "vSync:" + QualitySettings.vSyncCount.ToString();
        }

        public void UpdateAntiAliasText()
        {
            antialiasText.text = "antiAlias:" + QualitySettings.antiAliasing.ToString();
        }
        public void UpdateTemperatureText(string value)
        {
            temperatureText.text = "temperature:" + value;
        }

        public void UpdateCameraCountText(string value)
        {
            cameraCountText.text = "Cam:" + value;
        }

        public void UpdateScreenResolutionText()
        {
            // Writes the current Screen size in pixels as width*height, for example 1920*1080.
            screenResolutionText.text = Screen.width.ToString() + "*" + Screen.height.ToString();
        }

        public void UpdateRotateSensitivityXValue(float value)
        {
            // H is the prefix for the horizontal (X) value and V for the vertical (Y) value; the
            // float uses default ToString formatting for the current culture.
            rotateSensitivyX.SetText("H:" + value.ToString());
        }

        public void UpdateRotateSensitivityYValue(float value)
        {
            rotateSensitivyY.SetText("V:" + value.ToString());
        }

        public void UpdateSendLogButtonText(string value)
        {
            if (sendLogButtonText != null)
            {
                sendLogButtonText.text = value;
            }
        }

        /// <summary>
        /// Returns the raw text without parsing it; an unassigned field yields an empty string,
        /// which callers must treat as no input.
        /// </summary>
        public string GetVideoInputFieldValue()
        {
            if (videoVolumeInputField != null)
            {
                return videoVolumeInputField.text;
            }
            return "";
        }

        public string GetChangeSceneInputFieldValue()
        {
            if (changeSceneInputField != null)
            {
                return changeSceneInputField.text;
            }
            return "";
        }

        public void UpdateDeepFacialTrackingButtonText(string value)
        {
            if (deepFacialTrackingButtonText != null)
            {
                deepFacialTrackingButtonText.text = value;
            }
        }

        /// <summary>
        /// Uses activeSelf, so this reports the view's own flag and can be true while its scroll
        /// root is hidden.
        /// </summary>
        public bool IsContentWindowTextureMemoryScrollViewVisible()
        {
            return contentWindowTextureMemoryScrollView != null && contentWindowTextureMemoryScrollView.activeSelf;
        }

        public void UpdateContentWindowTextureMemoryText(string value)
        {
            if (contentWindowTextureMemoryText != null)
            {
                contentWindowTextureMemoryText.text = value;
            }
        }

        public void UpdateAgoraInfo()
        {
        }

        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
