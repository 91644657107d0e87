/*
 * Builds a scrollable list of webpage bookmark buttons and keeps its labels in the current
 * language. ShowBookmartList clears the list and starts a coroutine that adds one button per frame
 * through AddBookmark. AddBookmark keys each button by its URL in bookmarkBtns, so duplicates are
 * dropped and RemoveBookmark can find a button later. Hovering any button activates the scroll
 * collider. Label texts are set in Start and again whenever a settings-changed event reports a
 * language change, and that event is only heard while the component is enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using CommonComponent;
using TMPro;
using UnityEngine.UI;
using SmartLocalization;
using SelteRen;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.SyncUiObj;
using VRMeeting.Events.PDS;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWebpageBookmarksView : MonoBehaviour
    {
        [SerializeField] private GameObject bookmarkBtnPrefab;
        [SerializeField] private GameObject bookMarkBtnRoot;
        [SerializeField] private RectTransform bookmarkViewportRect;
        [SerializeField] private BoxCollider scrollCollider;
        [SerializeField] private PDSCurvedUiHelper scrollbarUIHelper;
        [SerializeField] private PDSCurvedUiHelper scrollbarHandleUIHelper;
        [SerializeField] private TextMeshProUGUI bookmarkMenuText;
        [SerializeField] private TextMeshProUGUI refreshBtnHintText;
        [SerializeField] private TextMeshProUGUI editBookmarkBtnHintText;
        [SerializeField] private TextMeshProUGUI closeBtnHintText;
        [SerializeField] private TextMeshProUGUI hintBtnHintText;

        [SerializeField]
        private Dictionary<string, PDSPanelWebBrowserBookmarkBtnController> bookmarkBtns = new Dictionary<string, PDSPanelWebBrowserBookmarkBtnController>();
        /// <summary>
        /// Handle of the running fill coroutine, kept so a new ShowBookmartList call can stop a
        /// fill that has not finished.
        /// </summary>
        private Coroutine addBookmarksCoroutine;
        protected void Start()
        {
            SetupL10nHintTexts();
        }

        protected void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        protected void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        protected void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            // Only language changes trigger a relabel; other setting changes and a null event are
            // ignored.
            if (null != inEvent)
            {
                if (inEvent.settingItemId == SettingsItemId.Language)
                {
                    SetupL10nHintTexts();
                }
            }
        }

        /// <summary>
        /// Each label is deactivated, given its localized text, forced to rebuild its mesh and
        /// reactivated, so the new text is laid out immediately. A label whose reference is
        /// unassigned is skipped. The method is virtual so a subclass can replace or extend the
        /// labels.
        /// </summary>
        protected virtual void SetupL10nHintTexts()
        {
            Debug.Log("[PDSContentWebpageBookmarksView][SetupL10nHintTexts][Enter]");
            // Bookmarks
            if (null != bookmarkMenuText)
            {
                bookmarkMenuText.gameObject.SetActive(false);
                bookmarkMenuText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebPage_BookmarkList_Hint");
                bookmarkMenuText.ForceMeshUpdate(true);
                bookmarkMenuText.gameObject.SetActive(true);
            }

            // Refresh button hint
            if (null != refreshBtnHintText)
            {
                refreshBtnHintText.gameObject.SetActive(false);
                refreshBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_Btn_Refresh");
                refreshBtnHintText.ForceMeshUpdate(true);
                refreshBtnHintText.gameObject.SetActive(true);
            }

            // Edit button hint
            if (null != editBookmarkBtnHintText)
            {
                editBookmarkBtnHintText.gameObject.SetActive(false);
                editBookmarkBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_Btn_Edit");
                editBookmarkBtnHintText.ForceMeshUpdate(true);
                editBookmarkBtnHintText.gameObject.SetActive(true);
            }

            // Close button hint
            if (null != closeBtnHintText)
            {
                closeBtnHintText.gameObject.SetActive(false);
                closeBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_CloseBtn_HintText");
                closeBtnHintText.ForceMeshUpdate(true);
                closeBtnHintText.gameObject.SetActive(true);
            }

            // Help (?) button hint
            if (null != hintBtnHintText)
            {
                // Sub-mesh children left by the previous text are destroyed before the mesh is
                // rebuilt, so none linger under the new text; DestroyImmediate removes them within
                // this call rather than at frame end.
                foreach (TMP_SubMeshUI tempSubMesh in hintBtnHintText.GetComponentsInChildren<TMP_SubMeshUI>(true))
                {
                    DestroyImmediate(tempSubMesh.gameObject);
                }
                hintBtnHintText.gameObject.SetActive(false);
                hintBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebPage_BookmarkManagement_Hint");

                hintBtnHintText.ForceMeshUpdate(true);
                hintBtnHintText.gameObject.SetActive(true);
            }

            Debug.Log("[PDSContentWebpageBookmarksView][SetupL10nHintTexts][Leave]");
        }

        /// <summary>
        /// Counts only buttons already added, so while a fill coroutine is running it reflects only
        /// the buttons added so far.
        /// </summary>
        public bool IsBookmarkEmpty()
        {
            return bookmarkBtns.Count == 0;
        }

        /// <summary>
        /// Stops any unfinished fill first so two fill coroutines never add into the same list,
        /// then clears the old buttons and starts a new fill. Example: a list of three bookmarks is
        /// complete after three frames.
        /// </summary>
        public void ShowBookmartList(List<SelteRen.WebViewContentHandler.WebViewData> bookmarkList, Action<SelteRen.WebViewContentHandler.WebViewData> onClickedCallback)
        {
            if (addBookmarksCoroutine != null)
            {
                StopCoroutine(addBookmarksCoroutine);
            }
            RemoveAllBookmarks();
            addBookmarksCoroutine = StartCoroutine(AddBookmarksCourtine(bookmarkList, onClickedCallback));
        }

        /// <summary>
        /// Adds bookmarks in list order, one per frame; a repeated URL later in the list is skipped
        /// by AddBookmark, so the first occurrence wins. An empty list ends at once with no
        /// buttons.
        /// </summary>
        private IEnumerator AddBookmarksCourtine(List<SelteRen.WebViewContentHandler.WebViewData> bookmarkList, Action<SelteRen.WebViewContentHandler.WebViewData> onClickedCallback)
        {
            for (int j = 0; j < bookmarkList.Count; j++)
            {
                // Prevent UI elements are still in initial positions when OnEnable
                AddBookmark(bookmarkList[j], onClickedCallback);
                yield return null;
            }
        }

        //For avoiding the first time bookmark list hint text is too big
        public void UpdateScrollbarCurveObjs()
        {
            Debug.Log("[PDSContentWebpageBookmarksView][UpdateScrollbarCurveObjs]");

            scrollbarUIHelper.UpdateCurveObjs();
            scrollbarHandleUIHelper.UpdateCurveObjs();
        }

        /// <summary>
        /// Moves the button root back to its origin, which returns the list to its starting scroll
        /// position.
        /// </summary>
        public void ResetScrollbar()
        {
            bookMarkBtnRoot.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }

        /// <summary>
        /// Creates and configures a button for one bookmark, then keeps it only if its URL is not
        /// already listed; otherwise the new copy is destroyed and the existing button stays.
        /// Example: two entries with the same Url leave one button, the first one. The callback is
        /// handed to the button as its OnClicked handler.
        /// </summary>
        public void AddBookmark(WebViewContentHandler.WebViewData data, Action<SelteRen.WebViewContentHandler.WebViewData> onClickedCallback)
        {
            GameObject prefabCopy = Instantiate(bookmarkBtnPrefab);
            var bookmarkBtnController = prefabCopy.GetComponent<PDSPanelWebBrowserBookmarkBtnController>();
            bookmarkBtnController.SetViewPortRect(bookmarkViewportRect);
            bookmarkBtnController.SetBookmarkData(data);
            bookmarkBtnController.SetTitleText(data.Title);
            bookmarkBtnController.OnClicked = onClickedCallback;
            // A button without a hover interactable is still added, only without the
            // scroll-collider activation on hover.
            if (bookmarkBtnController.GetHoverInteractable() != null)
            {
                bookmarkBtnController.GetHoverInteractable().everySingleHandHoverEnterEvents.AddListener(OnEverySingleHandEnterEnter);
                bookmarkBtnController.GetHoverInteractable().everySingleHandHoverStayEvents.AddListener(OnEverySingleHandStayEnter);
                bookmarkBtnController.GetHoverInteractable().everySingleHandHoverExitEvents.AddListener(OnEverySingleHandExitEnter);
            }
            else
            {
                Debug.LogError("[PDSContentWebpageBookmarksView::AddBookmark]GetHoverInteractable is null");
            }

            if (!bookmarkBtns.Any(boomark => { return boomark.Key.Equals(data.Url); }))
            {
                // worldPositionStays is false, so the button keeps its prefab local position,
                // rotation and scale under the root instead of being adjusted to keep its world
                // placement.
                prefabCopy.transform.SetParent(bookMarkBtnRoot.transform, false);
                bookmarkBtns.Add(data.Url, bookmarkBtnController);
            }
            else
            {
                Debug.LogWarning("[PDSContentWebpageBookmarksView::AddBookmark] already exist in list, skip it " + data.Url);
                Destroy(prefabCopy);
            }
        }

        /// <summary>
        /// Entering or staying over any button turns the scroll collider on; nothing in this class
        /// turns it off again, since the exit handler is empty.
        /// </summary>
        public void OnEverySingleHandEnterEnter(Hand hand, InputInfo info)
        {
            if (null != scrollCollider)
            {
                scrollCollider.gameObject.SetActive(true);
            }
        }

        public void OnEverySingleHandStayEnter(Hand hand, InputInfo info)
        {
            if (null != scrollCollider)
            {
                scrollCollider.gameObject.SetActive(true);
            }
        }

        public void OnEverySingleHandExitEnter(Hand hand, InputInfo info)
        {
        }

        public void RemoveAllBookmarks()
        {
            // Destroy takes effect at frame end, but the dictionary is cleared at once, so buttons
            // added right after, as ShowBookmartList does, are not mistaken for duplicates.
            foreach (var bookmarkPair in bookmarkBtns)
            {
                Destroy(bookmarkPair.Value.gameObject);
            }
            bookmarkBtns.Clear();
        }

        public void RemoveBookmark(WebViewContentHandler.WebViewData data)
        {
            // An unknown URL is logged and left alone rather than throwing.
            if (!bookmarkBtns.ContainsKey(data.Url))
            {
                Debug.LogError("[PDSContentWebpageBookmarksView::RemoveBookmark] url is not exist " + data.Url);
                return;
            }

            GameObject removeBtn = bookmarkBtns[data.Url].gameObject;
            // The key is dropped from the map and the button object destroyed, so the same URL can
            // be added again afterwards.
            bookmarkBtns.Remove(data.Url);
            Destroy(removeBtn);
        }

        public void SetAllBookMarkBtnsEnable(bool inEnable)
        {
            foreach (var bookmarkPair in bookmarkBtns)
            {
                // Unity's null check also skips buttons whose objects were already destroyed.
                if (null != bookmarkPair.Value)
                {
                    bookmarkPair.Value.VRButton.SetBtnEnable(inEnable);
                }
            }
        }
    }
}
