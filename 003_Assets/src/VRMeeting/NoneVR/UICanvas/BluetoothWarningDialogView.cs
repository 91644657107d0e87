/*
 * Shows the localized Bluetooth microphone warning and places its background to fit the text.
 * Setting the text starts a coroutine that hides the background and collapses the text for one
 * frame, so the text component can recompute its preferred size. It then moves the background to
 * match and shows both again.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class BluetoothWarningDialogView : MenuView
    {
        /// <summary>
        /// Horizontal shift added to the background's anchored x position, in the RectTransform's
        /// units.
        /// </summary>
        [SerializeField]
        private float offsetX = - 50f;

        [SerializeField]
        private Image backgroundImage = null;
        [SerializeField]
        private TextMeshProUGUI warningTextUGUI = null;

        public void ChangeLanguage()
        {
            if (warningTextUGUI != null)
            {
                warningTextUGUI.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BluetoothMicLimitWarning");
                // StartCoroutine needs this component's GameObject to be active, and the coroutine
                // is only started when the label exists.
                StartCoroutine(DelayUpdateUi());
            }
        }

        private IEnumerator DelayUpdateUi()
        {
            if (backgroundImage == null || warningTextUGUI == null)
            {
                yield break;
            }

            UpdateImageEnabled(backgroundImage, false);
            UpdateTextMeshProScale(warningTextUGUI, Vector3.zero);

            // Waits one frame so that preferredWidth and preferredHeight reflect the newly set
            // text before they are read.
            yield return null;

            //resize 2DUI
            UpdateRectToFitText(backgroundImage.GetComponent<RectTransform>(), warningTextUGUI);

            UpdateImageEnabled(backgroundImage, true);
            UpdateTextMeshProScale(warningTextUGUI, Vector3.one);
        }

        private void UpdateRectToFitText(RectTransform objRect, TextMeshProUGUI textUgui)
        {
            if (objRect != null && textUgui != null)
            {
                // Centres the background on half the text size, plus offsetX; for example, a
                // preferred size of 300 by 80 with offsetX -50 gives (-200, -40).
                Vector2 newAnchoredPosition = new Vector2(-textUgui.preferredWidth / 2f + offsetX, -textUgui.preferredHeight / 2f);
                objRect.GetComponent<RectTransform>().anchoredPosition = newAnchoredPosition;
                objRect.GetComponent<RectTransform>().ForceUpdateRectTransforms();
                Debug.LogError(objRect.GetComponent<RectTransform>().anchoredPosition);
            }
        }

        private void UpdateTextMeshProScale(TextMeshProUGUI textUgui, Vector3 value)
        {
            if (textUgui != null)
            {
                textUgui.rectTransform.localScale = value;
            }
        }

        private void UpdateImageEnabled(Image img, bool value)
        {
            if (img != null && img.enabled != value)
            {
                img.enabled = value;
            }
        }
    }
}
