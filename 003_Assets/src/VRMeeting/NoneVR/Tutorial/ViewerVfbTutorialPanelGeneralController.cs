using System;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.NoneVR.Tutorial
{
    /// <summary>
    /// The dialog of the viewer tutorial: title, message, "n / total" hint, confirm and cancel (skip) buttons,
    /// and the arrow of its background that points at the taught button.
    /// </summary>
    public class ViewerVfbTutorialPanelGeneralController : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot = null;
        [SerializeField] private TMP_Text titleText = null;
        [SerializeField] private TMP_Text messageText = null;
        [SerializeField] private TMP_Text seriesInfoText = null;
        [SerializeField] private TMP_Text confirmButtonText = null;
        [SerializeField] private TMP_Text cancelButtonText = null;
        [SerializeField] private GameObject titleRoot = null;
        [SerializeField] private GameObject contentImageRoot = null;
        [SerializeField] private GameObject seriesInfoRoot = null;
        [SerializeField] private GameObject cancelButtonRoot = null;
        // One arrow object per ViewerPanelArrowAnchor value (index = the enum value); None shows no arrow.
        [SerializeField] private GameObject[] backgroundArrows = new GameObject[0];

        private Action confirmCallback;
        private Action cancelCallback;
        private string confirmButtonKey = string.Empty;
        private string cancelButtonKey = string.Empty;

        private GameObject Root
        {
            // Falls back to this component's own object when no separate root is assigned.
            get { return null != uiRoot ? uiRoot : gameObject; }
        }

        public void SetUiVisible(bool visible)
        {
            // Skips SetActive when the state already matches.
            if (Root.activeSelf != visible)
            {
                Root.SetActive(visible);
            }
        }

        public bool IsUiVisible
        {
            // Reads activeInHierarchy, so this is false after SetUiVisible(true) whenever a parent
            // is inactive.
            get { return Root.activeInHierarchy; }
        }

        public void SetParentTransform(Transform parent)
        {
            // A null parent leaves the panel where it is, with its current pose.
            if (null == parent)
            {
                return;
            }
            // worldPositionStays is false, and the local pose is then reset, so the panel sits
            // exactly on the spawn point at unit scale, whatever its earlier parent was.
            transform.SetParent(parent, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public void SetContentTitle(string title)
        {
            SetText(titleText, title);
        }

        public void SetContentMessage(string message)
        {
            SetText(messageText, message);
        }

        // The button texts are localization keys.
        public void SetConfirmButtonText(string key)
        {
            // Kept so OnLanguageChange can translate it again.
            confirmButtonKey = key;
            SetText(confirmButtonText, LanguageManager.Instance.GetTextValue(key));
        }

        public void SetCancelButtonText(string key)
        {
            cancelButtonKey = key;
            SetText(cancelButtonText, LanguageManager.Instance.GetTextValue(key));
        }

        public void SetSeriesInfoValue(int current, int total)
        {
            // For example, (2, 3) shows "2 / 3". No range check is made.
            SetText(seriesInfoText, current + " / " + total);
        }

        public void SetPanelItemVisible(bool isTitleVisible, bool isContentImageVisible, bool isSeriesInfoVisible, bool isCancelButtonVisible)
        {
            SetActive(titleRoot, isTitleVisible);
            SetActive(contentImageRoot, isContentImageVisible);
            SetActive(seriesInfoRoot, isSeriesInfoVisible);
            SetActive(cancelButtonRoot, isCancelButtonVisible);
        }

        public void SetBackgroundImageArrow(ViewerPanelArrowAnchor anchor)
        {
            for (int i = 0; i < backgroundArrows.Length; i++)
            {
                // None hides every arrow. An enum value past the end of the array also leaves
                // every arrow hidden.
                SetActive(backgroundArrows[i], anchor != ViewerPanelArrowAnchor.None && i == (int)anchor);
            }
        }

        public void SetConfirmCancelCallback(Action onConfirm, Action onCancel = null)
        {
            // Both callbacks are replaced on each call. A null cancel clears the handler left by
            // an earlier lesson.
            confirmCallback = onConfirm;
            cancelCallback = onCancel;
        }

        public void OnConfirmButtonClick()
        {
            if (null != confirmCallback)
            {
                confirmCallback();
            }
        }

        public void OnCancelButtonClick()
        {
            if (null != cancelCallback)
            {
                cancelCallback();
            }
        }

        /// <summary>
        /// Only the button texts are translated again. Title and message arrive already translated
        /// and keep their old language.
        /// </summary>
        public void OnLanguageChange()
        {
            if (!string.IsNullOrEmpty(confirmButtonKey))
            {
                SetConfirmButtonText(confirmButtonKey);
            }
            if (!string.IsNullOrEmpty(cancelButtonKey))
            {
                SetCancelButtonText(cancelButtonKey);
            }
        }

        private static void SetText(TMP_Text target, string text)
        {
            if (null != target)
            {
                target.text = text;
            }
        }

        private static void SetActive(GameObject obj, bool active)
        {
            // Null objects are ignored, so unassigned items are skipped.
            if (null != obj && obj.activeSelf != active)
            {
                obj.SetActive(active);
            }
        }
    }
}
