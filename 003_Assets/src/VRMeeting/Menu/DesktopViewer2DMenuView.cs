using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the desktop (mirror window) 2D menu: the center logo, the status message shown at one of
    /// several positions, and the "see the headset" mirror message.
    /// </summary>
    public class DesktopViewer2DMenuView : MenuView
    {
        [SerializeField]
        private GameObject centerLogo = null;

        [SerializeField]
        private GameObject mirrorMsgObj = null;

        // One message text for each position (posIdx).
        [SerializeField]
        private TextMeshProUGUI[] msgTexts = new TextMeshProUGUI[0];

        // Scalers of the common ui canvases: landscape matches the height, portrait the width.
        [SerializeField]
        private CanvasScaler[] commonUiCanvasScalers = new CanvasScaler[0];

        /// <summary>
        /// Non-empty only when the message came from a key; ChangeLanguage re-localizes only in
        /// that case.
        /// </summary>
        private string msgKey = string.Empty;
        private string msgText = string.Empty;
        private int msgPosIdx = 0;

        public void ShowCenterLogo(bool show)
        {
            if (centerLogo != null)
            {
                centerLogo.SetActive(show);
            }
        }

        public bool IsCenterLogoVisible()
        {
            // activeSelf is true even when a parent is inactive.
            return centerLogo != null && centerLogo.activeSelf;
        }

        public void SetMirrorMsgActive(bool active)
        {
            if (mirrorMsgObj != null)
            {
                mirrorMsgObj.SetActive(active);
            }
        }

        public void SetMsgText(string text, int posIdx = 0)
        {
            // Clearing the key stops ChangeLanguage from overwriting this literal text.
            msgKey = string.Empty;
            msgText = text ?? string.Empty;
            // A posIdx outside msgTexts blanks every text, so nothing is shown.
            msgPosIdx = posIdx;
            ShowMsg(msgText);
        }

        public void SetMsgTextByKey(string key, int posIdx = 0)
        {
            msgKey = key ?? string.Empty;
            msgPosIdx = posIdx;
            msgText = Localize(msgKey);
            ShowMsg(msgText);
        }

        public void ChangeLanguage()
        {
            if (!string.IsNullOrEmpty(msgKey))
            {
                msgText = Localize(msgKey);
                ShowMsg(msgText);
            }
        }

        public void ChangeCommonUiCanvasMatch(bool isLandscape)
        {
            for (int i = 0; i < commonUiCanvasScalers.Length; i++)
            {
                if (commonUiCanvasScalers[i] != null)
                {
                    // 1 matches the height (landscape) and 0 matches the width (portrait).
                    commonUiCanvasScalers[i].matchWidthOrHeight = isLandscape ? 1f : 0f;
                }
            }
        }

        // Shows the message at its position and clears the others.
        private void ShowMsg(string text)
        {
            for (int i = 0; i < msgTexts.Length; i++)
            {
                if (msgTexts[i] != null)
                {
                    // Each write clears the other positions, so at most one position shows text.
                    msgTexts[i].text = (i == msgPosIdx) ? text : string.Empty;
                }
            }
        }

        private static string Localize(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            // Without a LanguageManager the raw key is shown as the text.
            return LanguageManager.Instance != null ? LanguageManager.Instance.GetTextValue(key) : key;
        }
    }
}
