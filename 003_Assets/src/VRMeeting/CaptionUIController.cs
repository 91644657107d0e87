using TMPro;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The caption panel (VR, viewer or mobile viewer): the room's last caption line, with its speaker in the detail mode.
    /// </summary>
    public class CaptionUIController : MonoBehaviour, ICaptionUIController
    {
        // Text sizes of CaptionFontSize's small, medium, large and extra large.
        private static readonly float[] FontSizes = { 24f, 32f, 40f, 48f };

        [SerializeField]
        private TextMeshProUGUI captionText = null;

        private CaptionMode captionMode = CaptionMode.CaptionOnly;

        public void Init(string myUid, CaptionLanguageCode captionLanguageCode, CaptionFontSize captionFontSize)
        {
            // Font size is applied before the mode, and the mode comes from the saved settings,
            // not from a parameter.
            ChangeFontSize(captionFontSize);
            ChangeMode(CaptionUtils.GetCaptionMode());
        }

        public void SetState(bool isOpen)
        {
            gameObject.SetActive(isOpen);
        }

        public bool IsUIOpen()
        {
            // activeSelf is used, so the panel counts as open even while a parent object is
            // hidden.
            return gameObject.activeSelf;
        }

        public void Clear()
        {
            captionText.text = "";
        }

        public void OnCaption(BRARIBEX.Speech.Caption data)
        {
            // Each caption replaces the whole text, so only the latest line shows; detail mode
            // gives e.g. "Speaker: hello".
            captionText.text = captionMode == CaptionMode.CaptionWithDetail ? data.userName + ": " + data.text : data.text;
        }

        // Lines in the former caption language are taken off.
        public void ChangeLocale(CaptionLanguageCode captionLanguageCode)
        {
            Clear();
        }

        public void ChangeFontSize(CaptionFontSize captionFontSize)
        {
            // The enum value is used as the index, so CaptionFontSize must run 0 to 3 in this
            // order; any other value throws IndexOutOfRangeException.
            captionText.fontSize = FontSizes[(int)captionFontSize];
        }

        public void ChangeMode(CaptionMode captionMode)
        {
            this.captionMode = captionMode;
        }
    }
}
