/*
 * Drives a floating editor for one annotation: it shows the parent annotation's text and owner
 * name in a view, opens a shared multi-language keyboard next to itself and mirrors what is typed
 * into the view. Closing takes one of two paths. Saving sends the keyboard text to the server
 * through the parent, while cancelling clears the editing user id on the server; both then
 * broadcast an end-editing message with a millisecond timestamp and hand off to
 * CloseWithoutUpdateContentToServer, which restores the parent annotation, releases it and raises
 * a close event. SetParentAnnotation must run before the keyboard or close handlers, which read
 * parentAnnotation directly.
 */
using System;
using System.Collections.Generic;
using VRMeeting;
using VRMeeting.Menu;
using VRMeeting.Session;
using VRMeeting.Events.Annotation;
using UnityEngine;
using UnityEngine.EventSystems;
using CommonComponent;

namespace VRMeeting.PDS.Tool.Annotation
{
    public class PDSNewAnnotationEditorUiController : MonoBehaviour
    {
        /// <summary>
        /// View that displays the content text and user name; it is also the text buffer the non-VR
        /// keystroke handler edits.
        /// </summary>
        [SerializeField]
        private PDSNewAnnotationEditorUiView menuView;

        //////////////////////////////////////////////////////////////////////////
        // System Level
        //////////////////////////////////////////////////////////////////////////
        // UserData
        private PDSNewAnnotationMenuController parentAnnotation;
        public PDSNewAnnotationMenuController ParentAnnotation { get { return parentAnnotation; } }

        /// <summary>
        /// Set to true just before the keyboard is closed on either close path, and back to false
        /// when the server reply (success or error) arrives.
        /// </summary>
        private bool isCloseAndUpdating = false;

        /// <summary>
        /// Set only by OnDestroy; it stops CloseWithoutUpdateContentToServer from raising the close
        /// event for a destroyed editor.
        /// </summary>
        private bool isDestroyed = false;

        //////////////////////////////////////////////////////////////////////////
        // Public Method
        //////////////////////////////////////////////////////////////////////////
        public void SetParentAnnotation(PDSNewAnnotationMenuController inAnno)
        {
            Debug.Log("[PDSNewAnnotationEditorUiController][SetParentAnnotation][Enter]");
            // A null argument is accepted and only stores null; the view is then left unchanged.
            parentAnnotation = inAnno;

            if (null != parentAnnotation)
            {
                Debug.Log("[PDSNewAnnotationEditorUiController][SetParentAnnotation] parent annotation guid : " + parentAnnotation.DataModel.GetData().guid);
                menuView.SetContentTexts(parentAnnotation.DataModel.GetData().content);
                menuView.SetUserName(parentAnnotation.DataModel.GetData().ownerName);
            }
            Debug.Log("[PDSNewAnnotationEditorUiController][SetParentAnnotation][Leave]");
        }

        public void ShowInFrontOfHmd()
        {
            menuView.ShowInFrontOfHmd();
        }

        public void ShowKeyboard()
        {
            Debug.Log("[PDSNewAnnotationEditorUiController][ShowKeyboard][Enter]");
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);

            // The keyboard is placed 0.4 m below and 0.3 m against this editor's forward
            // direction. For example, an editor at (0, 1.5, 2) facing +z gives (0, 1.1, 1.7). It
            // is scaled to 0.0005 and pitched 50 degrees further around x.
            Vector3 pos = this.transform.position + new Vector3(0f, -0.4f, 0f) + (this.transform.forward * -0.3f);
            Vector3 scale = Vector3.one * 0.0005f;
            Vector3 rot = (this.transform.rotation.eulerAngles) + (new Vector3(50, 0, 0));


