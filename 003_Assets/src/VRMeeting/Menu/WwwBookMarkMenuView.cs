using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.Menu
{
    /// <summary>
    /// 網頁書籤選單: one page of bookmarks (10 a page), the page buttons, the search button
    /// and the button that shows the browser being shared.
    /// </summary>
    public class WwwBookMarkMenuView : MenuView
    {
        [SerializeField]
        private Transform controlPanelRoot;

        [SerializeField]
        private Transform bookmarkListRoot;

        [SerializeField]
        private GameObject bookmarkBtnPrefab;

        [SerializeField]
        private TextMeshPro pageIdxText;

        [SerializeField]
        private Transform prevPageRoot;

        [SerializeField]
        private Transform nextPageRoot;

        [SerializeField]
        private Transform showBrowserRoot;

        [SerializeField]
        private Transform searchBtnRoot;

        [SerializeField]
        private Mesh prevPageBtnMesh;
        [SerializeField]
        private string prevPageBtnHintKey;

        [SerializeField]
        private Mesh nextPageBtnMesh;
        [SerializeField]
        private string nextPageBtnHintKey;

        [SerializeField]
        private Mesh showBrowserBtnMesh;
        [SerializeField]
        private string showBrowserBtnHintKey;

        [SerializeField]
        private Mesh searchBtnMesh;
        [SerializeField]
        private string searchBtnHintKey;

        /// <summary>
        /// These stay null until the matching Create*Btn call. Until then SetButtonActive skips
        /// that button without any error.
        /// </summary>
        private VRMeetingButtonController prevPageButtonController;
        private VRMeetingButtonController nextPageButtonController;
        private VRMeetingButtonController showBrowserButtonController;
        private VRMeetingButtonController searchButtonController;

        private VRMeetingButton prevPageButton;
        private VRMeetingButton nextPageButton;
        private VRMeetingButton showBrowserButton;
        private VRMeetingButton searchButton;

        /// <summary>
        /// Each button keeps its active and inactive handler so SetAllBtnActive can swap them later
        /// without callers passing them again.
        /// </summary>
        private UnityAction prevPageEvent;
        private UnityAction prevPageInactiveEvent;
        private UnityAction nextPageEvent;
        private UnityAction nextPageInactiveEvent;
        private UnityAction showBrowserEvent;
        private UnityAction showBrowserInactiveEvent;
        private UnityAction searchBtnEvent;
        private UnityAction searchBtnInactiveEvent;

        /// <summary>
        /// Rebuilt from scratch on every ShowBookmartList call and never reused between lists.
        /// </summary>
        private readonly List<BookmarkVRButton> bookmarkButtons = new List<BookmarkVRButton>();
        private Action<BookmarkVRButton> bookmarkClickedEvent;
        private UnityAction bookmarkInactiveEvent;

        /// <summary>
        /// The show-browser button is active only when both flags are true. Each setter stores its
        /// own flag and recombines it with the other one.
        /// </summary>
        private bool isAllBtnActive = true;
        private bool isShowBrowserActive = true;
        /// <summary>
        /// A count of 0 or less blanks the page text.
        /// </summary>
        private int pageIdxCount = 0;
        private int nowPageIdx = 0;

        public void CreatePrevPageBtn(UnityAction prevPageEvent, UnityAction prevPageInactiveEvent)
        {
            this.prevPageEvent = prevPageEvent;
            this.prevPageInactiveEvent = prevPageInactiveEvent;

            // Page buttons use contentBtnTemplatePrefab. The show-browser and search buttons use
            // contentBtn2TemplatePrefab.
            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, prevPageEvent, prevPageRoot, prevPageBtnMesh, BtnBounceType.HandExit, prevPageBtnHintKey, out prevPageButtonController, out prevPageButton);
        }

        public void CreateNextPageBtn(UnityAction nextPageEvent, UnityAction nextPageInactiveEvent)
        {
            this.nextPageEvent = nextPageEvent;
            this.nextPageInactiveEvent = nextPageInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, nextPageEvent, nextPageRoot, nextPageBtnMesh, BtnBounceType.HandExit, nextPageBtnHintKey, out nextPageButtonController, out nextPageButton);
        }

        public void CreateShowBrowserBtn(UnityAction showBrowserEvent, UnityAction showBrowserInactiveEvent)
        {
            this.showBrowserEvent = showBrowserEvent;
            this.showBrowserInactiveEvent = showBrowserInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn2TemplatePrefab, showBrowserEvent, showBrowserRoot, showBrowserBtnMesh, BtnBounceType.HandExit, showBrowserBtnHintKey, out showBrowserButtonController, out showBrowserButton);
        }

        public void CreateSearchBtn(UnityAction searchBtnEvent, UnityAction searchBtnInactiveEvent)
        {
            this.searchBtnEvent = searchBtnEvent;
            this.searchBtnInactiveEvent = searchBtnInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn2TemplatePrefab, searchBtnEvent, searchBtnRoot, searchBtnMesh, BtnBounceType.HandExit, searchBtnHintKey, out searchButtonController, out searchButton);
        }

        /// <summary>
        /// This only shows or hides the panels; listener and active state are kept, so showing
        /// again restores the previous behaviour.
        /// </summary>
        public void SetAllBtnsVisible(bool visible)
        {
            Debug.Log("[WwwBookMarkMenuView] SetAllBtnsVisible " + visible);

            if (controlPanelRoot != null)
            {
                controlPanelRoot.gameObject.SetActive(visible);
            }
            if (bookmarkListRoot != null)
            {
                bookmarkListRoot.gameObject.SetActive(visible);
            }
            if (pageIdxText != null)
            {
                pageIdxText.enabled = visible;
            }
        }

        /// <summary>
        /// Active buttons call their events; inactive ones call their inactive events and look forbidden.
        /// </summary>
        public void SetAllBtnActive(bool active)
        {
            Debug.Log("[WwwBookMarkMenuView] SetAllBtnActive " + active);

            isAllBtnActive = active;
            SetButtonActive(prevPageButton, prevPageButtonController, active, prevPageEvent, prevPageInactiveEvent);
            SetButtonActive(nextPageButton, nextPageButtonController, active, nextPageEvent, nextPageInactiveEvent);
            SetButtonActive(searchButton, searchButtonController, active, searchBtnEvent, searchBtnInactiveEvent);
            // Combined with isShowBrowserActive, so turning everything on does not revive a
            // show-browser button that was switched off on its own.
            SetButtonActive(showBrowserButton, showBrowserButtonController, active && isShowBrowserActive, showBrowserEvent, showBrowserInactiveEvent);

            foreach (BookmarkVRButton bookmarkButton in bookmarkButtons)
            {
                SetBookmarkButtonActive(bookmarkButton, active);
            }
        }

        public void SetShowBrowserButtonActive(bool active)
        {
            isShowBrowserActive = active;
            SetButtonActive(showBrowserButton, showBrowserButtonController, active && isAllBtnActive, showBrowserEvent, showBrowserInactiveEvent);
        }

        public void SetPageIdxCount(int count)
        {
            pageIdxCount = count;
            UpdatePageText();
        }

        public void UpdatePageIdx(int idx)
        {
            nowPageIdx = idx;
            UpdatePageText();
        }

        public void ShowBookmartList(List<SelteRen.WebViewContentHandler.WebViewData> bookmarkDataList, Action<BookmarkVRButton> clickedEvent, UnityAction inactiveEvent)
        {
            // Handlers are stored before the null checks. A later SetAllBtnActive therefore uses
            // them even when no list was built.
            bookmarkClickedEvent = clickedEvent;
            bookmarkInactiveEvent = inactiveEvent;

            // Old buttons are removed even when the new list or the prefab is null, leaving an
            // empty list.
            RemoveAllBookmarks();
            if (bookmarkDataList == null || bookmarkBtnPrefab == null)
            {
                return;
            }

            foreach (var data in bookmarkDataList)
            {
                GameObject btnObj = Instantiate(bookmarkBtnPrefab, bookmarkListRoot, false);
                // The search includes inactive children, so a component on a disabled child of the
                // prefab is still found.
                BookmarkVRButton bookmarkButton = btnObj.GetComponentInChildren<BookmarkVRButton>(true);
                if (bookmarkButton == null)
                {
                    Debug.LogError("[WwwBookMarkMenuView][ShowBookmartList] bookmark button prefab has no BookmarkVRButton");
                    Destroy(btnObj);
                    continue;
                }
                bookmarkButton.SetBookmarkData(data);
                // New buttons follow the current global state, so a list shown while buttons are
                // inactive comes up inert.
                SetBookmarkButtonActive(bookmarkButton, isAllBtnActive);
                bookmarkButtons.Add(bookmarkButton);
            }
        }

        private void RemoveAllBookmarks()
        {
            foreach (BookmarkVRButton bookmarkButton in bookmarkButtons)
            {
                // Unity's null check skips buttons already destroyed elsewhere.
                if (bookmarkButton != null)
                {
                    Destroy(bookmarkButton.gameObject);
                }
            }
            bookmarkButtons.Clear();
        }

        private void SetBookmarkButtonActive(BookmarkVRButton bookmarkButton, bool active)
        {
            // Listeners are cleared first so repeated calls never stack them; a press calls at
            // most one handler.
            bookmarkButton.OnPressedEvent.RemoveAllListeners();
            if (active)
            {
                // bookmarkClickedEvent is read when the button is pressed, not when the listener
                // is added.
                bookmarkButton.OnPressedEvent.AddListener(() => bookmarkClickedEvent?.Invoke(bookmarkButton));
            }
            else if (bookmarkInactiveEvent != null)
            {
                // With no inactive handler, an inactive bookmark has no listener and a press does
                // nothing.
                bookmarkButton.OnPressedEvent.AddListener(bookmarkInactiveEvent);
            }
        }

        /// <summary>
        /// A missing button or controller means the button was never created, so the call does
        /// nothing.
        /// </summary>
        private static void SetButtonActive(VRMeetingButton button, VRMeetingButtonController controller, bool active, UnityAction activeEvent, UnityAction inactiveEvent)
        {
            if (button == null || controller == null)
            {
                return;
            }

            button.OnPressedEvent.RemoveAllListeners();
            UnityAction listener = active ? activeEvent : inactiveEvent;
            if (listener != null)
            {
                button.OnPressedEvent.AddListener(listener);
            }
            // Enter marks an active button and Forbidden an inactive one; the state always matches
            // the listener chosen above.
            controller.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
        }

        private void UpdatePageText()
        {
            if (pageIdxText != null)
            {
                // Example: nowPageIdx 2 and pageIdxCount 5 give "2/5". The index is printed as
                // given, so the caller chooses whether it is 0- or 1-based.
                pageIdxText.text = pageIdxCount > 0 ? string.Format("{0}/{1}", nowPageIdx, pageIdxCount) : string.Empty;
            }
        }
    }
}
