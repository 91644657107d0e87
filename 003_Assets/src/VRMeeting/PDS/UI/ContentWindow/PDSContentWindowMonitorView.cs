/*
 * Drives one monitor tile in a content window. It shows a RenderTexture in a RawImage, sets the
 * fitter's aspect ratio, toggles an overlay panel, and moves a share button between enabled,
 * disabled, pressed and released states. The nested helper holds four TextMeshPro labels, each
 * paired with a localization key. Init localizes all four labels, while SetText writes one key
 * into one chosen label, which lets the button state methods swap a label's text. Most methods
 * skip unassigned references, but SetRawTexture and GetMaterial require rawImage to be set.
 */
using UnityEngine;
using TMPro;
using SmartLocalization;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowMonitorView : MonoBehaviour
    {
        /// <summary>
        /// Serializable so that its labels and keys can be set in the Inspector on the monitor
        /// view.
        /// </summary>
        [System.Serializable]
        public class curveUITextBtnInteractable
        {
            public TextMeshProUGUI normalTextMeshProUGUI;
            public string normalText;

            public TextMeshProUGUI hoveredTextMeshProUGUI;
            public string hoveredText;

            public TextMeshProUGUI clickedTextMeshProUGUI;
            public string clickedText;

            public TextMeshProUGUI disableTextMeshProUGUI;
            public string disableText;

            /// <summary>
            /// Fills each label with the localized text of its own key; labels left unassigned are
            /// skipped.
            /// </summary>
            public void Init()
            {
                if (normalTextMeshProUGUI != null)
                {
                    normalTextMeshProUGUI.text = LanguageManager.Instance.GetTextValue(normalText);
                }
                if (hoveredTextMeshProUGUI != null)
                {
                    hoveredTextMeshProUGUI.text = LanguageManager.Instance.GetTextValue(hoveredText);
                }
                if (clickedTextMeshProUGUI != null)
                {
                    clickedTextMeshProUGUI.text = LanguageManager.Instance.GetTextValue(clickedText);
                }
                if (disableTextMeshProUGUI != null)
                {
                    disableTextMeshProUGUI.text = LanguageManager.Instance.GetTextValue(disableText);
                }
            }

            /// <summary>
            /// Looks up textKey through LanguageManager and writes the result into the given label;
            /// a null label is ignored.
            /// </summary>
            public void SetText(TextMeshProUGUI UGUI, string textKey)
            {
                if (null != UGUI)
                {
                    UGUI.text = LanguageManager.Instance.GetTextValue(textKey);
                }
            }
        }

        /// <summary>
        /// Stored and returned as is; SetMonitorId overwrites the serialized value.
        /// </summary>
        [SerializeField] private int monitorId;
        [SerializeField] public GameObject OverlayPanel;
        [SerializeField] public InteractButton interactShareButton;
        [SerializeField] public RawImage rawImage;
        [SerializeField] public AspectRatioFitter aspectRatio;
        [SerializeField] public curveUITextBtnInteractable openButtonText = null;

        public void SetMonitorId(int monitorId)
        {
            this.monitorId = monitorId;
        }

        public int GetMonitorId()
        {
            return monitorId;
        }

        public void SetAspectRatio(float ratio)
        {
            if (null != aspectRatio)
            {
                aspectRatio.aspectRatio = ratio;
            }
        }

        public void SetRawTexture(RenderTexture renderTexture)
        {
            rawImage.texture = renderTexture;
        }

        public Material GetMaterial()
        {
            return rawImage.material;
        }

        public void SetOverlayPanel(bool active)
        {
            if (null != OverlayPanel)
            {
                OverlayPanel.SetActive(active);
            }
        }

        public void SetBtnDisabled()
        {
            if (null != interactShareButton)
            {
                interactShareButton.SetBtnEnable(false);
            }
            if (openButtonText != null)
            {
                // The disabled label gets the localized disableText key.
                openButtonText.SetText(openButtonText.disableTextMeshProUGUI, openButtonText.disableText);
            }
        }

        public void SetBtnEnabled()
        {
            if (null != interactShareButton)
            {
                interactShareButton.SetBtnEnable(true);
            }
            if (openButtonText != null)
            {
                // The normal label is switched back to the localized normalText key.
                openButtonText.SetText(openButtonText.normalTextMeshProUGUI, openButtonText.normalText);
            }
        }

        public void ClosePrivateWindow()
        {
            if (null != interactShareButton)
            {
                interactShareButton.ForceBtnStateToPressed(false);
            }
            if (openButtonText != null)
            {
                // Close writes normalText into the hovered label, while OpenPrivateWindow writes
                // clickedText into that same label, so the label alternates between the two keys.
                openButtonText.SetText(openButtonText.hoveredTextMeshProUGUI, openButtonText.normalText);
            }
        }

        public void OpenPrivateWindow()
        {
            if (null != interactShareButton)
            {
                interactShareButton.ForceBtnStateToPressed(true);
            }
            if (openButtonText != null)
            {
                openButtonText.SetText(openButtonText.hoveredTextMeshProUGUI, openButtonText.clickedText);
            }
        }

        /// <summary>
        /// Restores all four labels from their own keys by calling Init.
        /// </summary>
        public void SetButtonTextOpen()
        {
            if (openButtonText != null)
            {
                openButtonText.Init();
            }
        }

    }
}
