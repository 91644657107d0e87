/*
 * Displays a captured image on a note with delete, share and upload controls. Awake makes one copy
 * of the source material, gives it to the RawImage and hides the button row. RenderTexture2D then
 * writes each captured texture into that copy, and OnDestroy clears and destroys it. The share
 * button switches between two child objects, an active state and a limit state, and ChangeLanguage
 * sets the hint and warning texts.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using TMPro;
using VRMeeting.Table;
using CommonComponent;

namespace VRMeeting.Menu
{
    public class ScreenCaptureNoteView : NoteView
    {
        [SerializeField]
        private RawImage rawImage = default;
        [SerializeField]
        private Material renderMaterialSource = default;

        [SerializeField]
        private GameObject loadingCircle = default;

        [SerializeField]
        private GameObject buttonRoot = default;
        [SerializeField]
        private GameObject shareButtonActiveState = default;
        [SerializeField]
        private GameObject shareButtonLimitState = default;

        [SerializeField]
        private TextMeshProUGUI deleteHintText = default;
        [SerializeField]
        private TextMeshProUGUI shareHintText = default;
        [SerializeField]
        private TextMeshProUGUI uploadHintText = default;

        [SerializeField]
        private TextMeshProUGUI overContentWindowLimitMessageText = default;

        private const string deleteBtnHintKey = "STRING_BtnHint_ImageDelete";
        private const string shareBtnHintKey = "STRING_BtnHint_ImageShare";
        private const string uploadBtnHintKey = "STRING_BtnHint_ImageUpload";

        private const string overLimitWarningMsgKey = "STRING_ContentWin_NumberLimit_Warning_Msg";

        /// <summary>
        /// Copy owned by this view, so changing its mainTexture leaves renderMaterialSource and
        /// other views untouched. It is created in Awake and destroyed in OnDestroy.
        /// </summary>
        private Material cloneMaterial;

        #region Properties
        public Texture2D RenderTexture2D
        {
            // Write-only. A texture set before Awake has made the copy is dropped with an error
            // log instead of being kept for later.
            set
            {
                if (cloneMaterial != null)
                {
                    cloneMaterial.mainTexture = value;
                }
                else
                {
                    Debug.LogError("[ScreenCaptureNoteView:cloneMaterial] cloneMaterial is null");
                }
            }
        }
        #endregion

        void Awake()
        {
            // The copy is made only if none exists yet, so there is at most one per view.
            if (cloneMaterial == null)
            {
                cloneMaterial = Instantiate(renderMaterialSource);
                cloneMaterial.name = "DisplayScreenInstance";
                rawImage.material = cloneMaterial;
            }
            // The buttons start hidden, and callers show them with ShowButtons once they are
            // needed.
            HideButtons();
        }

        void OnDestroy()
        {
            if (cloneMaterial != null)
            {
                // Only the material reference is cleared. The texture itself is not destroyed
                // here, so freeing it is left to whoever supplied it.
                cloneMaterial.mainTexture = null;
                Destroy(cloneMaterial);
                cloneMaterial = null;
            }
        }

        #region Language function
        public void ChangeLanguage()
        {
            deleteHintText.text = LanguageManager.Instance.GetTextValue(deleteBtnHintKey);
            shareHintText.text = LanguageManager.Instance.GetTextValue(shareBtnHintKey);
            uploadHintText.text = LanguageManager.Instance.GetTextValue(uploadBtnHintKey);
            overContentWindowLimitMessageText.text = LanguageManager.Instance.GetTextValue(overLimitWarningMsgKey);
        }
        #endregion

        /// <summary>
        /// Only turns the loading circle on; nothing in this class turns it off again.
        /// </summary>
        public void ShowLoadingCircle()
        {
            loadingCircle.SetActive(true);
        }

        public void ShowButtons()
        {
            buttonRoot.SetActive(true);
        }

        public void HideButtons()
        {
            buttonRoot.SetActive(false);
        }

        /// <summary>
        /// The activity checks make repeated calls do nothing. Afterwards only the limit state
        /// object is active.
        /// </summary>
        public void SetShareButtonLimitState()
        {
            if (shareButtonActiveState.activeSelf)
            {
                shareButtonActiveState.SetActive(false);
            }
            if (!shareButtonLimitState.activeSelf)
            {
                shareButtonLimitState.SetActive(true);
            }
        }

        /// <summary>
        /// Mirror of SetShareButtonLimitState: afterwards only the active state object is active.
        /// </summary>
        public void SetShareButtonActiveState()
        {
            if (shareButtonLimitState.activeSelf)
            {
                shareButtonLimitState.SetActive(false);
            }
            if (!shareButtonActiveState.activeSelf)
            {
                shareButtonActiveState.SetActive(true);
            }
        }
    }
}
