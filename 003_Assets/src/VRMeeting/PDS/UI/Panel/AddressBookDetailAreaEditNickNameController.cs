/*
 * Drives the edit-nickname page for one friend. SetTargetUser loads the friend's nickname and
 * switches the view between its add and edit states. Keyboard input that passes validation becomes
 * targetNickName, and saving or removing sends the nickname to the address-book data manager. On
 * success, the callback updates the local friend list, raises a friend-list update event, and
 * refreshes whichever address-book tab is active. SetTargetUser has to run before a save or the
 * back button, because the request, its callback and backCallback all use currentUser.
 */
using VRMeeting.AddressBook;
using System;
using UnityEngine;

using FriendGraph;
using SmartLocalization;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookDetailAreaEditNickNameController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookContactListController addressBookContactListController;
        public Action<IUserRelationship> backCallback = null;
        IUserRelationship currentUser = null;
        /// <summary>
        /// Nickname to be saved. It starts as the friend's current nickname and is replaced only by
        /// keyboard text that passes CheckNickName.
        /// </summary>
        string targetNickName = "";
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;
        [SerializeField]
        private AddressBookDialogManager addressBookDialogManager;
        /// <summary>
        /// Upper bound on nickname length in characters, used by CheckInputtingNickNameLength.
        /// </summary>
        private const int MAX_NICk_NAME_LENGTH = 30;
        private bool isEditNickNameMode = false;
        [SerializeField]
        private BaseKeyBoardSpawner keyboardSpawner;

        public string TargetNickName
        {
            get
            {
                return targetNickName;
            }
        }

        public void ClearCallbacks()
        {
            backCallback = null;
        }

        /// <summary>
        /// Clears the callbacks and the pending nickname, and blanks the view's title, placeholder
        /// and error hint.
        /// </summary>
        public void ResetData()
        {
            ClearCallbacks();
            targetNickName = "";
            isEditNickNameMode = false;
            addressBookDetailAreaView.SetEditNickNameTitle("");
            addressBookDetailAreaView.SetChangedNickNameUiMode(false);
            addressBookDetailAreaView.SetEditNickNameInputFieldPlaceHolder("");
            addressBookDetailAreaView.SetNickNameErrorHintText("");
        }

        /// <summary>
        /// A null or empty nickname gives the "Add nickname" layout with a cleared input. Any other
        /// value gives "Edit nickname", with the current nickname shown both as placeholder and as
        /// input text.
        /// </summary>
        public void SetTargetUser(IUserRelationship targetUser)
        {
            addressBookDetailAreaView.DisableUserProfileOptionsMenu();
            currentUser = targetUser;
            targetNickName = currentUser.NickName;
            if (string.IsNullOrEmpty(targetNickName))
            {
                addressBookDetailAreaView.SetEditNickNameTitle("Add nickname");
                addressBookDetailAreaView.SetChangedNickNameUiMode(false);
                addressBookDetailAreaView.ResetNickNameInputField();
            }
            else
            {
                addressBookDetailAreaView.SetEditNickNameTitle("Edit nickname");
                addressBookDetailAreaView.SetChangedNickNameUiMode(true);
                addressBookDetailAreaView.SetEditNickNameInputFieldPlaceHolder(targetNickName);
                addressBookDetailAreaView.SetNickNameToInputField(targetNickName);
            }
        }

        /// <summary>
        /// The parameter shadows the field, and passing "" is how the remove flow clears the
        /// nickname. The request is stamped with the current Unix time in milliseconds.
        /// </summary>
        private void SetNickName(string targetNickName)
        {
            VRMeetingAddressBookDataManager.instance.SetFriendNickName(currentUser.Iri, targetNickName, 
                DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    delegate (FriendGraph.FriendGraphSession session, long requestTime, IUser response)
                    {
                        Debug.Log("[AddressBookDetailAreaEditNickNameController][OnSaveNickNameButtonPress][onCompleted]  NickName=" + response.NickName);

                        VRMeetingAddressBookDataManager.instance.UpdateFriendNickNameToFriendList(currentUser.Iri, response.NickName);

                        // trigger event: friend list update 
                        CommonComponent.EventBus.TriggerEvent<FriendGraphFriendListUpdateItem>(
                            new FriendGraphFriendListUpdateItem(TargetUI.NICKNAME, currentUser, response.NickName));

                        // On the contact or favorite tab, only the friend list is refreshed. On
                        // the chat tab, the chat list is refreshed and then backCallback runs. On
                        // any other tab, neither happens.
                        if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.ContactList) ||
                            PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.FavoriteList))
                        {
                            CommonComponent.EventBus.TriggerEvent<FriendGraphFriendListRefresh>(new FriendGraphFriendListRefresh());
                        }
                        else if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat))
                        {
                            CommonComponent.EventBus.TriggerEvent<FriendGraphChatListRefresh>(new FriendGraphChatListRefresh());
                            backCallback?.Invoke(currentUser);
                        }
                    },
                    delegate (FriendGraph.FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                    {
                        // On failure the error is only logged; the view and targetNickName are
                        // left unchanged.
                        Debug.LogError("[AddressBookDetailAreaEditNickNameController][OnSaveNickNameButtonPress][onFailed]  errorResponse=" + errorResponse.Msg);
                    }
            );
        }

        /// <summary>
        /// Without a keyboard spawner, only the placeholder is set. The current text and OnKeyPress
        /// are handed to the keyboard only when IsCurrentKeyboardUsed reports true.
        /// </summary>
        public void OnNickNameInputFieldPress()
        {
            addressBookDetailAreaView.SetEditNickNameInputFieldPlaceHolder(targetNickName);
            if (keyboardSpawner != null)
            {
                MultiLanguageKeyboardManager.Instance.SetPrivate(false);
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
                if (keyboardSpawner.IsCurrentKeyboardUsed())
                {
                    MultiLanguageKeyboardManager.Instance.SetText(targetNickName);
                    MultiLanguageKeyboardManager.Instance.SetKeyPressedCallback(OnKeyPress);
                }
            }
        }

        /// <summary>
        /// Every key raises a click event and switches the view to changed mode, but only OUTPUT or
        /// ENTER commits text. For example, 31 characters on ENTER fail the length check, so the
        /// error hint is shown and targetNickName keeps its old value.
        /// </summary>
        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            CommonComponent.EventBus.TriggerEvent<ClickEvent>(new ClickEvent());
            addressBookDetailAreaView.SetChangedNickNameUiMode(true);
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                if (CheckNickName(text))
                {
                    targetNickName = text;
                    addressBookDetailAreaView.SetNickNameToInputField(targetNickName);
                }
            }
        }

        /// <summary>
        /// The emptiness check runs before the length check, and passing both clears any earlier
        /// error hint.
        /// </summary>
        private bool CheckNickName(string value)
        {
            if (!CheckInputtingNickNameNotEmpty(value))
            {
                addressBookDetailAreaView.SetNickNameErrorHintText("STRING_AddressBook_Chat_Edit_Group_Name_Warning");
                return false;
            }

            if (!CheckInputtingNickNameLength(value))
            {
                addressBookDetailAreaView.SetNickNameErrorHintText("STRING_AddressBook_NameExceedLimit");
                return false;
            }

            addressBookDetailAreaView.SetNickNameErrorHintText("");
            return true;
        }

        /// <summary>
        /// Null, "" and a lone "\n" count as empty. A string of spaces passes.
        /// </summary>
        private bool CheckInputtingNickNameNotEmpty(string value)
        {
            if (!string.IsNullOrEmpty(value) && value != "\n")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: 30 characters pass and 31 fail. When called from CheckNickName, the Length &gt;
        /// 0 part already holds because of the emptiness check.
        /// </summary>
        private bool CheckInputtingNickNameLength(string value)
        {
            if ((value.Length) > 0 && (value.Length <= MAX_NICk_NAME_LENGTH))
            {
                return true;
            }
            return false;
        }

        public void OnBackButtonPress()
        {
            backCallback?.Invoke(currentUser);
        }

        /// <summary>
        /// Saves whatever targetNickName holds at this moment, which is the friend's current
        /// nickname if nothing was committed from the keyboard.
        /// </summary>
        public void OnSaveNickNameButtonPress()
        {
            keyboardSpawner.CloseInRoomKeyboard();
            SetNickName(targetNickName);

        }

        /// <summary>
        /// Asks for confirmation first. Confirm sends an empty nickname and closes both dialogs,
        /// while cancel only closes them.
        /// </summary>
        public void OnRemoveNickNameButtonPress()
        {
            addressBookDetailAreaView.DisableUserProfileOptionsMenu();
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
            "STRING_AddressBook_Detail_Dialog_Remove_NickName_Title", "", "STRING_AddressBook_Detail_Dialog_Remove_NickName_Content", "",
            "STRING_AddressBook_Common_Remove_Button", "", "STRING_BtnHint_Cancel", "",
            delegate ()
            {
                Debug.Log("[AddressBookDetailAreaEditNickNameController][OnnRemoveNickNameConfirm] remove nicekname");
                SetNickName("");
                addressBookDialogManager.CloseDialog();
                addressBookDialogManager.CloseWaitDialog();
            },
            delegate ()
            {
                Debug.Log("[AddressBookDetailAreaEditNickNameController][OnnRemoveNickNameCancel] cancel pressed.");
                addressBookDialogManager.CloseDialog();
                addressBookDialogManager.CloseWaitDialog();
            });
        }
    }
}
