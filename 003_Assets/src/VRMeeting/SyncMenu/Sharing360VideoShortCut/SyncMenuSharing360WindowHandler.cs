using System;
using System.Collections.Generic;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.SyncMenu.Sharing360VideoShortCut
{
    /// <summary>
    /// Lets the user go back into one of the shared windows that play in 360 mode (360 images and videos):
    /// previous / next pick the window, join enters its 360 mode.
    /// </summary>
    public class SyncMenuSharing360WindowHandler : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI indexText;
        [SerializeField] private GameObject prevBtnRoot;
        [SerializeField] private GameObject nextBtnRoot;

        private readonly List<PDSUiStackObj> windows = new List<PDSUiStackObj>();
        private int curIndex = 0;

        /// <summary>
        /// Points back to the first window. The caller does this on the first reply after enabling.
        /// </summary>
        public void InitIndex()
        {
            curIndex = 0;
        }

        public void Set360ModeWindows(List<PDSUiStackObj> inWindows)
        {
            windows.Clear();
            if (null != inWindows)
            {
                windows.AddRange(inWindows);
            }
            // Keeps the current selection when the list changes, clamped into range. For example,
            // index 4 with a new list of 3 becomes 2. An empty list gives 0.
            curIndex = (windows.Count == 0) ? 0 : Mathf.Clamp(curIndex, 0, windows.Count - 1);
        }

        public void ShowCurWindowInfo()
        {
            // Previous and next are shown only when there are at least two windows to step
            // between.
            bool hasMany = windows.Count > 1;
            if (null != prevBtnRoot)
            {
                prevBtnRoot.SetActive(hasMany);
            }
            if (null != nextBtnRoot)
            {
                nextBtnRoot.SetActive(hasMany);
            }
            if (null != indexText)
            {
                // Shown one-based, so index 0 of 3 windows reads "1/3". An empty list shows
                // nothing.
                indexText.text = (windows.Count == 0) ? string.Empty : (curIndex + 1) + "/" + windows.Count;
            }

            PDSUiStackObj curWindow = GetCurWindow();
            if (null == title || null == curWindow || null == curWindow.MyPublishedContentWindowData)
            {
                return;
            }
            string ownerName = curWindow.MyPublishedContentWindowData.ownerName;
            string titleWithArg = LanguageManager.Instance.GetTextValue("STRING_Hint_360VideoSharing");
            // Only FormatException is caught. The raw translated string is shown when its
            // placeholders do not match.
            try
            {
                title.text = string.Format(titleWithArg, ownerName);
            }
            catch (FormatException)
            {
                Debug.Log("[SyncMenuSharing360WindowHandler][ShowCurWindowInfo] format error");
                title.text = titleWithArg;
            }
        }

        public void OnPrevBtnClicked()
        {
            if (windows.Count == 0)
            {
                return;
            }
            // Adding Count keeps the result non-negative. From index 0 with 3 windows, (0 - 1 + 3)
            // % 3 = 2, which is the last window.
            curIndex = (curIndex - 1 + windows.Count) % windows.Count;
            ShowCurWindowInfo();
        }

        public void OnNextBtnClicked()
        {
            if (windows.Count == 0)
            {
                return;
            }
            // Wraps past the end. From index 2 with 3 windows, (2 + 1) % 3 = 0.
            curIndex = (curIndex + 1) % windows.Count;
            ShowCurWindowInfo();
        }

        public void OnJoinBtnClicked()
        {
            PDSUiStackObj curWindow = GetCurWindow();
            if (null == curWindow)
            {
                Debug.LogError("[SyncMenuSharing360WindowHandler][OnJoinBtnClicked] No 360 window");
                return;
            }

            // Pictures are tried first. A window that is neither a picture nor a movie does
            // nothing when joined.
            PDSContentWindowPicMenuController picWindow = curWindow as PDSContentWindowPicMenuController;
            if (null != picWindow)
            {
                picWindow.ShowImageOnSphere();
                return;
            }

            PDSContentWindowMovMenuController movWindow = curWindow as PDSContentWindowMovMenuController;
            if (null != movWindow)
            {
                movWindow.On360ModeClick();
            }
        }

        private PDSUiStackObj GetCurWindow()
        {
            // Returns null for an empty list or an out-of-range index rather than throwing.
            if (windows.Count == 0 || curIndex < 0 || curIndex >= windows.Count)
            {
                return null;
            }
            return windows[curIndex];
        }
    }
}
