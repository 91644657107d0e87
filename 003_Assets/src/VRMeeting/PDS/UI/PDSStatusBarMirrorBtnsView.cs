using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// The buttons of a status bar that open and close the mirror (presenter) window of the content window,
    /// and the presentation note button.
    /// </summary>
    public class PDSStatusBarMirrorBtnsView : MonoBehaviour
    {
        [SerializeField]
        private GameObject openMirrorWindowBtn = null;
        [SerializeField]
        private GameObject closeMirrorWindowBtn = null;
        [SerializeField]
        private GameObject presentationWindowBtn = null;
        [SerializeField]
        private TextMeshProUGUI openMirrorWindowBtnHintText = null;
        [SerializeField]
        private TextMeshProUGUI closeMirrorWindowBtnHintText = null;

        /// <summary>
        /// Reflects the last Switch call, not the state of any mirror window.
        /// </summary>
        public bool IsMirrorWindowOpened { get; private set; }

        public void SwitchToOpenMirrorWindowBtn()
        {
            IsMirrorWindowOpened = false;
            SetActive(openMirrorWindowBtn, true);
            SetActive(closeMirrorWindowBtn, false);
        }

        public void SwitchToCloseMirrorWindowBtn()
        {
            IsMirrorWindowOpened = true;
            SetActive(openMirrorWindowBtn, false);
            SetActive(closeMirrorWindowBtn, true);
        }

        public void ShowPresentationWindowBtn(bool inShow)
        {
            SetActive(presentationWindowBtn, inShow);
        }

        /// <summary>
        /// Reads the language currently set in LanguageManager. Hint texts that are not assigned
        /// are skipped.
        /// </summary>
        public void SetupL10nHintTexts()
        {
            if (null != openMirrorWindowBtnHintText)
            {
                openMirrorWindowBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PresenterWindow_Open_BtnHint");
            }
            if (null != closeMirrorWindowBtnHintText)
            {
                closeMirrorWindowBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PresenterWindow_Close_BtnHint");
            }
        }

        /// <summary> Removes the mirror buttons (windows that have no mirror window). </summary>
        public void RemoveMirrorBtns()
        {
            // The fields are nulled through ref. Later Switch and Show calls then find null and do
            // nothing, instead of touching destroyed objects.
            DestroyBtn(ref openMirrorWindowBtn);
            DestroyBtn(ref closeMirrorWindowBtn);
            DestroyBtn(ref presentationWindowBtn);
        }

        private static void SetActive(GameObject inBtn, bool inActive)
        {
            // Null buttons, including those removed by RemoveMirrorBtns, are ignored. SetActive is
            // called only when the state actually changes.
            if (null != inBtn && inBtn.activeSelf != inActive)
            {
                inBtn.SetActive(inActive);
            }
        }

        private static void DestroyBtn(ref GameObject inBtn)
        {
            if (null != inBtn)
            {
                // Unity's Destroy takes effect at the end of the frame, while the field is cleared
                // at once.
                Destroy(inBtn);
                inBtn = null;
            }
        }
    }
}
