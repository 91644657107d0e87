/*
 * Drives a bookmark list panel. On enable it either asks the bookmark manager singleton to fetch
 * bookmarks from the server, if the view is empty, or just rewinds the scrollbar. The event-bus
 * handlers registered in Awake then fill, extend and shrink the view as data arrives. While a
 * fetch is pending, the owner-supplied SetBlockerActiveAction is raised with true, and
 * OnBookmarkDataReady lowers it once the list is shown. A click on a bookmark, or the edit action,
 * hands a WebViewData to OnEachBookmarkClicked, which the owner assigns. Dialogs come from one
 * prefab and are tracked in UGUIConfirmCancelDialog.
 */
using System;
using CommonComponent;
using VRMeeting.Events.WebView;
using SelteRen;
using static SelteRen.WebViewContentHandler;
using UnityEngine;
using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWebpageBookmarksController : MonoBehaviour
    {
        /// <summary>
        /// Subscribes in Awake rather than OnEnable, so add, remove and ready events still reach
        /// the view while the panel is disabled. The matching unsubscriptions in OnDestroy pass new
        /// delegates built from the same three methods.
        /// </summary>
        private void Awake()
        {
            Debug.Log("[PDSContentWebpageBookmarksController][Awake]");
            EventBus.StartListeningEvent<WebViewBookmarkDataReadyEvent>(new Callback<WebViewBookmarkDataReadyEvent>(this.OnBookmarkDataReady));
            EventBus.StartListeningEvent<WebViewBookmarkDataAddEvent>(new Callback<WebViewBookmarkDataAddEvent>(this.OnBoomarkAdd));
            EventBus.StartListeningEvent<WebViewBookmarkDataRemoveEvent>(new Callback<WebViewBookmarkDataRemoveEvent>(this.OnBoomarkRemove));
        }

        private void OnDestroy()
        {
            Debug.Log("[PDSContentWebpageBookmarksController][OnDestroy]");
            // The flag is set before unsubscribing, so OnBookmarkDataReady ignores a ready event
            // that still arrives during teardown.
            this.isDestory = true;
            EventBus.StopListeningEvent<WebViewBookmarkDataReadyEvent>(new Callback<WebViewBookmarkDataReadyEvent>(this.OnBookmarkDataReady));
            EventBus.StopListeningEvent<WebViewBookmarkDataAddEvent>(new Callback<WebViewBookmarkDataAddEvent>(this.OnBoomarkAdd));
            EventBus.StopListeningEvent<WebViewBookmarkDataRemoveEvent>(new Callback<WebViewBookmarkDataRemoveEvent>(this.OnBoomarkRemove));
        }

        private void OnEnable()
        {
            // An empty view triggers a server fetch with false; RefreshBookmark passes true
            // instead. A non-empty view keeps its entries and only has its scrollbar reset.
            if (this.view.IsBookmarkEmpty())
            {
                Action<bool, bool> setBlockerActiveAction = this.SetBlockerActiveAction;
                if (setBlockerActiveAction != null)
                {
                    setBlockerActiveAction(true, true);
                }
                this.view.UpdateScrollbarCurveObjs();
                VRMeetingWebViewBookmarkManager.instance.GetBookmarkDataFromServer(false);
            }
            else
            {
                this.view.ResetScrollbar();
            }
            // The edit button is hidden every time the panel is enabled.
            if (this.editBookmarkBotton != null)
            {
                this.editBookmarkBotton.SetActive(false);
            }
        }

        /// <summary>
        /// Always refetches, whatever the view holds. The blocker raised here stays up until
        /// OnBookmarkDataReady lowers it.
        /// </summary>
        public void RefreshBookmark()
        {
            Action<bool, bool> setBlockerActiveAction = this.SetBlockerActiveAction;
            if (setBlockerActiveAction != null)
            {
                setBlockerActiveAction(true, true);
            }
            this.view.UpdateScrollbarCurveObjs();
            VRMeetingWebViewBookmarkManager.instance.GetBookmarkDataFromServer(true);
        }

        /// <summary>
        /// Goes straight to the edit page without showing the confirm dialog.
        /// </summary>
        public void OnEditBtnClicked()
        {
            this.OnEditBookmarkGoClicked();
        }

        /// <summary>
        /// Does nothing if a dialog is still tracked or no prefab is set. Unity's null check treats
        /// a destroyed dialog as null, so a new one can only be built after the previous one is
        /// gone. All four text keys are set before Refresh, so the view renders them together.
        /// </summary>
        private void PopupEditDialogInContentWindow(RectTransform parentRect)
        {
            if (this.UGUIConfirmCancelDialog != null)
            {
                return;
            }
            if (this.UGUIConfirmCancelDialogPrefab == null)
            {
                return;
            }
            this.UGUIConfirmCancelDialog = UnityEngine.Object.Instantiate<GameObject>(this.UGUIConfirmCancelDialogPrefab, parentRect.transform);
            PDSDialogOverlayView componentInChildren = this.UGUIConfirmCancelDialog.GetComponent<PDSDialogOverlayView>();
            componentInChildren.SetTextKeyByType(PDSDialogOverlayView.UITextType.Title, this.editBoomarkTitleKey);
            componentInChildren.SetTextKeyByType(PDSDialogOverlayView.UITextType.Content, this.editBoomarkInfoKey);
            componentInChildren.SetTextKeyByType(PDSDialogOverlayView.UITextType.Cancel, this.editBoomarkCancelKey);
            componentInChildren.SetTextKeyByType(PDSDialogOverlayView.UITextType.Confirm, this.editBoomarkGoKey);
            componentInChildren.Refresh();
            this.UGUIConfirmCancelDialog.GetComponent<PSDDailogOverlayController>().SetCallback(new Action(this.OnEditBookmarkGoClicked), new Action(this.OnEditBookmarkCancelClick));
        }

        private void OnEditBookmarkCancelClick()
        {
        }

        private void OnEditBookmarkGoClicked()
        {
            // The URL is the web service domain derived from the login server URL, with the
            // serialized relative path appended as-is, so that path must already be URL-encoded.
            string url = ViveSyncDomain.GetWebServiceDomain(ManagerComponent<WebRequestManager>.Instance.LoginServerUrl) + this.syncBookmarkUrl;
            Debug.Log("[PDSContentWebpageBookmarksController::OnEditBookmarkGoClicked] url: " + url);
            WebViewData data = new WebViewData(url);
            // The edit page opens through the same delegate as a bookmark click. The delegate is
            // invoked without a null check, so it must be assigned before this runs.
            this.OnEachBookmarkClicked(data);
        }

        public void OnHitBtnClicked()
        {
            this.PopupHintDialogInContentWindow(this.panelRoot);
        }

        public void OnShowHideBookmarkMenuClicked()
        {
            Action onShowHideMenuClicked = this.OnShowHideMenuClicked;
            if (onShowHideMenuClicked == null)
            {
                return;
            }
            onShowHideMenuClicked();
        }

        /// <summary>
        /// A hint variant of the dialog: the cancel button is hidden, a 400 by 200 image shows
        /// hintSprite, and only a confirm callback is passed.
        /// </summary>
        private void PopupHintDialogInContentWindow(RectTransform parentRect)
        {
            if (this.UGUIConfirmCancelDialog != null)
            {
                return;
            }
            if (this.UGUIConfirmCancelDialogPrefab == null)
            {
                return;
            }
            this.UGUIConfirmCancelDialog = UnityEngine.Object.Instantiate<GameObject>(this.UGUIConfirmCancelDialogPrefab, parentRect.transform);
            PDSDialogOverlayView componentInChildren = this.UGUIConfirmCancelDialog.GetComponent<PDSDialogOverlayView>();
            componentInChildren.SetCancelBtnShow(false);
            componentInChildren.SetImage(true, 400, 200, this.hintSprite);
            componentInChildren.SetTextKeyByType(PDSDialogOverlayView.UITextType.Title, this.hintTitleKey);
            componentInChildren.SetTextKeyByType(PDSDialogOverlayView.UITextType.Content, this.hintInfoKey);
            componentInChildren.SetTextKeyByType(PDSDialogOverlayView.UITextType.Confirm, this.hintConfirmKey);
            componentInChildren.Refresh();
            this.UGUIConfirmCancelDialog.GetComponent<PSDDailogOverlayController>().SetCallback(new Action(this.OnHintConfirmClicked), null);
        }

        public void OnHintConfirmClicked()
        {
        }

        /// <summary>
        /// The event payload is not read. The full list is fetched from the manager with
        /// GetBookmarks(0, int.MaxValue) and handed to the view. The blocker is then lowered and
        /// the scrollbar curves are updated for the new content.
        /// </summary>
        private void OnBookmarkDataReady(WebViewBookmarkDataReadyEvent theEvent)
        {
            Debug.Log("PDSContentWebpageBookmarksController::OnWebViewBookmarkDataReady");
            if (this.isDestory)
            {
                Debug.Log("PDSContentWebpageBookmarksController::OnWebViewBookmarkDataReady Already destoryed return");
                return;
            }
            this.view.ShowBookmartList(VRMeetingWebViewBookmarkManager.instance.GetBookmarks(0, int.MaxValue), this.OnEachBookmarkClicked);
            Action<bool, bool> setBlockerActiveAction = this.SetBlockerActiveAction;
            if (setBlockerActiveAction != null)
            {
                setBlockerActiveAction(false, true);
            }
            this.view.UpdateScrollbarCurveObjs();
        }

        /// <summary>
        /// Wraps the event data in a new WebViewData and appends it to the view, wiring the same
        /// click delegate as the full list.
        /// </summary>
        private void OnBoomarkAdd(WebViewBookmarkDataAddEvent theEvent)
        {
            WebViewData item = new WebViewData(theEvent.Data);
            this.view.AddBookmark(item, this.OnEachBookmarkClicked);
        }

        private void OnBoomarkRemove(WebViewBookmarkDataRemoveEvent theEvent)
        {
            // The view receives a newly built item, not the instance it stored, so removal depends
            // on how the view matches items.
            WebViewData removeItem = new WebViewData(theEvent.Data);
            this.view.RemoveBookmark(removeItem);
        }

        public PDSContentWebpageBookmarksView view;

        private bool isDestory;

        /// <summary>
        /// Passed to the view for every bookmark, and invoked directly by the edit action.
        /// </summary>
        public Action<WebViewData> OnEachBookmarkClicked;

        public Action OnShowHideMenuClicked;

        /// <summary>
        /// The first argument is true while a fetch is pending and false once data is shown; every
        /// call in this class passes true as the second.
        /// </summary>
        public Action<bool, bool> SetBlockerActiveAction;

        private string editBoomarkTitleKey = "STRING_MessageMenu_Title_EditBookmark";

        private string editBoomarkInfoKey = "STRING_MessageMenu_Message_EditBookmark";

        private string editBoomarkCancelKey = "STRING_BtnHint_Cancel";

        private string editBoomarkGoKey = "STRING_MessageMenu_Btn_Go";

        /// <summary>
        /// Serialized, so the value set in the inspector overrides this default.
        /// </summary>
        [SerializeField]
        private string syncBookmarkUrl = "login?redirect_path=%2Flo-fi%2Fsettings%23bookmarks";

        [SerializeField]
        private GameObject UGUIConfirmCancelDialogPrefab;

        /// <summary>
        /// Not serialized; it holds the live dialog instance and blocks a second popup while set.
        /// </summary>
        private GameObject UGUIConfirmCancelDialog;

        [SerializeField]
        private RectTransform panelRoot;

        [SerializeField]
        public Sprite hintSprite;

        private string hintTitleKey = "STRING_MessageMenu_Title_ManageBookmark";

        private string hintInfoKey = "STRING_MessageMenu_Message_ManageBookmark";

        private string hintConfirmKey = "STRING_MessageMenu_Btn_OK";

        [SerializeField]
        private GameObject editBookmarkBotton;
    }
}
