/*
 * Drives one user row in the roles and permissions list. SetupData stores the user, reads mute
 * state from the voice chat manager and derives a role; later setters overwrite that role as the
 * user's status changes, and each change is pushed to the localization helper for display. Clicks
 * on the row and on its pop-up dialog are forwarded, with the row's user, to public Action fields
 * that the list owner assigns. CompareTo lets rows be sorted by role, then by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Users;
using VRMeeting.Utils;

namespace VRMeeting.HostControl.UI
{    
    public class RolesAndPermissionsUserItemCtrl : MonoBehaviour, IComparable
    {
        private static readonly string TAG = "RolesAndPermissionsUserItemCtrl";
        [SerializeField]
        private RolesAndPermissionsUserItemView view;
        [SerializeField]
        private IndividualLockStateCtrl lockStateCtrl;
        [SerializeField]
        private RoleTypeLocalizationHelper localizationHelper;
        [SerializeField]
        private RectTransform dialogRootRect;
        [SerializeField]
        private BoxCollider dialogCollider;

        private User user;
        /// <summary>
        /// True when this row is the space owner, as passed to SetupData. This differs from
        /// user.IsHost, which the role logic treats as co-owner.
        /// </summary>
        private bool isHost = false;
        private bool isMe = false;
        private UserRoles role;
        private bool isOffline = false;
        /// <summary>
        /// Set by SetControlable; it gates the row's buttons and, for other users' rows, the
        /// lock-state display.
        /// </summary>
        private bool isControlable = false;
        /// <summary>
        /// Starts true and is combined with the self and offline checks whenever the item button's
        /// enabled state is recomputed.
        /// </summary>
        private bool isAllowPrivateTalk = true;

        public bool IsHost { get { return this.isHost; } }
        public string Username { get { return this.user.Profile.Name; } }
        public UserRoles Role { get { return this.role; } }

        public string CurrentUserId { get { return this.user.Profile.Id; } }

        /// <summary>
        /// The bool is true when the dialog opens and false when it closes.
        /// </summary>
        public Action<User, bool> OnMoreCtrlAction;
        public Action<User> OnOpenDialogAction;
        public Action<User> OnAssignCoOwnerAction;
        public Action<User> OnRemoveCoOwnerAction;
        public Action<User> OnKickUserAction;
        public Action<User> OnPrivateTalkAction;

        /// <summary>
        /// Must run before any member that reads user, such as Username, CompareTo or SetLockState.
        /// The role is chosen in this order: the space owner is Owner; otherwise a guest is
        /// ExternalGuest or Guest; otherwise user.IsHost makes CoOwner; anyone else is Member.
        /// </summary>
        public void SetupData(User user, bool isMe, bool isSpaceOwner)
        {
            this.isMe = isMe;
            this.user = user;
            var userId = user.Profile.Id;

            bool isMute;
            // The local player's mute state comes from a different query than a remote player's,
            // which is looked up by user id.
            if(true == this.isMe)
            {
                isMute = VRMeetingVoiceChatManager.instance.IsLocalPlayerMute();
            }
            else
            {
                isMute = VRMeetingVoiceChatManager.instance.IsRemotePlayerMute(userId);
            }            
            this.SetIsMute(isMute);

            this.isHost = isSpaceOwner;

            // Neither the owner's row nor the local user's own row shows management buttons, and
            // the own row can't be clicked.
            this.view.SetBtnRootActive(!this.isHost && !this.isMe);
            this.view.SetControlDialogRootActive(false);
            this.view.SetUserItemBtnEnable(!this.isMe);

            if (this.isHost)
            {
                this.role = UserRoles.Owner;
            }
            else
            {
                if (true == user.IsGuest)
                {
                    if (user.IsExternalGuest)
                        this.role = UserRoles.ExternalGuest;
                    else
                        this.role = UserRoles.Guest;
                }
                else
                {
                    if (true == user.IsHost)
                    {
                        this.role = UserRoles.CoOwner;
                    }
                    else
                    {
                        this.role = UserRoles.Member;
                    }
                }
            }

            this.localizationHelper.SetUserRoles(user, this.role, this.isMe);
            Debug.Log(string.Format("[{0}::SetupData] userId: {1} isMe: {2} role: {3} isHost: {4} isMute: {5}", TAG, userId, isMe, this.role, this.isHost, isMute));
        }
        /// <summary>
        /// Only rewrites the role; false falls back to Member without checking the user's guest
        /// status. SetIsGuest and SetIsExternalGuest follow the same pattern.
        /// </summary>
        public void SetCoOwner(bool isCoOwner)
        {
            if (isCoOwner)
            {
                this.role = UserRoles.CoOwner;
            }
            else
            {
                this.role = UserRoles.Member;
            }

            this.localizationHelper.SetUserRoles(user, this.role, this.isMe);
        }
        public void SetIsGuest(bool isGuest)
        {   
            if (isGuest)
            {
                this.role = UserRoles.Guest;
            }
            else
            {
                this.role = UserRoles.Member;
            }
            this.localizationHelper.SetUserRoles(user, this.role, this.isMe);
        }
        public void SetIsExternalGuest(bool isExternalGuest)
        {
            if (isExternalGuest)
            {
                this.role = UserRoles.ExternalGuest;
            }
            else
            {
                this.role = UserRoles.Member;
            }
            this.localizationHelper.SetUserRoles(user, this.role, this.isMe);
        }

        /// <summary>
        /// Shows the buttons when controllable and not the owner's row, and closes any open dialog.
        /// </summary>
        public void SetControlable(bool isEnable)
        {
            this.isControlable = isEnable;
            this.view.SetBtnRootActive(this.isControlable && !this.isHost);
            this.view.SetControlDialogRootActive(false);
        }
        /// <summary>
        /// The item button needs every condition to hold; the status and more buttons follow
        /// isEnable alone.
        /// </summary>
        public void SetEnable(bool isEnable)
        {
            this.view.SetUserItemBtnEnable(isEnable && this.isAllowPrivateTalk && !this.isMe && !this.isOffline);

            this.view.SetStatusBtnEnable(isEnable);
            this.view.SetMoreBtnEnable(isEnable);
        }
        public void UpdateName(string name)
        {
            this.localizationHelper.UpdateUserName(name);
        }

        /// <summary>
        /// Hides the lock panel when data is missing, for the owner's or a co-owner's row, and for
        /// another user's row that isn't controllable. Otherwise it is shown only if at least one
        /// of the nine lock flags is set.
        /// </summary>
        public void SetLockState(HostControlIndividualUserData userData)
        {
            if (null == userData || this.isHost || this.user.IsHost || (!this.isMe && !this.isControlable))
            {
                this.lockStateCtrl.SetDialogActive(false);
                return;
            }
            if (userData.IsLockShare || userData.IsLockTeleport || userData.IsLockToSeat || userData.IsMute || userData.IsLockAnnotation ||
                userData.IsLockDrawingPen || userData.IsLockEmoji || userData.IsLockLaserPen || userData.IsLockSnapshot)
            {
                this.lockStateCtrl.SetDialogActive(true);
                this.lockStateCtrl.SetLockState(userData);
            }
            else
            {
                this.lockStateCtrl.SetDialogActive(false);
            }
        }
        public void SetActive(bool isActive)
        {
            if (this.gameObject.activeSelf != isActive)
            {
                this.gameObject.SetActive(isActive);
            }
        }
        /// <summary>
        /// Exactly one of the two icons is visible.
        /// </summary>
        public void SetIsMute(bool isMute)
        {
            this.view.SetMicIconActive(!isMute);
            this.view.SetMuteIconActive(isMute);
        }
        /// <summary>
        /// Offline hides the whole mic area and disables the item button.
        /// </summary>
        public void SetIsOffline(bool isOffline)
        {
            this.isOffline = isOffline;
            this.view.SetMicIconRootActive(!this.isOffline);
            this.view.SetUserItemBtnEnable(this.isAllowPrivateTalk && !this.isMe && !this.isOffline);
        }

        /// <summary>
        /// Orders by the enum value of Role, then by Username using string.CompareTo; for example,
        /// two Member rows named Amy and Ben sort Amy first. An object of another type throws
        /// InvalidCastException, and a null target throws when its Role is read.
        /// </summary>
        public int CompareTo(object target)
        {
            RolesAndPermissionsUserItemCtrl targetItem = (RolesAndPermissionsUserItemCtrl)target;
            int result = this.Role.CompareTo(targetItem.Role);
            if (result == 0) {
                return this.Username.CompareTo(targetItem.Username);
            }
            return result;
        }
        public void CloseMoreCtrlDialog()
        {
            this.view.SetControlDialogRootActive(false);
        }

        public void SetAllowPrivateTalk(bool isAllowPrivateTalk)
        {
            this.isAllowPrivateTalk = isAllowPrivateTalk;
            this.view.SetUserItemBtnEnable(isAllowPrivateTalk && !this.isMe && !this.isOffline);
        }



        /// <summary>
        /// OnPrivateTalkAction is invoked without a null check, so it must be assigned before the
        /// row is clicked.
        /// </summary>
        public void OnItemClick()
        {
            this.OnPrivateTalkAction(this.user);
            this.view.SetControlDialogRootActive(false);
        }

        /// <summary>
        /// Toggles the dialog; OnMoreCtrlAction is also called without a null check. On open, the
        /// open-dialog button shows for guests or non-co-owners, assign shows for non-guests who
        /// aren't co-owners, remove shows for non-guest co-owners, and kick always shows.
        /// </summary>
        public void OnMoreBtnClick()
        {
            if (this.view.IsControlDialogOpen)
            {
                this.view.SetControlDialogRootActive(false);
                this.OnMoreCtrlAction(this.user, false);
            }
            else
            {
                this.view.SetControlDialogRootActive(true);
                this.view.SetOpenDialogBtnActive(this.user.IsGuest || !this.user.IsHost);
                this.view.SetAssignCoOwnerBtnActive(!this.user.IsGuest && !this.user.IsHost);
                this.view.SetRemoveCoOwnerBtnActive(!this.user.IsGuest && this.user.IsHost);
                this.view.SetKickUserBtnActive(true);
                // Resized after the buttons are chosen, so the collider follows the dialog's size
                // with that set of buttons.
                this.StartCoroutine(this.ResizeDialogCollider());

                this.OnMoreCtrlAction(this.user, true);
            }
        }
        /// <summary>
        /// These handlers tolerate a missing listener and always close the dialog.
        /// </summary>
        public void OnOpenDialogBtnClick()
        {
            this.OnOpenDialogAction?.Invoke(this.user);
            this.view.SetControlDialogRootActive(false);
        }
        public void OnAssignCoOwnerBtnClick()
        {
            this.OnAssignCoOwnerAction?.Invoke(this.user);
            this.view.SetControlDialogRootActive(false);
        }
        public void OnRemoveCoOwnerBtnClick()
        {
            this.OnRemoveCoOwnerAction?.Invoke(this.user);
            this.view.SetControlDialogRootActive(false);
        }
        public void OnKickUserBtnClick()
        {
            this.OnKickUserAction?.Invoke(this.user);
            this.view.SetControlDialogRootActive(false);
        }

        /// <summary>
        /// Waits for the end of the frame so the newly shown dialog's rect has been laid out, then
        /// copies its width and height into the collider while keeping its depth.
        /// </summary>
        private IEnumerator ResizeDialogCollider()
        {
            yield return new WaitForEndOfFrame();

            float width = this.dialogRootRect.rect.width;
            float height = this.dialogRootRect.rect.height;

            this.dialogCollider.size = new Vector3(width, height, this.dialogCollider.size.z);
        }
    }
}
