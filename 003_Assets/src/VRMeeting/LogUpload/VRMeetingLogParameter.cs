/*
 * Supplies the log manager with what it needs to name and upload logs: user, room, platform,
 * session time, file names and the uploader's command-line arguments. Awake sets placeholder
 * values. Init gathers the headset and controller platform and the hashed user name, retrying
 * every 0.1 seconds until both are known, then marks itself ready and raises
 * OnLogParameterChangedCallback. Each StateToChangeEvent recalculates the room identity.
 * CreateParameters fixes the server folder and the local file list that the first
 * GetWindowsCommandLineArgs overload then formats, so it has to be called before that overload.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using CommonComponent.LogManager;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;

namespace VRMeeting.LogUpload
{
    public class VRMeetingLogParameter : ILogParameter
    {
        private List<string> waitingForUploadFiles = new List<string>();
        private string userIdentity;
        private string roomIdentity;
        /// <summary>
        /// Captured once in Awake as HH-mm-ss, e.g. 14-05-09, and reused in every server path of
        /// the session.
        /// </summary>
        private string sessionStartTime;
        private string sessionStartDate;
        private string headDevice;
        private bool isReady;

        /// <summary>
        /// Room identity used when signed in but not in a room; the constant below is used before
        /// sign-in.
        /// </summary>
        private const string roomIdentityLobby = "Lobby";
        private const string roomIdentityBeforeTellemex = "Sign in";

        private void Awake()
        {
            appName = "Viverse";
            platform = "Unknown";
            userIdentity = "Anonymous";
            roomIdentity = roomIdentityBeforeTellemex;
            sessionStartTime = System.DateTime.Now.ToString("HH-mm-ss");
            sessionStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoom);
            EventBus.StartListeningEvent<StateToChangeEvent>(OnStateToChange);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoom);
            EventBus.StopListeningEvent<StateToChangeEvent>(OnStateToChange);

            // Stops the retry loop. Enabling the component again does not restart it unless Init
            // is called.
            CancelInvoke("InitDeviceAndUserInfo");
        }

        /// <summary>
        /// Tries once immediately, and starts the repeating retry only if that attempt fails.
        /// </summary>
        public override void Init()
        {
            InitDeviceAndUserInfo();

            if (!IsReady())
            {
                InvokeRepeating("InitDeviceAndUserInfo", 0.0f, 0.1f);
            }
        }

        /// <summary>
        /// Each step that finds data missing returns early and leaves the next 0.1 second tick to
        /// try again. The steps run in order: headset type, then controller tracking, then user
        /// name. What was already found is kept, so later ticks resume from the missing part.
        /// </summary>
        private void InitDeviceAndUserInfo()
        {
            if (IsReady())
                return;

            string userName = "";
            string deviceInfo;

            if (VRSystem.instance != null)
            {
                if (string.IsNullOrEmpty(headDevice))
                {
                    deviceInfo = VRSystem.instance.CurrentHeadSetDevice.ToString();
                    // "NotDefined" counts as not yet known, as does an empty string.
                    if (string.IsNullOrEmpty(deviceInfo) || deviceInfo.Equals("NotDefined"))
                    {
                        return;
                    }
                    else
                    {
                        platform =  (headDevice = deviceInfo);
                    }         
                }

                // This "Dof" check also keeps the suffix from being added twice. Once platform is,
                // e.g., D_6Dof, a retry after a missing user name skips this block. A device name
                // that already contains "Dof" gets no suffix.
                if (!platform.Contains("Dof"))
                {
                    if (VRSystem.instance.RightControllerManager != null && VRSystem.instance.RightControllerManager.IsReady())
                    {
                        // The right controller is preferred; any tracking type other than
                        // Tracking6Dof is labelled 3Dof.
                        deviceInfo = "_" + (VRSystem.instance.RightControllerManager.TrackingType() == ControllerTrackingType.Tracking6Dof ? "6Dof" : "3Dof");
                    }
                    else if (VRSystem.instance.LeftControllerManager != null && VRSystem.instance.LeftControllerManager.IsReady())
                    {
                        deviceInfo = "_" + (VRSystem.instance.LeftControllerManager.TrackingType() == ControllerTrackingType.Tracking6Dof ? "6Dof" : "3Dof");
                    }
                    else
                    {
                        return;
                    }
                    platform += deviceInfo;
                }
            }
            else
            {
                return;
            }  
            
            try
            {
                // Any null along the profile chain throws into the catch, which treats the data as
                // not ready yet.
                userName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("[VRMeetingLogParameter][InitDeviceAndUserInfo] Failed to get user user identity. " + e.Message);
                return;
            }

            if (string.IsNullOrEmpty(userName))
                return;

            // Stores an MD5 hex digest of the name instead of the name itself.
            userIdentity = GetHashString(userName);

            isReady = true;

            // Ready only once the platform and a non-empty user name are both set; the retry loop
            // ends here.
            CancelInvoke("InitDeviceAndUserInfo");

            UnityEngine.Debug.Log("[VRMeetingLogParameter][InitDeviceAndUserInfo] Success. platform: " + platform + ", user identity: " + userIdentity);

            if (OnLogParameterChangedCallback != null)
            {
                OnLogParameterChangedCallback.Invoke();
            }
        }

        public override bool IsReady()
        {
            return isReady;
        }

        /// <summary>
        /// Makes one more attempt if not ready, but proceeds either way, so the folder may be named
        /// with "Anonymous". Always returns true.
        /// </summary>
        public override bool CreateParameters(List<string> logList)
        {
            if (!IsReady())
            {
                InitDeviceAndUserInfo();
            }

            // The server folder is <user>_<time>/Common, e.g. Anonymous_14-05-09/Common, with the
            // platform's path separator.
            destLogPathOnServer = System.IO.Path.Combine(GetUserIdentity() + "_" + sessionStartTime, "Common");
            localLogPaths = logList.ToArray();
          
            UnityEngine.Debug.Log("[VRMeetingLogParameter][CreateParameters] appName: " + appName +", platform: "+ platform + ", dest path: " + destLogPathOnServer);
            for (int i = 0; i < localLogPaths.Length; i++)
            {
                UnityEngine.Debug.Log(localLogPaths[i]);
            }
            return true;
        }

        /// <summary>
        /// Output shape: appName "room[_ticket]" platform "dest" "file1" "file2"… For room Lobby
        /// and ticket 42 the room argument is "Lobby_42"; a ticket of 0 or below leaves the room
        /// unchanged. Platform is inserted without quotes.
        /// </summary>
        public override string GetWindowsCommandLineArgs(int ticketNumber)
        {
            string remoteFileName = "";

            foreach (string localLogPath in localLogPaths)
            {
                // Quotes inside paths are removed so each path stays a single quoted argument.
                remoteFileName += " \"" + StripQuotes(localLogPath) + "\"";
            }

            string roomIdPlusTicket = roomIdentity;
            if (ticketNumber > 0)
            {
                roomIdPlusTicket += "_" + ticketNumber.ToString();
            }

            return appName + " \"" + StripQuotes(roomIdPlusTicket) + "\" " + platform + " \"" + StripQuotes(destLogPathOnServer) + "\"" + remoteFileName;
        }

        /// <summary>
        /// Same format for one file built from explicit values, with category replacing Common in
        /// the folder. The local destLogPathOnServer and the platform parameter shadow the fields,
        /// which stay unchanged.
        /// </summary>
        public override string GetWindowsCommandLineArgs(string platform, string roomId, string userId, string sessionTime, string logFileName, string category, int ticketNumber)
        {
            string roomIdPlusTicket = roomId;
            if (ticketNumber > 0)
            {
                roomIdPlusTicket += "_" + ticketNumber.ToString();
            }

            string remoteFileName = " \"" + StripQuotes(logFileName) + "\"";
            string destLogPathOnServer = System.IO.Path.Combine(userId + "_" + sessionTime, category);

            return appName + " \"" + StripQuotes(roomIdPlusTicket) + "\" " + platform + " \"" + StripQuotes(destLogPathOnServer) + "\"" + remoteFileName;
        }

        private static string StripQuotes(string value)
        {
            // Null passes through, and concatenating null yields an empty quoted argument.
            return value == null ? value : value.Replace("\"", "");
        }

        public override string GetSessionStartTime()
        {
            return sessionStartTime;
        }

        public override string GetSessionStartDate()
        {
            return sessionStartDate;
        }

        public override string GetUserIdentity()
        {
            return userIdentity;
        }

        public override string GetRoomIdentity()
        {
            return roomIdentity;
        }

        public override string GetPlatform()
        {
            return platform;
        }

        public override string GetLogFolderPath()
        {
            return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Logs");
        }

        public override string GetCrashLogFolderPrefix()
        {
            return "Crash";
        }

        public override string GetLogNamePrefix()
        {
            return "vfb_unity_log_";
        }

        public override string GetCustomLogNamePrefix()
        {
            return "agora";
        }

        public override string GetLogName()
        {
            return "vfb_unity_log.txt";
        }

        /// <summary>
        /// Names carry the time of the call to the second, so two calls within the same second
        /// return the same name.
        /// </summary>
        public override string GetLogNameForAppQuit()
        {
            return "vfb_unity_log_" + System.DateTime.Now.ToString("HH-mm-ss") + "_appquit.txt";
        }

        public override string GetLogNameForManual()
        {
            return "vfb_unity_log_" + System.DateTime.Now.ToString("HH-mm-ss") + ".txt";
        }

        public override string GetLogNameForKilled()
        {
            return "vfb_unity_log_killed.txt";
        }

        /// <summary>
        /// Precedence: no signed-in profile name gives "Sign in"; otherwise, being in a room with a
        /// room id gives that id; otherwise "Lobby". The callback fires only when the value
        /// actually changes.
        /// </summary>
        private void UpdateRoomIdentity()
        {
            try
            {
                string oldRoomIdentity = roomIdentity;

                if (VRMeetingDataManager.instance == null ||
                    VRMeetingDataManager.instance.UsersData == null ||
                    VRMeetingDataManager.instance.UsersData.Me == null ||
                    VRMeetingDataManager.instance.UsersData.Me.Profile == null ||
                    string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.Name))
                {
                    roomIdentity = roomIdentityBeforeTellemex;

                    if (oldRoomIdentity != roomIdentity)
                        if (OnLogParameterChangedCallback != null)
                        {
                            OnLogParameterChangedCallback.Invoke();
                        }

                    return;
                }

                if (VRMeetingMultiplayerManager.instance != null &&
                    VRMeetingMultiplayerManager.instance.IsInRoom() &&
                    VRMeetingDataManager.instance != null &&
                    VRMeetingDataManager.instance.SessionData != null &&
                    VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null &&
                    !string.IsNullOrEmpty(VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId))
                {
                    roomIdentity = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;

                    if (oldRoomIdentity != roomIdentity)
                        if (OnLogParameterChangedCallback != null)
                        {
                            OnLogParameterChangedCallback.Invoke();
                        }

                    return;
                }

                roomIdentity = roomIdentityLobby;

                if (oldRoomIdentity != roomIdentity)
                    if (OnLogParameterChangedCallback != null)
                    {
                        OnLogParameterChangedCallback.Invoke();
                    }
            }
            catch (Exception e)
            {
                // Failures, including one thrown by the callback, are logged and not rethrown.
                UnityEngine.Debug.LogWarning("[VRMeetingLogManager][UpdateRoomIdentity] Failed to get room id. " + e.Message);
            }
        }

        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent eventArg)
        {
        }

        private void OnPlayerLeftRoom(PlayerLeftRoomEvent eventArg)
        {
        }

        private string GetHashString(string input)
        {
            using (System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create())
            {
                byte[] hashBytes = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // Each byte becomes two lowercase hex digits, so the 16-byte digest gives a
                // 32-character string.
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("x2"));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Every state change triggers a recalculation, and UpdateRoomIdentity suppresses the
        /// callback when the value repeats.
        /// </summary>
        private void OnStateToChange(StateToChangeEvent theEvent)
        {
            UpdateRoomIdentity();
        }
    }
}