            // Non-VR mode routes keys to OnViewerCanvasEnterKeyPressed, which edits the view text
            // itself, and passes no dirty, open or close callbacks and no parent transform. VR
            // mode instead mirrors the keyboard's string into the view through
            // OnKeyboardInputChange.
            if (VRSystem.instance.IsNonVRMode)
            {
                // This object's instance id keys the keyboard; CloseKeyboard and OnKeyboardClosed
                // use the same id to match it.
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(this.gameObject.GetInstanceID(), pos, scale, rot,
                                                                                  CurrentKeyboardPlace.Room, false,
                                                                                  OnKeyboardCloseBtnClicked, OnViewerCanvasEnterKeyPressed, null, null, null, false, null);

                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
            }
            else
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(this.gameObject.GetInstanceID(), pos, scale, rot,
                                                                                  CurrentKeyboardPlace.Room, false,
                                                                                  OnKeyboardCloseBtnClicked, OnEnterKeyPressed, OnInputDirty, OnKeyboardOpened, OnKeyboardClosed, true, this.gameObject.transform);

                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(OnKeyboardInputChange);
            }
            Debug.Log("[PDSNewAnnotationEditorUiController][ShowKeyboard][Leave]");
        }

        public void SetParentAnnoContentToKeyboard()
        {
            Debug.Log("[PDSNewAnnotationEditorUiController][SetParentAnnoContentToKeyboard]");
            // Requires a parent annotation; it loads the stored content into the keyboard so
            // editing starts from the saved text.
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(parentAnnotation.DataModel.GetData().content);
        }

        //////////////////////////////////////////////////////////////////////////
        // User Action Method
        //////////////////////////////////////////////////////////////////////////
    
        public void OnCloseBtnClick()
        {
            Debug.Log("[PDSNewAnnotationEditorUiController][OnCloseBtnClick][Enter]");
            // The saved text is read from the keyboard before it is closed, not from the view.
            string newText = ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetText();

            // Close Keyboard
            Debug.Log("[PDSNewAnnotationEditorUiController][OnCloseBtnClick] Text changed, need to update to server");
            isCloseAndUpdating = true;
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.gameObject.GetInstanceID());

            // the act of close keyboard will set keyboard visible = false that cause CannotBeSelectedByPointer() always remain true.
            // so here try to clear user data will cause a problem that previous row set false and after row set true
            // which will result in set false(created by user previous row)-> set false(called by close keyboard) -> set true(created by user after row)
            // at this time, we receive set false request and set visible false to CannotBeSelectedByPointer()
            // which leads to wrong result.
            parentAnnotation.DataModel.ClearEditorData();

            // The guid is copied now so the completion callback can still send it even if
            // parentAnnotation has been set to null by then, for example by OnDestroy.
            string tempParentAnnGuid = parentAnnotation.DataModel.GetData().guid;
            UpdateContentToServer(newText, () =>
             {
                 Debug.Log("[PDSNewAnnotationEditorUiController][OnCloseBtnClick] Update complete");
                 isCloseAndUpdating = false;

                 //// Send message to tell others stop editing and update current content properly.
                 Multiplayer.VRMeetingMultiplayerManager.instance.SendEndEditingAnnotationMessage(tempParentAnnGuid, GetTimeStampInMiliSec());
                 // The end-editing message goes out first; the parent is then restored and
                 // released.
                 CloseWithoutUpdateContentToServer();
             });

            Debug.Log("[PDSNewAnnotationEditorUiController][OnCloseBtnClick][Leave]");
        }

        public void CloseWithoutUpdateContentToServer()
        {
            Debug.Log("[PDSNewAnnotationEditorUiController][CloseWithoutUpdateContentToServer][Enter]");
            if (null != parentAnnotation)
            {
                // These steps restore the parent: it is no longer marked as edited by this user,
                // it is shown again, its black blockers are hidden and drag and scale are
                // re-enabled.
                parentAnnotation.IsEditingBySelf = false;

                // Show Parent Annotation
                parentAnnotation.SetVisible(true);

                // Disable the black blocker of Parent Annotation
                Debug.Log("[PDSNewAnnotationEditorUiController][CloseWithoutUpdateContentToServer] Disable the black blocker of annotation");
                parentAnnotation.MenuView.ShowBlackBlockers(false);

                //// Enable drag and scale
                parentAnnotation.SetEnableDragAndScale(true);

                // Releasing the parent means a repeated call skips the restore steps, but it still
                // raises the close event unless destroyed.
                parentAnnotation = null;
            }

            if(false == isDestroyed)
            {
                EventBus.TriggerEvent(new PDSCloseAnnotationEditorEvent());
            }

            Debug.Log("[PDSNewAnnotationEditorUiController][CloseWithoutUpdateContentToServer][Leave]");
        }



        //////////////////////////////////////////////////////////////////////////
        // Callback Method
        //////////////////////////////////////////////////////////////////////////
        private void UpdateContentToServer(string inNewText, CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[PDSNewAnnotationEditorUiController][UpdateContentToServer][Enter]");
            // The completion callback is passed on unchanged, so it runs when the parent's update
            // reports back.
            parentAnnotation.UpdateAnnotationContentsDataToServer(inNewText, inCb);
            Debug.Log("[PDSNewAnnotationEditorUiController][UpdateContentToServer][Leave]");
        }

        private void OnKeyboardCloseBtnClicked()
        {
            Debug.Log("[PDSNewAnnotationEditorUiController][OnKeyboardCloseBtnClicked][Enter]");
            // set user id empty to server that represents current user no more edit this annotation
            SetAnnotationEditingUserIdInputData input = new SetAnnotationEditingUserIdInputData();
            input.belongRoomToken = parentAnnotation.DataModel.GetData().belongRoomToken;
            input.guid = parentAnnotation.DataModel.GetData().guid;
            input.editingUserId = "";

            // As in OnCloseBtnClick, editor data is cleared before the keyboard is closed.
            parentAnnotation.DataModel.ClearEditorData();

            isCloseAndUpdating = true;
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.gameObject.GetInstanceID());

            VrMeetingWebServiceHelperForAnnotation helper = new VrMeetingWebServiceHelperForAnnotation();
            // The success and error handlers do the same cleanup, so the editor closes and others
            // are told editing ended whether or not the request succeeds.
            helper.SetAnnotationEditingUserRequest(input, (SingleAnnotationData inData) =>
            {
                Debug.Log("[PDSNewAnnotationEditorUiController][OnKeyboardCloseBtnClicked] SetAnnotationEditingUserRequest complete");
                isCloseAndUpdating = false;

                //// Send message to tell others stop editing and update current content properly.
                Multiplayer.VRMeetingMultiplayerManager.instance.SendEndEditingAnnotationMessage(input.guid, GetTimeStampInMiliSec());
                CloseWithoutUpdateContentToServer();
            }, (string inErr) =>
            {
                Debug.LogError("[PDSNewAnnotationEditorUiController][OnKeyboardCloseBtnClicked] SetAnnotationEditingUserRequest err : " + inErr);
                isCloseAndUpdating = false;

                //// Send message to tell others stop editing and update current content properly.
                Multiplayer.VRMeetingMultiplayerManager.instance.SendEndEditingAnnotationMessage(input.guid, GetTimeStampInMiliSec());
                CloseWithoutUpdateContentToServer();
            });

            Debug.Log("[PDSNewAnnotationEditorUiController][OnKeyboardCloseBtnClicked][Leave]");
        }

        private void OnEnterKeyPressed(VRMeeting.Menu.MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            // Only the OUTPUT key saves and closes; every other key type is ignored here.
            if (VRMeeting.Menu.MultiLanguageKeyboardBaseController.KeyType.OUTPUT == keyType)
            {
                Debug.Log("[PDSNewAnnotationEditorUiController][OnEnterKeyPressed] User press enter, save and close the editor");
                OnCloseBtnClick();
            }
        }

        private void OnKeyboardInputChange(string inStr)
        {
            // VR-mode mirror: the whole current keyboard string replaces the view text on each
            // change.
            menuView.SetContentTexts(inStr);
        }

        private void OnInputDirty(bool isDirty)
        {

        }

        private void OnKeyboardOpened(object sender, System.EventArgs args)
        {
        }

        private void OnKeyboardClosed(object sender, System.EventArgs args)
        {
            // The keyboard manager is shared, so this editor saves and closes only when the
            // keyboard currently registered under its own instance id is the one that closed.
            if(ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetCurrentKeyboardID() == this.gameObject.GetInstanceID())
            {
                OnCloseBtnClick();
            }
        }

        private void OnViewerCanvasEnterKeyPressed(VRMeeting.Menu.MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            // Backspace drops the last character, so "abc" becomes "ab". Empty text stays empty.
            if (VRMeeting.Menu.MultiLanguageKeyboardBaseController.KeyType.BACKSPACE == keyType) // Process Backspace action
            {
                string curText = menuView.GetContentTexts();
                if (curText.Length > 0)
                {
                    curText = curText.Remove(curText.Length - 1, 1);
                }
                menuView.SetContentTexts(curText);
            }
            else if (VRMeeting.Menu.MultiLanguageKeyboardBaseController.KeyType.NONE == keyType) // Process text typing with space
            {
                // NONE keys append the entered string to the current view text.
                string curText = menuView.GetContentTexts() + enterString;
                menuView.SetContentTexts(curText);
            }
            else if (VRMeeting.Menu.MultiLanguageKeyboardBaseController.KeyType.ENTER == keyType)
            {
                // ENTER saves and closes, the same as the close button.
                OnCloseBtnClick();
            }
        }

        void OnDestroy()
        {
            // The flag and the null parent stop later callbacks from raising the close event or
            // restoring the parent after destruction.
            isDestroyed = true;
            parentAnnotation = null;
        }

        //////////////////////////////////////////////////////////////////////////
        // private helper method
        //////////////////////////////////////////////////////////////////////////
        private long GetTimeStampInMiliSec()
        {
            // Milliseconds since the Unix epoch in UTC, with the fraction truncated by the cast.
            // For example, 1.5005 s after the epoch gives 1500.
            return (long)(DateTime.UtcNow - timeOf1970).TotalMilliseconds;
        }
        /// <summary>
        /// Unix epoch as a UTC DateTime, so subtracting it from DateTime.UtcNow compares two UTC
        /// values.
        /// </summary>
        private readonly System.DateTime timeOf1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    }
}
