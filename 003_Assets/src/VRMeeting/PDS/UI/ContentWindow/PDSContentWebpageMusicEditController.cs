/*
 * Drives the playlist editor panel. Each enable raises the blocker, clears the filter and starts a
 * coroutine that, one frame later, asks the music data center singleton for the list.
 * AfterGetMusics then fills the view, wiring item clicks to OnEachPlaylistClicked and deletes to
 * RemoveToPlaylist, and lowers the blocker. Search opens an on-screen keyboard through
 * keyboardInputHandler, whose submitted text filters the view, while SetShowSearchingAction shows
 * a searching state from opening until input or close. Disabling the panel clears the filter and
 * closes the keyboard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using SelteRen;
using static SelteRen.WebViewContentHandler;
using UnityEngine;
using VRMeeting.Lofi;
using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWebpageMusicEditController : MonoBehaviour
    {
        private void Awake()
        {
            Debug.Log("[PDSContentWebpageMusicEditController][Awake]");
        }

        private void OnDestroy()
        {
            Debug.Log("[PDSContentWebpageMusicEditController][OnDestroy]");
            this.isDestory = true;
        }

        /// <summary>
        /// The blocker goes up before the coroutine starts, so the panel stays blocked through the
        /// one-frame wait and the fetch.
        /// </summary>
        private void OnEnable()
        {
            Action<bool, bool> setBlockerActiveAction = this.SetBlockerActiveAction;
            if (setBlockerActiveAction != null)
            {
                setBlockerActiveAction(true, true);
            }
            this.view.ResetFilter();
            base.StartCoroutine(this.GetMusicCourtine());
        }

        /// <summary>
        /// Leaving the panel drops any keyword filter and the keyboard, so the next enable starts
        /// unfiltered.
        /// </summary>
        private void OnDisable()
        {
            this.view.ResetFilter();
            this.keyboardInputHandler.CloseKeyboard();
        }

        /// <summary>
        /// Yields one frame, so the scrollbar update and the fetch run after the frame in which the
        /// panel was enabled.
        /// </summary>
        private IEnumerator GetMusicCourtine()
        {
            yield return null;
            this.view.UpdateScrollbarCurveObjs();
            // The list reaches the view only through AfterGetMusics, which also lowers the
            // blocker.
            LofiMusicPlayerDataCenter.instance.GetMusics(delegate (List<Music> playlist)
            {
                this.AfterGetMusics(playlist);
            }, true);
            yield break;
        }

        /// <summary>
        /// Follows the same path as enabling the panel, without the one-frame delay, and clears the
        /// filter before fetching.
        /// </summary>
        public void RefreshPlaylist()
        {
            this.view.ResetFilter();
            Action<bool, bool> setBlockerActiveAction = this.SetBlockerActiveAction;
            if (setBlockerActiveAction != null)
            {
                setBlockerActiveAction(true, true);
            }
            this.view.UpdateScrollbarCurveObjs();
            LofiMusicPlayerDataCenter.instance.GetMusics(delegate (List<Music> playlist)
            {
                this.AfterGetMusics(playlist);
            }, true);
        }

        private void AfterGetMusics(List<Music> playlist)
        {
            // A click forwards the track to OnEachPlaylistClicked, which is invoked without a null
            // check and must be assigned. It then clears the filter and closes the keyboard.
            this.view.ShowPlaylist(playlist, delegate (Music clickedList)
            {
                this.OnEachPlaylistClicked(clickedList);
                this.view.ResetFilter();
                this.keyboardInputHandler.CloseKeyboard();
            }, delegate (Music deletedList)
            {
                // The row leaves the view only when RemoveToPlaylist calls its second argument
                // back. No third callback is given.
                LofiMusicPlayerDataCenter.instance.RemoveToPlaylist(deletedList, delegate
                {
                    this.view.RemovePlaylist(deletedList);
                    this.view.ResetFilter();
                    this.keyboardInputHandler.CloseKeyboard();
                }, null);
            });
            // Lowered after ShowPlaylist whatever the list holds, including an empty list.
            Action<bool, bool> setBlockerActiveAction = this.SetBlockerActiveAction;
            if (setBlockerActiveAction != null)
            {
                setBlockerActiveAction(false, true);
            }
            this.view.UpdateScrollbarCurveObjs();
        }

        public void OnAddTrackBtnClicked()
        {
            Debug.Log("[PDSContentWebpageMusicEditController][OnAddTrackBtnClicked]");
            // Sends a track with only its url set. The null-conditional call means nothing happens
            // if no listener is assigned.
            this.OnEachPlaylistClicked?.Invoke(new Music
            {
                url = "https://www.youtube.com"
            });
        }

        /// <summary>
        /// Unlike the bookmark panel's edit button, this one asks for confirmation first.
        /// </summary>
        public void OnEditBtnClicked()
        {
            this.PopupEditDialogInContentWindow(this.panelRoot);
        }

        /// <summary>
        /// Returns early if a dialog is still tracked or no prefab is set. Otherwise it builds a
        /// confirm/cancel dialog under parentRect whose Go button calls OnEditPlaylistGoClicked.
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
            this.UGUIConfirmCancelDialog.GetComponent<PSDDailogOverlayController>().SetCallback(new Action(this.OnEditPlaylistGoClicked), new Action(this.OnEditPlaylistCancelClick));
        }

        private void OnEditPlaylistCancelClick()
        {
        }

        private void OnEditPlaylistGoClicked()
        {
            // The URL is the web service domain for the login server with syncPlaylistUrl appended
            // as-is.
            string url = ViveSyncDomain.GetWebServiceDomain(ManagerComponent<WebRequestManager>.Instance.LoginServerUrl) + this.syncPlaylistUrl;
            Debug.Log("[PDSContentWebpagePlaylistController::OnEditPlalylistGoClicked] url: " + url);
            new WebViewData(url);
        }

        public void OnHitBtnClicked()
        {
            this.PopupHintDialogInContentWindow(this.panelRoot);
        }

        public void OnShowHidePlaylistMenuClicked()
        {
            Action onShowHideMenuClicked = this.OnShowHideMenuClicked;
            if (onShowHideMenuClicked == null)
            {
                return;
            }
            onShowHideMenuClicked();
        }

        /// <summary>
        /// Shows a confirm-only hint dialog with a 400 by 200 image and no cancel callback.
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

        public void OnSearchBtnClicked()
        {
            Debug.Log("[PDSContentWebpagePlaylistController::OnSearchBtnClicked]");
            // The keyboard opens pre-filled with the keyword already in the view, and the
            // searching state stays on until input is submitted or the keyboard closes.
            string keywordText = this.view.GetKeywordText();
            Action<bool> setShowSearchingAction = this.SetShowSearchingAction;
            if (setShowSearchingAction != null)
            {
                setShowSearchingAction(true);
            }
            this.keyboardInputHandler.OnInputBtnClicked += this.OnkeyboardInputClicked;
            this.keyboardInputHandler.OnKeyboardClosed += this.OnKeyboardClosed;
            this.keyboardInputHandler.OpenKeyboard(keywordText);
        }

        /// <summary>
        /// Filters the view by the submitted text, then hides the searching state.
        /// </summary>
        private void OnkeyboardInputClicked(object sender, string nowInput)
        {
            Debug.Log("[PDSContentWebpagePlaylistController::OnkeyboardInputClicked] input: " + nowInput);
            this.view.FilterByKeyword(nowInput);
            Action<bool> setShowSearchingAction = this.SetShowSearchingAction;
            if (setShowSearchingAction == null)
            {
                return;
            }
            setShowSearchingAction(false);
        }

        /// <summary>
        /// Closing without submitting hides the searching state but leaves the current filter
        /// unchanged.
        /// </summary>
        private void OnKeyboardClosed(object sender, EventArgs args)
        {
            Debug.Log("[PDSContentWebpagePlaylistController::OnKeyboardClosed]");
            Action<bool> setShowSearchingAction = this.SetShowSearchingAction;
            if (setShowSearchingAction == null)
            {
                return;
            }
            setShowSearchingAction(false);
        }

        public PDSContentWebpageMusicEditView view;

        private bool isDestory;

        public Action<Music> OnEachPlaylistClicked;

        public Action OnShowHideMenuClicked;

        /// <summary>
        /// The first argument is true while the playlist is loading and false once it is shown; the
        /// second is always true here.
        /// </summary>
        public Action<bool, bool> SetBlockerActiveAction;

        /// <summary>
        /// Called with true when search starts and with false on input or close.
        /// </summary>
        public Action<bool> SetShowSearchingAction;

        private string editBoomarkTitleKey = "STRING_MessageMenu_Title_EditBookmark";

        private string editBoomarkInfoKey = "STRING_MessageMenu_Message_EditBookmark";

        private string editBoomarkCancelKey = "STRING_BtnHint_Cancel";

        private string editBoomarkGoKey = "STRING_MessageMenu_Btn_Go";

        /// <summary>
        /// Serialized, so the value set in the inspector overrides this default.
        /// </summary>
        [SerializeField]
        private string syncPlaylistUrl = "login?redirect_path=%2Flo-fi%2Fsettings%23playlist";

        [SerializeField]
        private GameObject UGUIConfirmCancelDialogPrefab;

        private GameObject UGUIConfirmCancelDialog;

        [SerializeField]
        private RectTransform panelRoot;

        [SerializeField]
        public Sprite hintSprite;

        private string hintTitleKey = "STRING_MessageMenu_Title_ManagePlaylist";

        private string hintInfoKey = "STRING_MessageMenu_Message_ManagePlaylist";

        private string hintConfirmKey = "STRING_MessageMenu_Btn_OK";

        /// <summary>
        /// Used without null checks in OnDisable, the search handlers and the item callbacks, so it
        /// must be assigned.
        /// </summary>
        [SerializeField]
        private PDSContentWindowKeyboardInputHandler keyboardInputHandler;
    }
}
