using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// Dialog with the lock buttons of one user; a function locked for the whole room can't be changed per user.
    /// </summary>
    public class IndividualControlDialogCtrl : CommonDialogCtrl
    {
        /// <summary>
        /// Shown only when SetUser is told the user is a space owner.
        /// </summary>
        [SerializeField] private GameObject spaceOwnerMark = null;
        [SerializeField] private List<RolesAndPermissionsLockBtnCtrl> lockBtns = new List<RolesAndPermissionsLockBtnCtrl>();

        private Action<string, HostControlCommand, bool> onLockBtnClick;

        /// <summary>
        /// Hides the dialog like the base Initialize, but never sets the base confirm callback, so
        /// confirm here only closes.
        /// </summary>
        public void Initialize(Action<string, HostControlCommand, bool> onLockClick)
        {
            onLockBtnClick = onLockClick;
            foreach (var lockBtn in lockBtns)
            {
                if (lockBtn != null)
                {
                    lockBtn.AddEventListener(OnLockBtnClick);
                }
            }
            SetDialogActive(false);
        }

        /// <summary>
        /// Sets the id and name through the base first, then the owner mark.
        /// </summary>
        public void SetUser(User user, bool isSpaceOwner)
        {
            SetUser(user);
            if (spaceOwnerMark != null)
            {
                spaceOwnerMark.SetActive(isSpaceOwner);
            }
        }

        public void SetUserData(HostControlStatusData roomData, HostControlIndividualUserData userData)
        {
            // No data means nothing is locked for this user, so only room locks show.
            if (userData == null)
            {
                userData = new HostControlIndividualUserData();
            }

            foreach (var lockBtn in lockBtns)
            {
                if (lockBtn == null)
                {
                    continue;
                }

                bool isRoomLocked;
                bool isUserLocked;
                GetLockState(lockBtn.LockCommand, roomData, userData, out isRoomLocked, out isUserLocked);
                // A function locked for the whole room can't be unlocked per user. Its button is
                // disabled and shown locked whatever the user flag says. For example, with the
                // room snapshot lock on and the user flag off, the button is disabled and shows
                // locked.
                lockBtn.IsControlable = !isRoomLocked;
                lockBtn.SetLocked(isRoomLocked || isUserLocked);
            }
        }

        /// <summary>
        /// Clicks made before a user is set, or for a user without an id, are dropped.
        /// </summary>
        private void OnLockBtnClick(HostControlCommand command, bool setLock)
        {
            if (string.IsNullOrEmpty(CurrentUserId))
            {
                return;
            }
            onLockBtnClick?.Invoke(CurrentUserId, command, setLock);
        }

        /// <summary>
        /// Button commands and data flags have different names. LockCamera is the snapshot flag,
        /// LockTeamNote the annotation flag and LockUseMic the mute flag. A null roomData counts as
        /// no room lock.
        /// </summary>
        private static void GetLockState(HostControlCommand command, HostControlStatusData roomData, HostControlIndividualUserData userData,
            out bool isRoomLocked, out bool isUserLocked)
        {
            bool hasRoomData = roomData != null;
            switch (command)
            {
                case HostControlCommand.LockCamera:
                    isRoomLocked = hasRoomData && roomData.IsRoomSnapshotLock;
                    isUserLocked = userData.IsLockSnapshot;
                    break;
                case HostControlCommand.LockDrawing:
                    isRoomLocked = hasRoomData && roomData.IsRoom3dDrawingLock;
                    isUserLocked = userData.IsLockDrawingPen;
                    break;
                case HostControlCommand.LockLaser:
                    isRoomLocked = hasRoomData && roomData.IsRoomLaserPenLock;
                    isUserLocked = userData.IsLockLaserPen;
                    break;
                case HostControlCommand.LockTeamNote:
                    isRoomLocked = hasRoomData && roomData.IsRoomTeamNoteLock;
                    isUserLocked = userData.IsLockAnnotation;
                    break;
                case HostControlCommand.LockEmoji:
                    isRoomLocked = hasRoomData && roomData.IsRoomEmojiLock;
                    isUserLocked = userData.IsLockEmoji;
                    break;
                case HostControlCommand.LockTeleport:
                    isRoomLocked = hasRoomData && roomData.IsRoomTeleportLock;
                    isUserLocked = userData.IsLockTeleport;
                    break;
                case HostControlCommand.LockToSeat:
                    isRoomLocked = hasRoomData && roomData.IsRoomForceSeat;
                    isUserLocked = userData.IsLockToSeat;
                    break;
                case HostControlCommand.LockUseMic:
                    isRoomLocked = hasRoomData && roomData.IsRoomMute;
                    isUserLocked = userData.IsMute;
                    break;
                case HostControlCommand.LockShare:
                    isRoomLocked = hasRoomData && roomData.IsRoomShareLock;
                    isUserLocked = userData.IsLockShare;
                    break;
                // Commands without a per-user flag, such as LockAll, read as unlocked, so their
                // buttons stay controllable.
                default:
                    isRoomLocked = false;
                    isUserLocked = false;
                    break;
            }
        }
    }
}
