using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI.ScannedQrCodeEvents;
using VRMeeting.Multiplayer;
using VRMeeting.SavedData;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The room the user is about to join from a login menu. The room ID and password are written straight into the
    /// session's meeting room data, where the join request reads them.
    /// </summary>
    public class LoginMenuModel : MenuModel
    {
        private const string LastRoomIdKey = "LoginMenu_LastRoomId";

        private MeetingRoomData backupMeetingRoomData = null;
        private GameObject scanQrCodeTaskObj = null;

        public LoginMenuModel()
        {
            // Room data is created only when none exists: it gets the last saved room ID, an empty
            // password and the official server. Existing room data is kept as it is.
            if (null == CurrentMeetingRoomData)
            {
                VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData(PlayerPrefs.GetString(LastRoomIdKey, string.Empty), string.Empty, MultiplayerServer.OfficialServer);
            }
        }

        private static MeetingRoomData CurrentMeetingRoomData
        {
            get
            {
                if (null == VRMeetingDataManager.instance || null == VRMeetingDataManager.instance.SessionData)
                {
                    return null;
                }
                return VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData;
            }
        }

        public string RoomId
        {
            // Never returns null: missing room data or a null ID both read as empty.
            get { return null != CurrentMeetingRoomData ? CurrentMeetingRoomData.RoomId ?? string.Empty : string.Empty; }
            set
            {
                if (null != CurrentMeetingRoomData)
                {
                    // " 1234 " is stored as "1234", and null is stored as empty. Without room data
                    // the value is dropped.
                    CurrentMeetingRoomData.RoomId = null != value ? value.Trim() : string.Empty;
                }
            }
        }

        public string Password
        {
            get { return null != CurrentMeetingRoomData ? CurrentMeetingRoomData.AuthenticationCode ?? string.Empty : string.Empty; }
            set
            {
                if (null != CurrentMeetingRoomData)
                {
                    CurrentMeetingRoomData.AuthenticationCode = null != value ? value.Trim() : string.Empty;
                }
            }
        }

        public MultiplayerServer CurrentMultiplayerServer
        {
            get { return null != CurrentMeetingRoomData ? CurrentMeetingRoomData.CurrentMultiplayerServer : MultiplayerServer.NotSelected; }
            set
            {
                if (null != CurrentMeetingRoomData)
                {
                    CurrentMeetingRoomData.CurrentMultiplayerServer = value;
                }
            }
        }

        // Keeps the room ID for the next start of the app (the password is not kept).
        public void SaveRoomData()
        {
            PlayerPrefs.SetString(LastRoomIdKey, RoomId);
            PlayerPrefs.Save();
        }

        // Keeps a copy of the entered room before a join attempt, to put it back if the attempt changes it and fails.
        public void BackupMeetingRoomData()
        {
            MeetingRoomData current = CurrentMeetingRoomData;
            // A new object, so later edits to the session's data do not reach the backup.
            backupMeetingRoomData = null == current ? null : new MeetingRoomData(current.RoomId, current.AuthenticationCode, current.CurrentMultiplayerServer);
        }

        public void RestoreMeetingRoomData()
        {
            if (null == backupMeetingRoomData)
            {
                return;
            }
            // The session's room data is replaced by a new one built from the backup. The backup
            // stays until ClearBackupMeetingRoomData is called.
            VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData(backupMeetingRoomData.RoomId, backupMeetingRoomData.AuthenticationCode,
                backupMeetingRoomData.CurrentMultiplayerServer);
        }

        public void ClearBackupMeetingRoomData()
        {
            backupMeetingRoomData = null;
        }

        // Starts the front camera scan of a meeting QR code; the result comes as a RoomIdAndHostPartCodeEvent.
        public void OpenCamToScanQrCode()
        {
            // Only one scan task runs at a time; a call made while scanning does nothing.
            if (null != scanQrCodeTaskObj)
            {
                return;
            }
            EventBus.StartListeningEvent<RoomIdAndHostPartCodeEvent>(OnQrCodeScanned);
            scanQrCodeTaskObj = new GameObject("ScanQrCodeTask");
            scanQrCodeTaskObj.AddComponent<ScanQrCodeTask>();
        }

        private void OnQrCodeScanned(RoomIdAndHostPartCodeEvent theEvent)
        {
            // Only the first result is taken: the listener is removed and the scan object is
            // destroyed.
            EventBus.StopListeningEvent<RoomIdAndHostPartCodeEvent>(OnQrCodeScanned);
            if (null != scanQrCodeTaskObj)
            {
                Object.Destroy(scanQrCodeTaskObj);
                scanQrCodeTaskObj = null;
            }
        }
    }
}
