using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NoneVR
{
    // The user's own picture and name on the viewer login page; clicking it opens the options menu.
    public class ViewerSelfieController : MonoBehaviour
    {
        [SerializeField] private RawImage selfieImage;
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI hintText;
        [SerializeField] private string hintTextKey = "";
        [SerializeField] private RectTransform selfieRoot;
        [SerializeField] private Vector2 portraitPosition = Vector2.zero;
        [SerializeField] private Vector2 landscapePosition = Vector2.zero;

        public Action callback;

        private Texture selfieTexture;
        private string displayName = "";

        /// <summary>
        /// Texture and name are kept so RefreshSelfie can reapply them later. A null name is stored
        /// as empty.
        /// </summary>
        public void SetSelfie(Texture texture, string name)
        {
            selfieTexture = texture;
            displayName = name ?? "";
            RefreshSelfie();
        }

        public void RefreshSelfie()
        {
            if (selfieImage != null)
            {
                selfieImage.texture = selfieTexture;
                // With no texture the image is hidden instead of drawing an empty rectangle.
                selfieImage.enabled = selfieTexture != null;
            }

            if (nameText != null)
                nameText.text = displayName;
        }

        public void OnItemClick()
        {
            callback?.Invoke();
        }

        public void OnLanguageChange()
        {
            // An empty key leaves the hint as set in the scene.
            if (hintText != null && !string.IsNullOrEmpty(hintTextKey))
                hintText.text = LanguageManager.Instance.GetTextValue(hintTextKey);
        }

        public void HandleUiOrientationChange()
        {
            if (selfieRoot == null)
                return;

            // Any orientation other than Portrait uses the landscape position.
            bool isPortrait = VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait;
            selfieRoot.anchoredPosition = isPortrait ? portraitPosition : landscapePosition;
        }
    }
}
