using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The caption panel (VR, viewer or mobile viewer) that CaptionManager drives.
    /// </summary>
    public interface ICaptionUIController
    {
        /// <summary>
        /// A MonoBehaviour's own gameObject property satisfies this, so the manager can reach the
        /// panel's object without a cast.
        /// </summary>
        GameObject gameObject { get; }

        /// <summary>
        /// This receives my uid and the starting language and font size before any caption arrives.
        /// </summary>
        void Init(string myUid, CaptionLanguageCode captionLanguageCode, CaptionFontSize captionFontSize);

        void SetState(bool isOpen);

        bool IsUIOpen();

        void Clear();

        void OnCaption(BRARIBEX.Speech.Caption data);

        void ChangeLocale(CaptionLanguageCode captionLanguageCode);

        void ChangeFontSize(CaptionFontSize captionFontSize);

        void ChangeMode(CaptionMode captionMode);
    }
}
