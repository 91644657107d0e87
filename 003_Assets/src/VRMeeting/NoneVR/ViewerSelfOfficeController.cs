using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NoneVR
{
    // The user's own office item of the viewer login page; clicking it enters the self office.
    public class ViewerSelfOfficeController : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private Toggle itemToggle;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private string titleTextKey = "";
        [SerializeField] private RectTransform itemRoot;
        [SerializeField] private Vector2 portraitPosition = Vector2.zero;
        [SerializeField] private Vector2 landscapePosition = Vector2.zero;

        public Action clickCallback;

        public void SetUiVisible(bool value)
        {
            // Only calls SetActive when the state actually changes.
            if (uiRoot != null && uiRoot.activeSelf != value)
            {
                uiRoot.SetActive(value);
            }
        }

        public void OnSelfOfficeClick()
        {
            Debug.Log("[ViewerSelfOfficeController::OnSelfOfficeClick]");
            clickCallback?.Invoke();
        }

        public void ResetItemsDisplayMode()
        {
            if (itemToggle != null)
            {
                // Clears the selection without firing the toggle's onValueChanged, so resetting
                // does not count as a click.
                itemToggle.SetIsOnWithoutNotify(false);
            }
        }

        public void HandleUiOrientationChange()
        {
            if (itemRoot == null)
            {
                return;
            }
            // Any orientation other than Portrait uses the landscape position.
            bool isPortrait = VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait;
            itemRoot.anchoredPosition = isPortrait ? portraitPosition : landscapePosition;
        }

        public void OnLanguageChange()
        {
            // An empty key leaves the title as set in the scene.
            if (titleText != null && !string.IsNullOrEmpty(titleTextKey))
            {
                titleText.text = LanguageManager.Instance.GetTextValue(titleTextKey);
            }
        }
    }
}
