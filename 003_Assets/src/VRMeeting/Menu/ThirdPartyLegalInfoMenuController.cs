using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    // Legal document shown as pages of images loaded from Resources.
    public class ThirdPartyLegalInfoMenuController : MenuController
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private RawImage pageImage = null;
        [SerializeField] private TextMeshProUGUI pageNumberText = null;
        [SerializeField] private Button previousPageButton = null;
        [SerializeField] private Button nextPageButton = null;

        /// <summary>
        /// Starts empty, not null, so PageCount and ShowPage work before any pages are set.
        /// </summary>
        private Texture2D[] pageTextures = new Texture2D[0];
        private int currentPage = 0;

        public Action CloseCompleteCallback;

        public int PageCount => pageTextures.Length;

        public void SetTitleText(string text)
        {
            if (titleText != null)
                titleText.text = text;
        }

        /// <summary>
        /// A null or empty path gives no pages. The ordinal name sort puts "page10" before "page2",
        /// so page order relies on how the resources are named. Always returns to the first page.
        /// </summary>
        public void SetPageTexturesByResourcePath(string resourcePath)
        {
            pageTextures = string.IsNullOrEmpty(resourcePath) ? new Texture2D[0] : Resources.LoadAll<Texture2D>(resourcePath);
            Array.Sort(pageTextures, (a, b) => string.CompareOrdinal(a.name, b.name));
            ShowPage(0);
        }

        public void OnNextPageButtonClicked()
        {
            ShowPage(currentPage + 1);
        }

        public void OnPreviousPageButtonClicked()
        {
            ShowPage(currentPage - 1);
        }

        public void OnCloseButtonClicked()
        {
            Close();
        }

        /// <summary>
        /// Both callbacks run after the base close completes: the caller's first, then
        /// CloseCompleteCallback.
        /// </summary>
        public override void Close(Action closeCompleteCallback = null)
        {
            base.Close(() =>
            {
                closeCompleteCallback?.Invoke();
                CloseCompleteCallback?.Invoke();
            });
        }

        /// <summary>
        /// Clamps into range. With no pages the upper bound is 0, the image is cleared and the
        /// label is empty. With 3 pages, page 5 becomes index 2 and shows "3/3" with Next disabled.
        /// </summary>
        private void ShowPage(int page)
        {
            currentPage = Mathf.Clamp(page, 0, Mathf.Max(0, pageTextures.Length - 1));

            if (pageImage != null)
                pageImage.texture = pageTextures.Length > 0 ? pageTextures[currentPage] : null;

            if (pageNumberText != null)
                pageNumberText.text = pageTextures.Length > 0 ? string.Format("{0}/{1}", currentPage + 1, pageTextures.Length) : "";

            if (previousPageButton != null)
                previousPageButton.interactable = currentPage > 0;

            if (nextPageButton != null)
                nextPageButton.interactable = currentPage < pageTextures.Length - 1;
        }
    }
}
