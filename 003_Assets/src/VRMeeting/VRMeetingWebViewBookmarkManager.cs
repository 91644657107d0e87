/*
 * Keeps a local copy of the user's web bookmarks for the current Category, sorted by Order, and
 * mirrors changes through VrMeetingWebServiceHelper requests. Each fetch, add or remove sends a
 * request and changes bookmarkDataList only in its success callback, which then raises a bookmark
 * event on the EventBus for listeners. The first successful fetch sets a flag, so later fetches
 * reuse the cached list unless forced. ResetAllBookmarks chains three requests: fetch the current
 * bookmarks and delete each one, ask the server to restore defaults, and then fetch again through
 * the normal fetch callback.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using SelteRen;
using VRMeeting.Session;
using CommonComponent;
using VRMeeting.Events.WebView;

namespace VRMeeting
{
    public class VRMeetingWebViewBookmarkManager : MonoBehaviour
    {
        /// <summary>
        /// Cached by the instance getter after the first FindObjectOfType search; a destroyed
        /// object tests false, which triggers a new search.
        /// </summary>
        private static VRMeetingWebViewBookmarkManager bookmarkMgr = null;

        private List<WebViewContentHandler.WebViewData> bookmarkDataList;
        private bool isGetBookmark = false;
        /// <summary>
        /// Static, so every manager and every request uses the same category; set it before
        /// fetching or adding.
        /// </summary>
        public static string Category = string.Empty;
        /// <summary>
        /// Holds the single removal waiting for a server reply; calling RemoveBookmark again before
        /// the reply replaces it.
        /// </summary>
        WebViewContentHandler.WebViewData nowRemovedBookmark = null;

        public static VRMeetingWebViewBookmarkManager instance
        {
            get
            {
                if (!bookmarkMgr)
                {
                    bookmarkMgr = FindObjectOfType(typeof(VRMeetingWebViewBookmarkManager)) as VRMeetingWebViewBookmarkManager;

                    if (!bookmarkMgr)
                    {
                        // The getter then returns null after logging, so callers must check for
                        // it.
                        Debug.LogError("There need to be one active bookmarkMgr script on a GameObject in your scene.");
                    }
                }

                return bookmarkMgr;
            }
        }

        private void Awake()
        {
            bookmarkDataList = new List<WebViewContentHandler.WebViewData>();
        }
        
        public void GetBookmarkDataFromServer(bool force = false)
        {
            // After the first successful fetch, calls without force only announce the cached list
            // again. A failed fetch leaves the flag false and raises no ready event.
            if (isGetBookmark == true && !force)
            {
                VRMeeting.Events.WebView.WebViewBookmarkDataReadyEvent theDoneEvent = new VRMeeting.Events.WebView.WebViewBookmarkDataReadyEvent();
                EventBus.TriggerEvent(theDoneEvent);
                return;
            }
            // Cleared before the request, so the list stays empty until the reply arrives and the
            // parse appends to it.
            bookmarkDataList.Clear();

            var webHelper = new VrMeetingWebServiceHelper();
            var bookmarkInput = new RetrieveUserBookMarkInputData();
            bookmarkInput.category = Category;
            webHelper.GetBookMarkDataRequest(bookmarkInput, OnGetBookmarkData, OnGetBookmarkDataError);

        }

        void ParseAddToBookmarkList(string str)
        {
            
            BookmarkInfoListData bookmarkInfoData = JsonUtility.FromJson<BookmarkInfoListData>(str);
            if (bookmarkInfoData == null)
            {
                Debug.LogError("[VRMeetingWebViewBookmarkManager::ParseAddToBookmarkList] current BookmarkInfoData data is null");
                return;
            }

            foreach (BookmarkInfoData nowData in bookmarkInfoData.bookmarks)
            {
                // A negative order falls back to the id; for example, order -1 with id 17 becomes
                // order 17.
                if (nowData.order < 0)
                {
                    nowData.order = (int)nowData.id;
                }
                // Entries with a URL become local bookmarks. Entries without one are not kept and
                // are deleted on the server with no callbacks, so the result of that delete is not
                // checked.
                if (string.IsNullOrEmpty(nowData.url) == false)
                {
                    WebViewContentHandler.WebViewData webViewData = new WebViewContentHandler.WebViewData(string.Empty, nowData.url, nowData.title, false, 0f, nowData.order);
                    webViewData.SetId(nowData.id);
                    bookmarkDataList.Add(webViewData);
                }
                else 
                {
                    RemoveUserBookMarkInputData removeBookMarkInput = new RemoveUserBookMarkInputData();
                    removeBookMarkInput.id = nowData.id;
                    var webHelper = new VrMeetingWebServiceHelper();
                    webHelper.RemoveBookMarkDataRequest(removeBookMarkInput, null, null);
                }
            }
            // Re-sorted after every parse; OrderBy is stable, so entries with equal Order keep the
            // order of the reply.
            bookmarkDataList = bookmarkDataList.OrderBy(m => m.Order).ToList();
        }

        void OnGetBookmarkData(string str)
        {
            isGetBookmark = true;
            ParseAddToBookmarkList(str);
            VRMeeting.Events.WebView.WebViewBookmarkDataReadyEvent theEvent = new VRMeeting.Events.WebView.WebViewBookmarkDataReadyEvent();
            EventBus.TriggerEvent(theEvent);
        }

        void OnGetBookmarkDataError(string str)
        {
            Debug.LogError("[VRMeetingWebViewBookmarkManager::OnGetBookmarkDataError] Error:" + str);
        }

        public bool IsBookmarkExist(string url)
        {
            // string.Equals is an exact, case-sensitive match, so URLs that differ only in case
            // count as different bookmarks.
            return bookmarkDataList.Exists(x => x.Url.Equals(url));
        }

        public List<WebViewContentHandler.WebViewData> GetBookmarks(int beginIdx = 0, int count = int.MaxValue)
        {
            Debug.Log("[VRMeetingWebViewBookmarkManager::GetBookmarks] start: " + beginIdx + "count:" + count);
            // Clamps count to the items left after beginIdx. For example, with 5 bookmarks,
            // beginIdx 2 and count 10 give count 3 and return items 2 to 4. beginIdx must lie
            // between 0 and the list count, or GetRange throws.
            if (count > bookmarkDataList.Count - beginIdx)
            {
                count = (bookmarkDataList.Count - beginIdx);
            }
                
            return bookmarkDataList.GetRange(beginIdx, count);
        }

        public int GetBookmarkCount()
        {
            Debug.Log("[VRMeetingWebViewBookmarkManager::GetBookmarkCount] " + bookmarkDataList.Count);
            return bookmarkDataList.Count;
        }

        public void AddBookmark(string nowPreviewTitle, string nowPreviewUrl)
        {
            Debug.Log("[VRMeetingWebViewBookmarkManager::AddBookmark]");
            // An empty URL is rejected before any request is sent.
            if (string.IsNullOrEmpty(nowPreviewUrl) == true)
            {
                Debug.Log("[VRMeetingWebViewBookmarkManager::AddBookmark] nowPreviewUrl is null or empty return");
                return;
            }
            AddUserBookMarkInputData inputData = new AddUserBookMarkInputData();
            inputData.category = Category;
            inputData.title = nowPreviewTitle;
            inputData.url = nowPreviewUrl;
            var webHelper = new VrMeetingWebServiceHelper();
            webHelper.AddBookMarkDataRequest(inputData, OnAddBookmarkComplete, OnAddBookmarkError);
        }

        void OnAddBookmarkComplete(string str)
        {
            Debug.Log("[VRMeetingWebViewBookmarkManager:OnAddBookmarkComplete]"+str);
            // The server reply is parsed like a fetch result and appended; the event carries the
            // last entry after sorting, which is the one with the highest Order.
            ParseAddToBookmarkList(str);
            VRMeeting.Events.WebView.WebViewBookmarkDataAddEvent theEvent = new VRMeeting.Events.WebView.WebViewBookmarkDataAddEvent(bookmarkDataList[bookmarkDataList.Count-1]);
            EventBus.TriggerEvent(theEvent);
        }

        void OnAddBookmarkError(string str)
        {
            Debug.Log("[VRMeetingWebViewBookmarkManager:OnAddBookmarkError]" + str);
        }

        public void RemoveBookmark(string nowRemoveTitle, string nowRemoveUrl)
        {
            Debug.Log("[VRMeetingWebViewBookmarkManager::RemoveBookmark]");
            // The first bookmark with this URL is chosen; the title argument plays no part in the
            // match.
            nowRemovedBookmark = bookmarkDataList.FirstOrDefault(x => x.Url.Equals(nowRemoveUrl));
            if (nowRemovedBookmark == null)
            {
                Debug.Log("[VRMeetingWebViewBookmarkManager::RemoveBookmark] not find the bookmark return");
                return;
            }

            RemoveUserBookMarkInputData inputData = new RemoveUserBookMarkInputData();
            inputData.id = nowRemovedBookmark.Id;

            var webHelper = new VrMeetingWebServiceHelper();
            webHelper.RemoveBookMarkDataRequest(inputData, OnRemoveBookmarkComplete, OnRemoveBookmarkError);
        }

        void OnRemoveBookmarkComplete(string str)
        {
            Debug.Log("[VRMeetingWebViewBookmarkManager:OnRemoveBookmarkComplete]");
            // Removed locally only after the server confirms; on error the bookmark stays in the
            // list and nowRemovedBookmark keeps its value.
            bookmarkDataList.Remove(nowRemovedBookmark);
            VRMeeting.Events.WebView.WebViewBookmarkDataRemoveEvent theEvent = new VRMeeting.Events.WebView.WebViewBookmarkDataRemoveEvent(nowRemovedBookmark);
            EventBus.TriggerEvent(theEvent);
            nowRemovedBookmark = null;
        }

        void OnRemoveBookmarkError(string str)
        {
            Debug.Log("[VRMeetingWebViewBookmarkManager:OnRemoveBookmarkError]" + str);
        }

        /// <summary>
        /// The first step of the reset chain; failures at this step go to the normal fetch error
        /// log.
        /// </summary>
        public void ResetAllBookmarks()
        {
            var webHelper = new VrMeetingWebServiceHelper();
            var bookmarkInput = new RetrieveUserBookMarkInputData();
            bookmarkInput.category = Category;
            webHelper.GetBookMarkDataRequest(bookmarkInput, OnResetGetBookmarkData, OnGetBookmarkDataError);
        }

        void OnResetGetBookmarkData(string str)
        {
            Debug.Log("aaa [VRMeetingWebViewBookmarkManager::OnResetGetBookmarkData] data:" + str);
            ParseAndRemoveBookmarkList(str);
            var webHelper = new VrMeetingWebServiceHelper();
            var bookmarkInput = new RetrieveUserBookMarkInputData();
            // No category is set on this request and it has no error callback, so if it fails the
            // chain stops here.
            webHelper.ResetDefaultBookMarkDataRequest(bookmarkInput, OnResetBookmarkData, null);
        }

        void OnResetBookmarkData(string str)
        {
            var webHelper = new VrMeetingWebServiceHelper();
            var bookmarkInput = new RetrieveUserBookMarkInputData();
            bookmarkInput.category = Category;
            // Goes through OnGetBookmarkData, which sets the fetched flag, appends the default
            // bookmarks and raises the ready event.
            webHelper.GetBookMarkDataRequest(bookmarkInput, OnGetBookmarkData, OnGetBookmarkDataError);
        }

        void ParseAndRemoveBookmarkList(string str)
        {

            BookmarkInfoListData bookmarkInfoData = JsonUtility.FromJson<BookmarkInfoListData>(str);
            if (bookmarkInfoData == null)
            {
                Debug.LogError("[VRMeetingWebViewBookmarkManager::ParseAndRemoveBookmarkList] current BookmarkInfoData data is null");
                return;
            }

            // Deletes every returned bookmark on the server without waiting for replies, and
            // removes the local entry with the same URL. When no entry matches, Find returns null
            // and Remove(null) changes nothing.
            foreach (BookmarkInfoData nowData in bookmarkInfoData.bookmarks)
            {
                RemoveUserBookMarkInputData removeBookMarkInput = new RemoveUserBookMarkInputData();
                removeBookMarkInput.id = nowData.id;
                var webHelper = new VrMeetingWebServiceHelper();
                webHelper.RemoveBookMarkDataRequest(removeBookMarkInput, null, null);
                bookmarkDataList.Remove(bookmarkDataList.Find(x=>x.Url.Equals(nowData.url)));
            }
        }
    }
}
