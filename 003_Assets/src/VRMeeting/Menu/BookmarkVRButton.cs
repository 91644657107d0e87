using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A 3D button of the bookmark menu: one bookmark, shown by its title.
    /// </summary>
    public class BookmarkVRButton : VRMeetingButton
    {
        [SerializeField]
        private TextMeshPro titleText;

        private SelteRen.WebViewContentHandler.WebViewData bookmarkData;

        public SelteRen.WebViewContentHandler.WebViewData BookmarkData
        {
            get { return bookmarkData; }
        }

        /// <summary>
        /// A null bookmark is stored, but the title keeps its previous text.
        /// </summary>
        public void SetBookmarkData(SelteRen.WebViewContentHandler.WebViewData data)
        {
            bookmarkData = data;
            if (titleText != null && data != null)
            {
                // The url is shown when the title is empty.
                titleText.text = string.IsNullOrEmpty(data.Title) ? data.Url : data.Title;
            }
        }
    }
}
