/*
 * Builds analytics records and hands them to the BIManager base for sending. Each public Send
 * method returns at once when IsSupportBI is false. Otherwise it opens a record for one category
 * with Log, writes the event name under ev, and adds the shared fields from AddDataBasic. For most
 * categories it also calls a helper that adds room and org context, and it ends with SendAndFree.
 * That context comes from state other code pushes in through setters: the room copy from
 * SetFileRoomData, the first-time-user flag, location, country, region times, dynamic session id
 * and destination org. A snapshot of the same context can be kept in PlayerPrefs and replayed
 * later as an app-close-unexpectedly record.
 */
using CommonComponent;
using CommonComponent.BI;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using VRMeeting.Avatar;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Internal;
using VRMeeting.Internal.Dorlemex;
using VRMeeting.Internal.ZipJson;
using VRMeeting.Menu;
using VRMeeting.Presentation.WhiteBoard;
using VRMeeting.Presentation.WhiteBoard.WhiteBoardPanelSystem;
using VRMeeting.Presentation.WhiteBoard.WhiteBoardPanelSystem.ThreeDModels;
using VRMeeting.Profile;
using VRMeeting.SavedData;
using VRMeeting.Session;
using VRMeeting.Table;
using VRMeeting.Telemetry;
using VRMeeting.Users;
using VRMeeting.Altatro.VFB.OMC;
using static VRMeeting.Events.TelemetryEvents.TelemetryOpenToolFromSyncMenuEvent;

namespace VRMeeting.BI {
    /// <summary>
    /// The base class opens, fills, sends and flushes records through Log, AddDataString,
    /// SendAndFree and FlushAll; this class only decides which key/value pairs go into each record.
    /// Init, called in Start, must succeed before the start record goes out. Unity's Start,
    /// OnApplicationPause and OnApplicationQuit messages drive the app lifecycle records. Every
    /// other record is sent only because some other part of the app calls one of the public methods
    /// here.
    /// </summary>
    public class VRMeetingBIManager : BIManager {

        #region Define Constant

        /// <summary>
        /// Written under bi_data_point_version by AddDataBasic and by the parameterized
        /// SendCloseAppUnexpectedly, so records built through either path carry it. Changing it
        /// relabels every record sent by this build, including replayed close records whose other
        /// fields come from an earlier run.
        /// </summary>
        private const string dataPointVersion = "1.4";

        /// <summary>
        /// Data point category : app lifecycle
        /// </summary>
        private const string categoryAppLifecycle = "app_lifecycle";

        /// <summary>
        /// Data point category : user behavior
        /// </summary>
        private const string categoryUserBehavior = "user_behavior";

        /// <summary>
        /// Data point category : share (share 3D model, share table, share file ...)
        /// </summary>
        private const string categoryShare = "share";

        /// <summary>
        /// Data point category : error handling (network disconnect...)
        /// </summary>
        private const string categoryErrorHandling = "error_handling";

        /// <summary>
        /// Data point category : FTUE
        /// </summary>
        private const string categoryFtue = "ftue";

        /// <summary>
        /// Data point category : avatar
        /// </summary>
        private const string categoryAvatar = "avatar";

        /// <summary>
        /// Data point category : audiences
        /// </summary>
        private const string categoryAudiences = "audiences";

        /// <summary>
        /// Data point category : meeting room data
        /// </summary>
        private const string categoryMeetingRoomData = "meeting_room_data";

        /// <summary>
        /// Data point category : user preference
        /// </summary>
        private const string categoryUserPreference = "user_preference";

        /// <summary>
        /// Data point category : friend
        /// </summary>
        private const string categoryFriend = "friend";

        /// <summary>
        /// BI Property Key : event value.
        /// </summary>
        private const string keyEv = "ev";

        /// <summary>
        /// Unlike the a-numbered keys, the session, account, HMD and data point version keys mean
        /// the same thing in every category. The a-numbered keys are reused per category, so a key
        /// can only be read together with the category given to Log. For example, a3 is the leave
        /// method in app_lifecycle, the loading time or duration in share, the cause in
        /// error_handling and the avatar type in avatar.
        /// </summary>
        private const string keySessionId = "session_id";
        /// <summary>
        /// Filled from the local user's profile id only when a profile exists and
        /// IsAbleSendUserPrivacyData returns true. Otherwise AddDataBasic leaves the key out of the
        /// record rather than sending it empty; only the replayed close record writes it as an
        /// empty string.
        /// </summary>
        private const string keyAccountId = "account_id";
        /// <summary>
        /// Filled by GetHMDType with the local user's headset device enum name, or with an empty
        /// string while the data manager, users data or local user is not available yet.
        /// </summary>
        private const string keyHmdType = "hmd_type";
        /// <summary>
        /// Carries dataPointVersion, so the server side can tell which layout of a-numbered keys a
        /// record uses.
        /// </summary>
        private const string keyBIDataPointVersion = "bi_data_point_version";

        /// <summary>
        /// BI Property Key : a0 (app version)
        /// </summary>
        private const string keyAppVersion = "a0";

        // BI Property Key : publicId
        private const string keyPublicId = "a1";

        /// <summary>
        /// BI Property Key : a2 (room id)
        /// </summary>
        private const string keyRoomId = "a2";

        /// <summary>
        /// BI Property Key : a3 (leave method)
        /// </summary>
        private const string keyLeaveMethod = "a3";

        /// <summary>
        /// BI Property Key : a4 (input method)
        /// </summary>
        private const string keyInputMethod = "a4";

        /// <summary>
        /// BI Property Key : a5 (returning user)
        /// </summary>
        private const string KeyReturningUser = "a5";

        /// <summary>
        /// BI Property Key : a6 (standing pose duration in seconds)
        /// </summary>
        private const string KeyStandingPoseDuration = "a6";

        /// <summary>
        /// BI Property Key : a7 (sitting pose duration in seconds)
        /// </summary>
        private const string KeySittingPoseDuration = "a7";

        /// <summary>
        /// BI Property Key : a8 (room type)
        /// </summary>
        private const string KeyAppLifecycleRoomType = "a8";

        /// <summary>
        /// BI Property Key : a9 (stay presentation room time)
        /// </summary>
        private const string KeyAppLifecycleStayPresentationRoomTime = "a9";

        /// <summary>
        /// BI Property Key : a10 (stay garden time)
        /// </summary>
        private const string KeyAppLifecycleStayGardenTime = "a10";

        /// <summary>
        /// BI Property Key : a11 (stay presentation room time a session)
        /// </summary>
        private const string KeyAppLifecycleStayPresentationRoomTimeASession = "a11";

        /// <summary>
        /// BI Property Key : a12 (stay garden time a session)
        /// </summary>
        private const string KeyAppLifecycleStayGardenTimeASession = "a12";

        /// <summary>
        /// BI Property Key : a13 (stay lobby time a session)
        /// </summary>
        private const string KeyAppLifecycleStayLobbyTimeASession = "a13";

        /// <summary>
        /// BI Property Key : a14 (room category)
        /// </summary>
        private const string KeyAppLifecycleRoomCategory = "a14";

        /// <summary>
        /// BI Property Key : a15 (region name)
        /// </summary>
        private const string KeyAppLifecycleRegionName = "a15";

        /// <summary>
        /// BI Property Key : a16 (spend in seconds)
        /// </summary>
        private const string KeyAppLifecycleRegionTimeSpent = "a16";

        /// <summary>
        /// BI Property Key : a17 (sign out from : altatro menu, dressing room)
        /// </summary>
        private const string KeyAppLifecycleSignOutFrom = "a17";

        /// <summary>
        /// BI Property Key : a23 (session time)
        /// </summary>
        private const string KeyAppLifecycleSessionTime = "a23";

        /// <summary>
        /// BI Property Key : a3 (loading time or duration)
        /// </summary>
        private const string KeyShareLoadingTimeOrDuration = "a3";

        /// <summary>
        /// BI Property Key : a4 (file type)
        /// </summary>
        private const string KeyShareFileType = "a4";

        /// <summary>
        /// BI Property Key : a5 (table size)
        /// </summary>
        private const string KeyShareTableSize = "a5";

        /// <summary>
        /// BI Property Key : a6 (3D model number)
        /// </summary>
        private const string KeyShare3DModelNumber = "a6";

        /// <summary>
        /// BI Property Key : a7 (RoomType)
        /// </summary>
        private const string KeyShareRoomType = "a7";

        /// <summary>
        /// BI Property Key : a8 (RoomCategory)
        /// </summary>
        private const string KeyShareRoomCategory = "a8";

        /// <summary>
        /// BI Property Key : a9 (Content category)
        /// </summary>
        private const string KeyShareContentCategory = "a9";

        /// <summary>
        /// BI Property Key : a10 (is at my home)
        /// </summary>
        private const string KeyShareIsAtMyHome = "a10";

        /// <summary>
        /// BI Property Key : a11 (is friend in the space)
        /// </summary>
        private const string KeyShareIsFriendInTheSpace = "a11";

        /// <summary>
        /// BI Property Key : a3 (cause)
        /// </summary>
        private const string KeyNetworkErrorHandlingCause = "a3";

        /// <summary>
        /// BI Property Key : a4 (room type)
        /// </summary>
        private const string KeyErrorHandlingRoomType = "a4";

        /// <summary>
        /// BI Property Key : a5 (room category)
        /// </summary>
        private const string KeyErrorHandlingRoomCategory = "a5";

        /// <summary>
        /// BI Property Key: a2 (page duration ms)
        /// </summary>
        private const string KeyFtuePageDuration = "a2";

        /// <summary>
        /// BI Property Key: a3 (ftue total duration ms)
        /// </summary>
        private const string KeyFtueTotalDuration = "a3";

        /// <summary>
        /// BI Property Key: a4 (language code)
        /// </summary>
        private const string KeyFtueLanguageSelection = "a4";

        /// <summary>
        /// BI Property Key: a6 (tutorial, button name)
        /// </summary>
        private const string KeyFtueTutorialButtonName = "a6";

        /// <summary>
        /// BI Property Key : a3 (avatar type)
        /// </summary>
        private const string KeyAvatarType = "a3";

        /// <summary>
        /// BI Property Key : a4 (suit type)
        /// </summary>
        private const string KeySuitType = "a4";

        /// <summary>
        /// BI Property Key : a5 (suit color)
        /// </summary>
        private const string KeySuitColor = "a5";

        /// <summary>
        /// BI Property Key : a6 (shirt color)
        /// </summary>
        private const string KeyShirtColor = "a6";

        /// <summary>
        /// BI Property Key : a7 (shirt pattern)
        /// </summary>
        private const string KeyShirtPattern = "a7";

        /// <summary>
        /// BI Property Key : a8 (VR client)
        /// </summary>
        private const string KeyAvatarCustomizedClient = "a8";

        /// <summary>
        /// BI Property Key : a2 (user location)
        /// </summary>
        private const string KeyAudiencesUserLocation = "a2";

        /// <summary>
        /// BI Property Key : a3 (user country)
        /// </summary>
        private const string KeyAudiencesUserCountry = "a3";

        /// <summary>
        /// BI Property Key : a4 (returning user)
        /// </summary>
        private const string KeyAudiencesUserType = "a4";

        /// <summary>
        /// BI Property Key : a3 (hand id)
        /// </summary>
        private const string KeyUserBehaviorHandId = "a3";

        /// <summary>
        /// BI Property Key : a4 (emoji type)
        /// </summary>
        private const string KeyUserBehaviorEmojiType = "a4";

        /// <summary>
        /// BI Property Key : a5 (name card on off)
        /// </summary>
        private const string KeyUserBehaviorNameCardOnOff = "a5";

        /// <summary>
        /// BI Property Key : a6 (calibrate)
        /// </summary>
        private const string KeyUserBehaviorCalibrate = "a6";

        /// <summary>
        /// BI Property Key : a7 (host control action)
        /// </summary>
        private const string KeyUserBehaviorHostControlAction = "a7";

        /// <summary>
        /// BI Property Key : a8 (host control action option)
        /// </summary>
        private const string KeyUserBehaviorHostControlActionOption = "a8";

        /// <summary>
        /// BI Property Key : a9 (up sell action)
        /// </summary>
        private const string KeyUserBehaviorUpSellAction = "a9";

        /// <summary>
        /// BI Property Key : a10 (RoomType)
        /// </summary>
        private const string KeyUserBehaviorRoomType = "a10";

        /// <summary>
        /// BI Property Key : a11 (RoomCategory)
        /// </summary>
        private const string KeyUserBehaviorRoomCategory = "a11";

        /// <summary>
        /// BI Property Key : a12 (new user / returning user)
        /// </summary>
        private const string KeyUserBehaviorUserType = "a12";

        /// <summary>
        /// BI Property Key : a13 (teleport spot name)
        /// </summary>
        private const string KeyUserBehaviorTeleportSpotName = "a13";

        /// <summary>
        /// BI Property Key : a14 (scene name)
        /// </summary>
        private const string KeyUserBehaviorSceneName = "a14";

        /// <summary>
        /// BI Property Key : a15 (music player button name)
        /// </summary>
        private const string KeyUserBehaviorMusicPlayerButtonName = "a15";

        /// <summary>
        /// BI Property Key : a16 (music player song name)
        /// </summary>
        private const string KeyUserBehaviorMusicPlayerSongName = "a16";

        /// <summary>
        /// BI Property Key : a17 (music player volume)
        /// </summary>
        private const string KeyUserBehaviorMusicPlayerVolume = "a17";

        /// <summary>
        /// BI Property Key : a18 (music player music muted or not)
        /// </summary>
        private const string KeyUserBehaviorMusicPlayerMuteStatus = "a18";

        /// <summary>
        /// BI Property Key : a19 (time in second)
        /// </summary>
        private const string KeyUserBehaviorTimeInSecond = "a19";

        /// <summary>
        /// BI Property Key : a20 (is using hand tracking)
        /// </summary>
        private const string KeyUserBehaviorIsUsingHandTracking = "a20";

        /// <summary>
        /// BI Property Key : a21
        /// </summary>
        private const string KeyUserBehaviorIsRotate = "a21";

        /// <summary>
        /// BI Property Key : a22
        /// </summary>
        private const string KeyUserBehaviorPortalIndex = "a22";

        /// <summary>
        /// BI Property Key : a23
        /// </summary>
        private const string KeyUserBehaviorPortalUrl = "a23";

        /// <summary>
        /// BI Property Key : a24
        /// </summary>
        private const string KeyUserBehaviorDeviceNumber = "a24";

        /// <summary>
        /// BI Property Key : a46
        /// </summary>
        private const string KeyUserBehaviorAltatroMenuItemName = "a46";

        /// <summary>
        /// BI Property Key : a26 (is at my home)
        /// </summary>
        private const string KeyUserBehaviorIsAtMyHome = "a26";

        /// <summary>
        /// BI Property Key : a27 (is friend in the space)
        /// </summary>
        private const string KeyUserBehaviorIsFriendInTheSpace = "a27";

        /// <summary>
        /// BI Property Key : a47 (mini game name)
        /// </summary>
        private const string KeyUserBehaviorMiniGameName = "a47";

        /// <summary>
        /// BI Property Key : a48 (play mini game time)
        /// </summary>
        private const string KeyUserBehaviorPlayMiniGameTime = "a48";

        /// <summary>
        /// BI Property Key: a3
        /// </summary>
        private const string KeyMeetingRoomDataUserNumber = "a3";

        /// <summary>
        /// BI Property Key: a4 (RoomType)
        /// </summary>
        private const string KeyMeetingRoomDataRoomType = "a4";
        /// <summary>
        /// BI Property Key: a5  (RoomCategory)
        /// </summary>
        private const string KeyMeetingRoomDataRoomCategory = "a5";

        /// <summary>
        /// BI Property Key: a6
        /// </summary>
        private const string KeyMeetingRoomDataIsAtMyHome = "a6";

        /// <summary>
        /// BI Property Key: a7
        /// </summary>
        private const string KeyMeetingRoomDataIsFriendInTheSpace = "a7";

        /// <summary>
        /// BI Property key : a18 (area name)
        /// </summary>
        private const string KeyMeetingRoomDataAreaName = "a18";

        /// <summary>
        /// BI Property Key : a30 (payment type)
        /// </summary>
        private const string KeyPaymentType = "a30";

        /// <summary>
        /// BI Property Key : a31 (user's location)
        /// </summary>
        private const string KeyLocation = "a31";

        /// <summary>
        /// BI Property Key : a32 (Country code)
        /// </summary>
        private const string KeyCountryCode = "a32";

        /// <summary>
        /// BI Property Key : a33 (type of Build type, e.g. Release , Test ...etc)
        /// </summary>
        private const string KeyVersionType = "a33";

        /// <summary>
        /// BI Property Key : a3
        /// </summary>
        private const string KeyUserPreferencePreviousPage = "a3";

        /// <summary>
        /// BI Property Key : a4
        /// </summary>
        private const string KeyUserPreferenceCurrentPage = "a4";

        /// <summary>
        /// BI Property Key : a5
        /// </summary>
        private const string KeyUserPreferenceIsSafeZoneEnabled = "a5";

        /// <summary>
        /// BI Property Key : a6
        /// </summary>
        private const string KeyUserPreferenceLaunchSettingsMenuMethod = "a6";

        /// <summary>
        /// BI Property Key : a7
        /// </summary>
        private const string KeyUserPreferenceSafeZoneSize = "a7";

        /// <summary>
        /// BI Property Key : a8
        /// </summary>
        private const string KeyUserPreferenceSafeZoneMute = "a8";

        /// <summary>
        /// BI Property Key : a9
        /// </summary>
        private const string KeyUserPreferenceSafeZoneHideNameplateCard = "a9";

        /// <summary>
        /// BI Property Key : a10
        /// </summary>
        private const string KeyUserPreferenceDialogId = "a10";

        /// <summary>
        /// BI Property Key : a11
        /// </summary>
        private const string KeyUserPreferenceDialogOption = "a11";

        /// <summary>
        /// BI Property Key : a23
        /// </summary>
        private const string KeyUserPreferenceEnvironmentThemeName = "a23";

        /// <summary>
        /// BI Property Key : a24
        /// </summary>
        private const string KeyUserPreferenceSettingTabName = "a24";

        /// <summary>
        /// BI Property Key : a2
        /// </summary>
        private const string keyFriendRoomId = "a2";

        /// <summary>
        /// BI Property Key : a3
        /// </summary>
        private const string keyFriendRoomType = "a3";

        /// <summary>
        /// BI Property Key : a4
        /// </summary>
        private const string keyFriendRoomCategory = "a4";

        /// <summary>
        /// BI Property Key : a5
        /// </summary>
        private const string keyFriendAddFriendMethod = "a5";

        /// <summary>
        /// BI Property Key : a6
        /// </summary>
        private const string KeyFriendIsAtMyHome = "a6";

        /// <summary>
        /// BI Property Key : a7
        /// </summary>
        private const string KeyFriendIsFriendInTheSpace = "a7";

        /// <summary>
        /// BI Property Key : a8
        /// </summary>
        private const string KeyFriendStayTime = "a8";

        /// <summary>
        /// Event names written under the ev key; the category passed to Log decides which group a
        /// name belongs to. A few names are shared: evValueCalibrate is used by both a
        /// user_behavior record and an avatar record. The 3D drawing, laser pointer and Emoji names
        /// are sent both by their own methods and by SendOpenToolFromSyncMenu. FTUE records use
        /// none of these constants: their ev is the caller's page name with an _In or _Out suffix.
        /// </summary>
        private const string evValueAppStart = "App start";
        private const string evValueAppEnd = "App end";
        private const string evValueAppPause = "App pause";
        private const string evValueAppResume = "App resume";
        private const string evValueEnterRoom = "Enter room";
        private const string evValueLeaveRoom = "Leave room";
        /// <summary>
        /// Sent by SendTeleport together with a21, which records as True or False whether the
        /// teleport also rotated the user, and a20 for hand tracking.
        /// </summary>
        private const string evValueTeleport = "Teleport";
        private const string evValueEnable3DDrawing = "Enable 3D drawing";
        private const string evValueEnableLaserPointer = "Enable laser pointer";
        private const string evValueCreateAnnotation = "Create annotation";
        private const string evValueCreatePersonalNote = "Create personal note";
        private const string evValueTakeScreenshot = "Take screenshot";
        /// <summary>
        /// Sent by SendShareToBigScreen through the newer share path, which includes org fields
        /// from AddDataBasicShare.
        /// </summary>
        private const string evValueShareToBigScreen = "Share to big screen";
        private const string evValueUnshareToBigScreen = "Unshare to big screen";
        private const string evValueShare3DModel = "Share 3D model";
        private const string evValueUnshare3DModel = "Unshare 3D model";
        private const string evValueShareTable = "Share table";
        private const string evValueUnshareTable = "Unshare table";
        /// <summary>
        /// Sent by SendFileLoadingTime with the loading time in a3. SendUnshare3DModel and
        /// SendUnshareTable put a sharing duration in that same a3 key, so only the ev value tells
        /// a reader which of the two the number is.
        /// </summary>
        private const string evValueFileLoadingTime = "File loading time";
        private const string evValueOpenFile = "Open file";
        private const string evValueSharingDuration = "Sharing duration";
        private const string evValueNetworkDisconnect = "Network disconnect";
        private const string evValueVoiceDisconnect = "Voice disconnect";
        private const string evValueCanNotConnectToServer = "Can not connect to server";
        private const string evValueNetworkUnstable = "Network unstable";
        private const string evValueAvatarType = "Avatar type";
        private const string evValueUserLocation = "Location";
        private const string evValueUserType = "User";
        private const string evValuePublishTeamNote = "Publish team note";
        private const string evValueEnableWebBrowser = "Enable web browser";
        private const string evValueEnableHostControl = "Enable host control";
        private const string evValueEnableMirrorBigScreen = "Enable mirror big screen";
        private const string evValueShareWebToBigScreen = "Share web to big screen";
        /// <summary>
        /// SendWebSharingDuration writes this name as its ev, with the duration it is given in a3
        /// and the room id taken from session data.
        /// </summary>
        private const string evValueUnshareWebToBigScreen = "Unshare web to big screen";
        private const string evValueEnableEmoji = "Enable Emoji";
        private const string evValueSendEmoji = "Send Emoji";
        private const string evValueOpen3DModelInteractionMenu = "Open 3D model interaction menu";
        private const string evValueCleanRoom = "Clean room";
        private const string evValueSendFeedback = "Send feedback";
        private const string evValueMute = "Mute";
        private const string evValueUnmute = "Unmute";
        private const string evValueOpenParticipantList = "Open participant list";
        private const string evValueOpenQuickStartGuide = "Open quick start guide";
        private const string evValueTurnOnOffNameCard = "Turn name card";
        /// <summary>
        /// Shared by SendCalibrationAction (a user_behavior record with the action text in a6) and
        /// SendClickDressingRoomCalibrationButton (an avatar record with only the shared fields and
        /// the room id).
        /// </summary>
        private const string evValueCalibrate = "Calibrate";
        private const string evValueEnableCamera = "Enable camera";
        private const string evValueEnableNote = "Enable note";
        private const string evValueEnableLiveCaption = "Enable live caption";
        /// <summary>
        /// Sent by Send3DModelNumber with the sum of the local and other users' model counts in a6,
        /// not the two counts separately.
        /// </summary>
        private const string evValue3DModelNum = "3D model number";
        /// <summary>
        /// Sent by SendHostControl with the action in a7 and its option in a8. The option becomes
        /// N/A when the caller passes null or empty.
        /// </summary>
        private const string evValueHostControl = "Host control";
        private const string evValueClickUpSell = "Upsell";
        private const string evValueAvatarCustomized = "Avatar customized";
        /// <summary>
        /// Used by SendRoomUserNumber. SendRoomCCU writes the same user count key a3 in the same
        /// category, but under the CCU name, so the two differ only in ev.
        /// </summary>
        private const string evValueRoomUserNumber = "Room user number";
        private const string evValueRoomEnterArea = "Enter area";
        private const string evValueRoomAccessArea = "Access area";
        private const string evValueEnableFilePanel = "Enable file panel";
        private const string evValueEnableVirtualDesktop = "Enable virtual desktop";
        private const string evValueEnableWhiteboard = "Enable whiteboard";
        private const string evValueTeleportToSpot = "Teleport to spot";
        private const string evValueMusicPlayerControl = "Music player control";
        private const string evValuePlayMusicTime = "Play music time";
        private const string evValueStaySpotTime = "Stay spot time";
        private const string evValueEnableSyncMenu = "Enable ALTATRO menu";
        private const string evValueMakeContentPublic = "Make content public";
        private const string evValueMakeContentPrivate = "Make content private";
        private const string evValueSafeZoneSettings = "Safe zone settings";
        private const string evValueDialogDecision = "Dialog decision";
        private const string evValuePage = "Page";
        private const string evValueVisitFriendHome = "Visit friend home";
        private const string evValueInstantInviteFriend = "Instant invite friend";
        private const string evValueCreateAvatar = "Create avatar";
        private const string evValueSaveStandingCalibrationHeight = "Save standing calibration height";
        /// <summary>
        /// Sent by both sign-out methods. a17 tells which screen the sign-out came from: the
        /// dressing room or the menu.
        /// </summary>
        private const string evValueSignOut = "Sign out";
        private const string evValueEnableTeleportMenu = "Enable teleport menu";
        private const string evValueEnterPortal = "Enter portal";
        private const string evValueEnterDressingRoom = "Enter dressing room";
        private const string evValueViewProfileImageOnAltatroMenu = "View profile image on ALTATRO menu";
        private const string evValueStartRemoteDesktopStreaming = "Start remote desktop streaming";
        private const string evValueStopRemoteDesktopStreaming = "Stop remote desktop streaming";
        /// <summary>
        /// Sent by SendRegionTimeSpent with the region name in a15 and the seconds in a16.
        /// </summary>
        private const string evValueRegionTimeSpent = "Region time spent";
        private const string evValueSignIn = "Sign in";
        private const string evValueClickAltatroMenuItem = "Click ALTATRO menu item";
        private const string evValueChangeEnvironmentTheme = "Change environment theme";
        private const string evValueDownloadEnvironmentTheme = "Download environment theme";
        private const string evValueAddFriend = "Add friend";
        private const string evValueHasReadChatMessage = "Has read chat message";
        private const string evValueHasSentChatMessage = "Has sent chat message";
        private const string evValueFriendStayTime = "Friend stay time";
        /// <summary>
        /// Sent by SendSessionTime with the seconds in a23. Key a23 is free in app_lifecycle
        /// records because the lifecycle org helper skips it.
        /// </summary>
        private const string evValueSessionTime = "Session time";
        private const string evValuePlayMiniGame = "Play mini game";
        private const string evValueSettingTab = "Setting tab";

        /// <summary>
        /// Values written into fields rather than into ev. They let enums and booleans reach the
        /// server as fixed text. The new/returning pair comes from isFirstTimeUser, True/False from
        /// bools, and the name card, launch method and zone size values from their enums.
        /// </summary>
        private const string keyValueQRCode = "QRCode";
        private const string keyValueKeyboard = "Keyboard";
        private const string keyValueDirectLink = "DirectLink";
        private const string keyValueAgenda = "Agenda";
        /// <summary>
        /// Fallback for any field whose source is missing. This covers room type and category
        /// without room data, country and location before their setters run, input methods the
        /// switch does not list, and each org field that GetVFBOrgInfo cannot fill.
        /// </summary>
        private const string keyValueUnknown = "Unknown";
        private const string keyValueGeneral = "General";
        private const string keyValuePersonalSpace = "PersonalSpace";
        /// <summary>
        /// Chosen from isFirstTimeUser (or from SendUserType's parameter): true gives New user and
        /// false gives Returning user.
        /// </summary>
        private const string keyValueReturningUser = "Returning user";
        private const string keyValueNewUser = "New user";
        private const string keyValueNameCardOn = "On";
        private const string keyValueNameCardOff = "Off";
        /// <summary>
        /// Mapped from NameCardController.VisibilityMode in SendTurnNameCard. A mode not listed
        /// there leaves a5 out of the record instead of sending one of these.
        /// </summary>
        private const string keyValueNameCardAlwaysShow = "AlwaysShow";
        private const string keyValueNameCardAutomatic = "Automatic";
        private const string keyValueNameCardAlwaysHide = "AlwaysHide";
        /// <summary>
        /// Replaces a null or empty host control option in SendHostControl, so a8 is not sent
        /// empty.
        /// </summary>
        private const string keyValueNotAvailable = "N/A";
        private const string keyValueAvatarCustomizedClientVR = "VR client";
        private const string keyValueRegionTypeGarden = "Garden";
        private const string keyValueRegionTypePresentationRoom = "Presentation room";
        /// <summary>
        /// Returned by GetRoomId as the room id when currentFileRoomData is null, for example after
        /// SetFileRoomData(null).
        /// </summary>
        private const string keyValueRegionTypeLobby = "Lobby";
        /// <summary>
        /// Booleans are written through these constants, so every true/false field reads exactly
        /// True or False.
        /// </summary>
        private const string keyValueTrue = "True";
        private const string keyValueFalse = "False";
        /// <summary>
        /// Written under a33 by AddDataBasic and stored in the close snapshot. The shown code
        /// writes no other version type.
        /// </summary>
        private const string keyValueVersionTypeRelease = "Release";
        private const string keyValueVersionTypeTest = "Test";
        /// <summary>
        /// Text for a6 in SendSafeZoneSettings, chosen from LaunchSettingsMenuMethod. Other enum
        /// values are sent as their enum name.
        /// </summary>
        private const string keyValueLaunchSettingsMenuManually = "Manually";
        private const string keyValueLaunchSettingsMenuNewFeatureDialog = "New feature dialog";
        /// <summary>
        /// Text for a7 in SendSafeZoneSettings, chosen from SafeZoneSizeType. Other enum values are
        /// sent as their enum name.
        /// </summary>
        private const string keyValueSafeZoneSizePersonal = "Personal";
        private const string keyValueSafeZoneSizeSocial = "Social";
        /// <summary>
        /// Values for a17 telling which screen a Sign out record came from. Each sign-out method
        /// writes one of them.
        /// </summary>
        private const string keyValueAltatroMenu = "ALTATRO menu";
        private const string keyValueDressingRoom = "Dressing room";

        #region VFB

        // BI Category
        private const string categoryPerformance = "performance";

        // BI Property Key : a18 (Organization Id)
        private const string KeyAppLifecycleOrgId = "a18";

        // BI Property Key : a19 (Building Id)
        private const string KeyAppLifecycleBuildingId = "a19";

        // BI Property Key : a20 (Space Id)
        private const string KeyAppLifecycleSpaceId = "a20";

        // BI Property Key : a21 (Room Token)
        private const string KeyAppLifecycleRoomToken = "a21";

        // BI Property Key : a22 (VFB User type)
        private const string KeyAppLifecycleVFBUserType = "a22";

        // BI Property Key : a24 (Organization Name)
        private const string KeyAppLifecycleVFBOrgName = "a24";

        // BI Property Key : a25 (Building Name)
        private const string KeyAppLifecycleVFBBuildingName = "a25";

        // BI Property Key : a26 (Space Name)
        private const string KeyAppLifecycleVFBSpaceName = "a26";

        // BI Property Key : a27 (Dynamic Space session id)
        private const string KeyAppLifecycleVFBDynamicSessionId = "a27";

        // BI Property Key : a28 (CrossOrg destination organization id)
        private const string KeyAppLifecycleVFBDestinationOrgId = "a28";

        // BI Property Key : a29 (CrossOrg destination organization name)
        private const string KeyAppLifecycleVFBDestinationOrgName = "a29";

        // user behavior

        // BI Property Key : a25 (Organization Id)
        private const string KeyUserBehaviorOrgId = "a25";

        // BI Property Key : a26 (Building Id)
        private const string KeyUserBehaviorBuildingId = "a26";

        // BI Property Key : a27 (Space Id)
        private const string KeyUserBehaviorSpaceId = "a27";

        // BI Property Key : a28 (Room Token)
        private const string KeyUserBehaviorRoomToken = "a28";

        // BI Property Key : a29 (VFB User type)
        private const string KeyUserBehaviorVFBUserType = "a29";

        // BI Property Key : a40 (Organization Name)
        private const string KeyUserBehaviorVFBOrgName = "a40";

        // BI Property Key : a41 (Building Name)
        private const string KeyUserBehaviorVFBBuildingName = "a41";

        // BI Property Key : a42 (Space Name)
        private const string KeyUserBehaviorVFBSpaceName = "a42";

        // BI Property Key : a43 (Dynamic Space session id)
        private const string KeyUserBehaviorVFBDynamicSessionId = "a43";

        // BI Property Key : a44 (CrossOrg destination organization id)
        private const string KeyUserBehaviorVFBDestinationOrgId = "a44";

        // BI Property Key : a45 (CrossOrg destination organization name)
        private const string KeyUserBehaviorVFBDestinationOrgName = "a45";

        // share

        // BI Property Key : a10 (Organization ID)
        private const string KeyShareOrgId = "a10";

        // BI Property Key : a11 (Building ID)
        private const string KeyShareBuildingId = "a11";

        // BI Property Key : a12 (Space ID)
        private const string KeyShareSpaceId = "a12";

        // BI Property Key : a13 (Room Token)
        private const string KeyShareRoomToken = "a13";

        // BI Property Key : a14 (VFB User type)
        private const string KeyShareVFBUserType = "a14";

        // BI Property Key : a15 (Organization Name)
        private const string KeyShareVFBOrgName = "a15";

        // BI Property Key : a16 (Building Name)
        private const string KeyShareVFBBuildingName = "a16";

        // BI Property Key : a17 (Space Name)
        private const string KeyShareVFBSpaceName = "a17";

        // BI Property Key : a18 (Dynamic Space session id)
        private const string KeyShareVFBDynamicSessionId = "a18";

        // BI Property Key : a19 (CrossOrg destination organization id)
        private const string KeyShareVFBDestinationOrgId = "a19";

        // BI Property Key : a20 (CrossOrg destination organization name)
        private const string KeyShareVFBDestinationOrgName = "a20";

        // error handling

        // BI Property Key : a6 (Organization ID)
        private const string KeyErrorHandlingOrgId = "a6";

        // BI Property Key : a7 (Building ID)
        private const string KeyErrorHandlingBuildingId = "a7";

        // BI Property Key : a8 (Space ID)
        private const string KeyErrorHandlingSpaceId = "a8";

        // BI Property Key : a9 (Room Token)
        private const string KeyErrorHandlingRoomToken = "a9";

        // BI Property Key : a10 (VFB User type)
        private const string KeyErrorHandlingVFBUserType = "a10";

        // BI Property Key : a11 (Organization Name)
        private const string KeyErrorHandlingVFBOrgName = "a11";

        // BI Property Key : a12 (Building Name)
        private const string KeyErrorHandlingVFBBuildingName = "a12";

        // BI Property Key : a13 (Space Name)
        private const string KeyErrorHandlingVFBSpaceName = "a13";

        // BI Property Key : a14 (Dynamic Space session id)
        private const string KeyErrorHandlingVFBDynamicSessionId = "a14";

        // BI Property Key : a15 (CrossOrg destination organization id)
        private const string KeyErrorHandlingVFBDestinationOrgId = "a15";

        // BI Property Key : a16 (CrossOrg destination organization name)
        private const string KeyErrorHandlingVFBDestinationOrgName = "a16";

        // performance

        // BI Property Key : a3 (RoomType)
        private const string KeyPerformanceRoomType = "a3";

        // BI Property Key : a4 (RoomCategory)
        private const string KeyPerformanceRoomCategory = "a4";

        // BI Property Key : a5 (Organization ID)
        private const string KeyPerformanceOrgId = "a5";

        // BI Property Key : a6 (Building ID)
        private const string KeyPerformanceBuildingId = "a6";

        // BI Property Key : a7 (Space ID)
        private const string KeyPerformanceSpaceId = "a7";

        // BI Property Key : a8 (Room Token)
        private const string KeyPerformanceRoomToken = "a8";

        // BI Property Key : a9 (VFB User type)
        private const string KeyPerformanceVFBUserType = "a9";

        // BI Property Key : a10 (User Number)
        private const string KeyPerformanceUserNumber = "a10";

        // BI Property Key : a11 (Object Number)
        private const string KeyPerformanceObjectNumber = "a11";

        // BI Property Key : a12 (AvgRAM)
        private const string KeyPerformanceAvgRAM = "a12";

        // BI Property Key : a13 (MaxRAM)
        private const string KeyPerformanceMaxRAM = "a13";

        // BI Property Key : a14 (FPS)
        private const string KeyPerformanceFPS = "a14";

        // BI Property Key : a15 (OperatingSystem)
        private const string KeyPerformanceOperatingSystem = "a15";

        // BI Property Key : a16 (ProcessorType)
        private const string KeyPerformanceProcessorType = "a16";

        // BI Property Key : a17 (SystemMemorySize)
        private const string KeyPerformanceSystemMemorySize = "a17";

        // BI Property Key : a18 (DeviceModel)
        private const string KeyPerformanceDeviceModel = "a18";

        // BI Property Key : a19 (GraphicsDeviceName)
        private const string KeyPerformanceGraphicsDeviceName = "a19";

        // BI Property Key : a20 (GraphicsMemorySize)
        private const string KeyPerformanceGraphicsMemorySize = "a20";

        // BI Property Key : a21 (Organization Name)
        private const string KeyPerformanceOrgName = "a21";

        // BI Property Key : a22 (Building Name)
        private const string KeyPerformanceBuildingName = "a22";

        // BI Property Key : a23 (Space Name)
        private const string KeyPerformanceSpaceName = "a23";

        // BI Property Key : a24 (Dynamic Space session id)
        private const string KeyPerformanceDynamicSessionId = "a24";

        // BI Property Key : a25 (CrossOrg destination organization id)
        private const string KeyPerformanceVFBDestinationOrgId = "a25";

        // BI Property Key : a26 (CrossOrg destination organization name)
        private const string KeyPerformanceVFBDestinationOrgName = "a26";


        // meeting room data

        // BI Property Key : a6 (Organization ID)
        private const string KeyMeetingRoomDataOrgId = "a6";

        // BI Property Key : a7 (Building ID)
        private const string KeyMeetingRoomDataBuildingId = "a7";

        // BI Property Key : a8 (Space ID)
        private const string KeyMeetingRoomDataSpaceId = "a8";

        // BI Property Key : a9 (Room Token)
        private const string KeyMeetingRoomDataRoomToken = "a9";

        // BI Property Key : a10 (VFB User type)
        private const string KeyMeetingRoomDataVFBUserType = "a10";

        // BI Property Key : a11 (Duration)
        private const string KeyMeetingRoomDataDuration = "a11";

        // BI Property Key : a12 (Organization Name)
        private const string KeyMeetingRoomDataOrgName = "a12";

        // BI Property Key : a13 (Space Name)
        private const string KeyMeetingRoomDataSpaceName = "a13";

        // BI Property Key : a14 (Building Name)
        private const string KeyMeetingRoomDataBuildingName = "a14";

        // BI Property Key : a15 (Dynamic Space session id)
        private const string KeyMeetingRoomDataDynamicSessionId = "a15";

        // BI Property Key : a16 (CrossOrg destination organization id)
        private const string KeyMeetingRoomDataVFBDestinationOrgId = "a16";

        // BI Property Key : a17 (CrossOrg destination organization name)
        private const string KeyMeetingRoomDataVFBDestinationOrgName = "a17";

        // user preference

        // BI Property Key : a12 (Organization ID)
        private const string KeyUserPreferenceOrgId = "a12";

        // BI Property Key : a13 (Building ID)
        private const string KeyUserPreferenceBuildingId = "a13";

        // BI Property Key : a14 (Space ID)
        private const string KeyUserPreferenceSpaceId = "a14";

        // BI Property Key : a15 (Room Token)
        private const string KeyUserPreferenceRoomToken = "a15";

        // BI Property Key : a16 (VFB User type)
        private const string KeyUserPreferenceVFBUserType = "a16";

        // BI Property Key : a17 (Organization Name)
        private const string KeyUserPreferenceOrgName = "a17";

        // BI Property Key : a18 (Space Name)
        private const string KeyUserPreferenceSpaceName = "a18";

        // BI Property Key : a19 (Building Name)
        private const string KeyUserPreferenceBuildingName = "a19";

        // BI Property Key : a20 (Dynamic Space session id)
        private const string KeyUserPreferenceDynamicSessionId = "a20";

        // BI Property Key : a21 (CrossOrg destination organization id)
        private const string KeyUserPreferenceVFBDestinationOrgId = "a21";

        // BI Property Key : a22 (CrossOrg destination organization name)
        private const string KeyUserPreferenceVFBDestinationOrgName = "a22";

        /// <summary>
        /// Share events for content. Each is sent with AddDataBasicShare context, and the stop side
        /// of each start/stop pair carries the duration in a3.
        /// </summary>
        private const string evValueStartReceivingContent = "Start receiving content";
        private const string evValueStopReceivingContent = "Stop receiving content";

        /// <summary>
        /// Sent by SendViewContent, whose int duration also goes into a3.
        /// </summary>
        private const string evValueViewContent = "View content";

        // performance
        private const string evValueCCU = "CCU";
        /// <summary>
        /// Although these sit under the performance heading, the category each one is sent under
        /// differs. Start/Stop using room and CCU go in meeting_room_data records. App close
        /// unexpectedly and Refresh account token failed go in error_handling records. Only FPS,
        /// Minimal FPS and RAM go into performance records.
        /// </summary>
        private const string evValueStartUsingRoom = "Start using room";
        private const string evValueStopUsingRoom = "Stop using room";
        private const string evValueCloseAppUnexpectedly = "App close unexpectedly";
        private const string evValueFPS = "FPS";
        private const string evValueMinFPS = "Minimal FPS";
        private const string evValueRAM = "RAM";
        private const string evValueRefreshAccountTokenFailed = "Refresh account token failed";

        // VFB user type
        private const string keyValueVFBUserTypeOrgAndBuildingMember = "Building member";
        /// <summary>
        /// Returned by GetVFBUserType. Building member is returned when the room's building id is a
        /// key of OmcBuildings. Org other building member is returned when the user's org list
        /// holds the meeting's org id. Other org member is returned when the list is non-empty
        /// without a match. Registered user is returned when there is no org info or the list is
        /// empty.
        /// </summary>
        private const string keyValueVFBUserTypeOrgMember = "Org other building member";
        private const string keyValueVFBUserTypeOtherOrgMember = "Other org member";
        private const string keyValueVFBUserTypeRegisteredUser = "Registered user";
        private const string keyValueVFBUserTypeNonRegisteredUser = "Non registered user";
        /// <summary>
        /// Returned by every early exit in GetVFBUserType: not logged in, no org meeting manager,
        /// no room data or token, a personal office, or no org meeting data for the token. It is
        /// also the starting value before the classification runs.
        /// </summary>
        private const string keyValueVFBUserTypeUnkown = "Unkown";
        #endregion

        /// <summary>
        /// Passed to the base Init in Start together with Application.persistentDataPath.
        /// </summary>
        private const string appId = "YOUR_BI_APP_ID";
        #endregion

        /// <summary>
        /// A new GUID per component instance, written by AddDataBasic into each record so that
        /// records from one run can be grouped. It is not stored on its own, but the close snapshot
        /// stores it, so a replayed close record carries the id of the run that wrote the snapshot
        /// rather than the current one.
        /// </summary>
        private string sessionId = System.Guid.NewGuid().ToString();
        /// <summary>
        /// Milliseconds given to SendFTUESessionLength. SendFtuePageOut attaches it once to the
        /// FTUE_ServerConnection_Out record and then resets it to 0. A value of 0 means nothing is
        /// pending and no a3 is written.
        /// </summary>
        private int ftueDuration = 0;
        /// <summary>
        /// Set by SetFtueSelectedLanguage and used the same way as ftueDuration: written to a4 of
        /// the server-connection page-out record and then cleared to an empty string.
        /// </summary>
        private string ftueSelectedLanguage = string.Empty;
        /// <summary>
        /// Both start as Unknown and are written under a32 and a31 in each AddDataBasic record
        /// until SetCountryCode and SetLocation replace them. SendUserLocation does not change
        /// them.
        /// </summary>
        private string currentCountryCode = keyValueUnknown;
        private string currentLocation = keyValueUnknown;
        /// <summary>
        /// Set only through SetFirstTimeUser. It is read when a record states new or returning
        /// user: a5 on Enter room and a12 on user_behavior records. SendUserType uses its own
        /// parameter instead.
        /// </summary>
        private bool isFirstTimeUser = false;
        /// <summary>
        /// Becomes true only after the start record is handed to SendAndFree. Pause, resume and end
        /// records are skipped while it is false, and SendAppStart does nothing once it is true, so
        /// one start record is sent per component instance.
        /// </summary>
        private bool isAppStartSent = false;
        /// <summary>
        /// Per-run totals supplied by SetStayRegionTotalTimeASession and written only by
        /// SendAppEnd. They are 0 until set, and then go out as the text 0.
        /// </summary>
        private int stayGardenRegionTotalTimeASession = 0;
        private int stayPresentationRegionTotalTimeASession = 0;
        private int stayLobbyTotalTimeASession = 0;
        /// <summary>
        /// Set by SetCurrentDynamicSessionId. GetCurrentDynamicSessionId turns 0 or a negative
        /// value into an empty string, so the default 0 is sent as empty.
        /// </summary>
        private long currentDynamicSessionId = 0;

        /// <summary>
        /// Empty until SetDestinationOrgIdAndName is called. Each org context helper writes both
        /// values, so records sent before the setter carry empty strings, and the values stay until
        /// the next call replaces them.
        /// </summary>
        private string destinationOrgId = "";
        private string destinationOrgName = "";

        /// <summary>
        /// True once the base Init in Start has succeeded. Pause and resume handling checks it; the
        /// quit path does not.
        /// </summary>
        public bool IsInit => isInit;

        /// <summary>
        /// False on builds where Version.IsChinaSku is true. Every Send method returns before
        /// opening a record in that case, while the plain setters still store their values.
        /// </summary>
        public bool IsSupportBI => !Version.IsChinaSku;

        #region Initial
        /// <summary>
        /// Assigned only in Start, from Init's result.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Starts as an empty FileRoomData, not null. Before SetFileRoomData runs, GetRoomId
        /// therefore returns that object's roomId rather than Lobby, and GetRoomCategory goes by
        /// that object's flags. Only SetFileRoomData(null) makes it null.
        /// </summary>
        private FileRoomData currentFileRoomData = new FileRoomData();

        /// <summary>
        /// Cache for the instance accessor. It is public, so it can also be assigned directly, and
        /// once it is set the accessor no longer searches the scene.
        /// </summary>
        public static VRMeetingBIManager biMgr;

        /// <summary>
        /// Looks up the component lazily in the loaded scenes the first time it is needed.
        /// </summary>
        public static VRMeetingBIManager instance {
            get {
                if (biMgr == null) {
                    // FindObjectOfType skips inactive objects. When nothing is found, the warning
                    // is logged and null is returned, and because the cache stays null the next
                    // access searches the scene again.
                    biMgr = (VRMeetingBIManager)FindObjectOfType(typeof(VRMeetingBIManager));
                    if (!biMgr) {
                        Debug.LogWarning(
                            "[VRMeetingBIManager] There need to be one active VRMeetingBIManager script on a GameObject in your scene.");
                    }
                }

                return biMgr;
            }
        } // instance

        /// <summary>
        /// Runs once when the component starts. The stage flag is settled before Init, so Init runs
        /// with it already decided, and the start record is sent only if Init reported success.
        /// </summary>
        private void Start() {

            // A settings override forces the stage flag on. Nothing here turns it off, so in every
            // other case its value comes from the base class.
            if (PDSSettingsUtils.ForceStageServerLocationConfig) {
                isStage = true;
            }
            Debug.Log($"[VRMeetingBIManager][Start] Use stage server: {isStage}");
            // Init receives the app id and Unity's persistent data path. Its bool result becomes
            // isInit, which gates both the automatic start record and the pause/resume handling.
            this.isInit = this.Init(appId, Application.persistentDataPath);
            if (this.isInit) {
                this.SendAppStart();
            }
        }

        /// <summary>
        /// Unity message that only forwards to the public handler, so other code can run the same
        /// quit path by hand.
        /// </summary>
        private void OnApplicationQuit() {
            OnApplicationQuitHandler();
        }

        /// <summary>
        /// Unity message that only forwards to the public handler, so other code can run the same
        /// pause path by hand.
        /// </summary>
        private void OnApplicationPause(bool pause) {
            OnApplicationPauseHandler(pause);
        }

        /// <summary>
        /// Sends the end record and then flushes. It does not check isInit; SendAppEnd's
        /// isAppStartSent check is what keeps an end record from going out without a start record.
        /// </summary>
        public void OnApplicationQuitHandler() {
            if (!IsSupportBI) {
                return;
            }
            // The end record is handed to SendAndFree before FlushAll, so it is among the records
            // the flush covers while the app quits.
            this.SendAppEnd();
            this.FlushAll();
        }

        /// <summary>
        /// Does nothing unless Init succeeded. Pausing sends a pause record and then flushes.
        /// Resuming sends a resume record without a flush.
        /// </summary>
        public void OnApplicationPauseHandler(bool pauseStatus) {
            if (!IsSupportBI) {
                return;
            }
            if (this.isInit) {
                // Both records still depend on isAppStartSent, so a pause before the start record
                // produces no record, although FlushAll still runs.
                if (pauseStatus) {
                    this.SendAppPause();
                    this.FlushAll();
                } else {
                    this.SendAppResume();
                }
            }
        }

        /// <summary>
        /// A0 : app_version
        /// A1 : ALTATRO account id
        /// </summary>
        /// <param name="log"></param>
        private void AddDataBasic(nint log) {
            // Adds the fields shared by almost every record. The account id goes in only when the
            // data manager, users data, local user and profile all exist and
            // IsAbleSendUserPrivacyData allows it. Session id, data point version, HMD type and
            // app version are always written, even with no user known.
            if (VRMeetingDataManager.instance != null &&
                VRMeetingDataManager.instance.UsersData != null &&
                VRMeetingDataManager.instance.UsersData.Me != null &&
                VRMeetingDataManager.instance.UsersData.Me.Profile != null &&
                IsAbleSendUserPrivacyData()) {
                this.AddDataString(log, keyAccountId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            }
            this.AddDataString(log, keySessionId, sessionId);
            this.AddDataString(log, keyBIDataPointVersion, dataPointVersion);
            this.AddDataString(log, keyHmdType, GetHMDType());
            // App version comes from Version.GetFullVersion at send time and goes under a0.
            this.AddDataString(log, keyAppVersion, Version.GetFullVersion());

            // The public id needs the same profile and consent checks as the account id. Payment
            // type needs only the local user, so a user without a profile still gets a30.
            if (VRMeetingDataManager.instance != null &&
                VRMeetingDataManager.instance.UsersData != null &&
                VRMeetingDataManager.instance.UsersData.Me != null) {
                if (VRMeetingDataManager.instance.UsersData.Me.Profile != null && IsAbleSendUserPrivacyData()) {
                    this.AddDataString(log, keyPublicId, VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId);
                }
                // UserPaidType is written as its enum name.
                this.AddDataString(log, KeyPaymentType, VRMeetingDataManager.instance.UsersData.Me.UserPaidType.ToString());
            }
            // Location, country and version type are written even when no user is known; the first
            // two read Unknown until their setters run.
            this.AddDataString(log, KeyLocation, currentLocation);
            this.AddDataString(log, KeyCountryCode, currentCountryCode);
            this.AddDataString(log, KeyVersionType, keyValueVersionTypeRelease);
        }

        /// <summary>
        /// Adds room token and org context under app_lifecycle keys a18 to a29, skipping a23, which
        /// is session time. GetVFBOrgInfo sets every out value, so the empty initial values below
        /// are always overwritten. The user type is worked out separately by GetVFBUserType.
        /// </summary>
        private void AddDataBasicLifecycleVFB(nint log) {
            string vfbOrgId = "";
            string vfbBuildingId = "";
            string vfbSpaceId = "";
            string vfbOrgName = "";
            string vfbSpaceName = "";
            string vfbBuildingName = "";
            // GetVFBUserType runs on every call and logs an error for each missing prerequisite,
            // so each record sent with no login or no room token adds such a log line.
            string vfbUserType = GetVFBUserType();
            GetVFBOrgInfo(out vfbOrgId, out vfbBuildingId, out vfbSpaceId, out vfbOrgName, out vfbSpaceName, out vfbBuildingName);
            AddDataString(log, KeyAppLifecycleOrgId, vfbOrgId);
            AddDataString(log, KeyAppLifecycleBuildingId, vfbBuildingId);
            AddDataString(log, KeyAppLifecycleSpaceId, vfbSpaceId);
            AddDataString(log, KeyAppLifecycleRoomToken, GetRoomToken());
            AddDataString(log, KeyAppLifecycleVFBUserType, vfbUserType);
            AddDataString(log, KeyAppLifecycleVFBOrgName, vfbOrgName);
            AddDataString(log, KeyAppLifecycleVFBBuildingName, vfbBuildingName);
            AddDataString(log, KeyAppLifecycleVFBSpaceName, vfbSpaceName);
            // Empty when no dynamic session id above 0 has been set.
            AddDataString(log, KeyAppLifecycleVFBDynamicSessionId, GetCurrentDynamicSessionId());
            // Destination org id and name are written as stored, empty until
            // SetDestinationOrgIdAndName runs.
            AddDataString(log, KeyAppLifecycleVFBDestinationOrgId, destinationOrgId);
            AddDataString(log, KeyAppLifecycleVFBDestinationOrgName, destinationOrgName);
        }

        /// <summary>
        /// Adds room id, type, category and new/returning user for user_behavior records, then the
        /// org context. Callers run AddDataBasic before it and add their own fields after it.
        /// </summary>
        private void AddDataBasicUserBehavior(nint log) {
            AddDataString(log, keyRoomId, GetRoomId());
            AddDataString(log, KeyUserBehaviorRoomType, GetRoomType());
            AddDataString(log, KeyUserBehaviorRoomCategory, GetRoomCategory());
            // Reads the isFirstTimeUser field at send time, so SetFirstTimeUser has to run before
            // the record is built for a12 to reflect it.
            AddDataString(log, KeyUserBehaviorUserType, isFirstTimeUser ? keyValueNewUser : keyValueReturningUser);
            AddDataBasicUserBehaviorVFB(log);
        }

        /// <summary>
        /// Same content as the lifecycle helper, but under user_behavior keys a25 to a29 and a40 to
        /// a45. Because each category numbers its keys differently, each category has its own
        /// helper instead of one shared method.
        /// </summary>
        private void AddDataBasicUserBehaviorVFB(nint log) {
            string vfbOrgId = "";
            string vfbBuildingId = "";
            string vfbSpaceId = "";
            string vfbOrgName = "";
            string vfbSpaceName = "";
            string vfbBuildingName = "";
            string vfbUserType = GetVFBUserType();
            GetVFBOrgInfo(out vfbOrgId, out vfbBuildingId, out vfbSpaceId, out vfbOrgName, out vfbSpaceName, out vfbBuildingName);
            AddDataString(log, KeyUserBehaviorOrgId, vfbOrgId);
            AddDataString(log, KeyUserBehaviorBuildingId, vfbBuildingId);
            AddDataString(log, KeyUserBehaviorSpaceId, vfbSpaceId);
            AddDataString(log, KeyUserBehaviorRoomToken, GetRoomToken());
            AddDataString(log, KeyUserBehaviorVFBUserType, vfbUserType);
            AddDataString(log, KeyUserBehaviorVFBOrgName, vfbOrgName);
            AddDataString(log, KeyUserBehaviorVFBBuildingName, vfbBuildingName);
            AddDataString(log, KeyUserBehaviorVFBSpaceName, vfbSpaceName);
            AddDataString(log, KeyUserBehaviorVFBDynamicSessionId, GetCurrentDynamicSessionId());
            AddDataString(log, KeyUserBehaviorVFBDestinationOrgId, destinationOrgId);
            AddDataString(log, KeyUserBehaviorVFBDestinationOrgName, destinationOrgName);
        }

        /// <summary>
        /// Context for the newer share records (big screen, public/private, receiving and viewing
        /// content). It adds the room id from GetRoomId, type under a7, category under a8, then org
        /// fields a10 to a20. The older share methods such as SendShare3DModel do not call it and
        /// read the room id from session data instead.
        /// </summary>
        private void AddDataBasicShare(nint log) {
            AddDataString(log, keyRoomId, GetRoomId());
            AddDataString(log, KeyShareRoomType, GetRoomType());
            AddDataString(log, KeyShareRoomCategory, GetRoomCategory());
            AddDataBasicShareVFB(log);
        }

        /// <summary>
        /// Org fields under share keys a10 to a20, with the room token in a13 and the user type in
        /// a14.
        /// </summary>
        private void AddDataBasicShareVFB(nint log) {
            string vfbOrgId = "";
            string vfbBuildingId = "";
            string vfbSpaceId = "";
            string vfbOrgName = "";
            string vfbSpaceName = "";
            string vfbBuildingName = "";
            string vfbUserType = GetVFBUserType();
            GetVFBOrgInfo(out vfbOrgId, out vfbBuildingId, out vfbSpaceId, out vfbOrgName, out vfbSpaceName, out vfbBuildingName);
            AddDataString(log, KeyShareOrgId, vfbOrgId);
            AddDataString(log, KeyShareBuildingId, vfbBuildingId);
            AddDataString(log, KeyShareSpaceId, vfbSpaceId);
            AddDataString(log, KeyShareRoomToken, GetRoomToken());
            AddDataString(log, KeyShareVFBUserType, vfbUserType);
            AddDataString(log, KeyShareVFBOrgName, vfbOrgName);
            AddDataString(log, KeyShareVFBBuildingName, vfbBuildingName);
            AddDataString(log, KeyShareVFBSpaceName, vfbSpaceName);
            AddDataString(log, KeyShareVFBDynamicSessionId, GetCurrentDynamicSessionId());
            AddDataString(log, KeyShareVFBDestinationOrgId, destinationOrgId);
            AddDataString(log, KeyShareVFBDestinationOrgName, destinationOrgName);
        }

        /// <summary>
        /// Org fields under error_handling keys a6 to a16. No wrapper adds room id, type and
        /// category, so each error method writes those itself after calling this.
        /// </summary>
        private void AddDataBasicErrorHandlingVFB(nint log) {
            string vfbOrgId = "";
            string vfbBuildingId = "";
            string vfbSpaceId = "";
            string vfbOrgName = "";
            string vfbSpaceName = "";
            string vfbBuildingName = "";
            string vfbUserType = GetVFBUserType();
            GetVFBOrgInfo(out vfbOrgId, out vfbBuildingId, out vfbSpaceId, out vfbOrgName, out vfbSpaceName, out vfbBuildingName);
            AddDataString(log, KeyErrorHandlingOrgId, vfbOrgId);
            AddDataString(log, KeyErrorHandlingBuildingId, vfbBuildingId);
            AddDataString(log, KeyErrorHandlingSpaceId, vfbSpaceId);
            AddDataString(log, KeyErrorHandlingRoomToken, GetRoomToken());
            AddDataString(log, KeyErrorHandlingVFBUserType, vfbUserType);
            AddDataString(log, KeyErrorHandlingVFBOrgName, vfbOrgName);
            AddDataString(log, KeyErrorHandlingVFBBuildingName, vfbBuildingName);
            AddDataString(log, KeyErrorHandlingVFBSpaceName, vfbSpaceName);
            AddDataString(log, KeyErrorHandlingVFBDynamicSessionId, GetCurrentDynamicSessionId());
            AddDataString(log, KeyErrorHandlingVFBDestinationOrgId, destinationOrgId);
            AddDataString(log, KeyErrorHandlingVFBDestinationOrgName, destinationOrgName);
        }

        /// <summary>
        /// Adds room id, type under a3, category under a4, then org fields from a5 for performance
        /// records. Only the FPS, Minimal FPS and RAM methods use it.
        /// </summary>
        private void AddDataBasicPerformance(nint log) {
            AddDataString(log, keyRoomId, GetRoomId());
            AddDataString(log, KeyPerformanceRoomType, GetRoomType());
            AddDataString(log, KeyPerformanceRoomCategory, GetRoomCategory());
            AddDataBasicPerformanceVFB(log);
        }

        /// <summary>
        /// Org fields under performance keys. The room token is a8 and the user type a9, while
        /// names, dynamic session and destination org start at a21, after the device fields a10 to
        /// a20 that the senders add.
        /// </summary>
        private void AddDataBasicPerformanceVFB(nint log) {
            string vfbOrgId = "";
            string vfbBuildingId = "";
            string vfbSpaceId = "";
            string vfbOrgName = "";
            string vfbSpaceName = "";
            string vfbBuildingName = "";
            string vfbUserType = GetVFBUserType();
            GetVFBOrgInfo(out vfbOrgId, out vfbBuildingId, out vfbSpaceId, out vfbOrgName, out vfbSpaceName, out vfbBuildingName);
            AddDataString(log, KeyPerformanceOrgId, vfbOrgId);
            AddDataString(log, KeyPerformanceBuildingId, vfbBuildingId);
            AddDataString(log, KeyPerformanceSpaceId, vfbSpaceId);
            AddDataString(log, KeyPerformanceRoomToken, GetRoomToken());
            AddDataString(log, KeyPerformanceVFBUserType, vfbUserType);
            AddDataString(log, KeyPerformanceOrgName, vfbOrgName);
            AddDataString(log, KeyPerformanceBuildingName, vfbBuildingName);
            AddDataString(log, KeyPerformanceSpaceName, vfbSpaceName);
            AddDataString(log, KeyPerformanceDynamicSessionId, GetCurrentDynamicSessionId());
            AddDataString(log, KeyPerformanceVFBDestinationOrgId, destinationOrgId);
            AddDataString(log, KeyPerformanceVFBDestinationOrgName, destinationOrgName);
        }

        /// <summary>
        /// Adds room id, type under a4, category under a5 and org fields a6 to a17 for
        /// meeting_room_data records.
        /// </summary>
        private void AddDataBasicMeetingRoomData(nint log) {
            AddDataString(log, keyRoomId, GetRoomId());
            AddDataString(log, KeyMeetingRoomDataRoomType, GetRoomType());
            AddDataString(log, KeyMeetingRoomDataRoomCategory, GetRoomCategory());
            AddDataBasicMeetingRoomDataVFB(log);
        }

        /// <summary>
        /// In this category the space name goes to a13 and the building name to a14, the reverse of
        /// the order used by the lifecycle helper. What matters is the key each value goes to, not
        /// the order of the calls.
        /// </summary>
        private void AddDataBasicMeetingRoomDataVFB(nint log) {
            string vfbOrgId = "";
            string vfbBuildingId = "";
            string vfbSpaceId = "";
            string vfbOrgName = "";
            string vfbSpaceName = "";
            string vfbBuildingName = "";
            string vfbUserType = GetVFBUserType();
            GetVFBOrgInfo(out vfbOrgId, out vfbBuildingId, out vfbSpaceId, out vfbOrgName, out vfbSpaceName, out vfbBuildingName);
            AddDataString(log, KeyMeetingRoomDataOrgId, vfbOrgId);
            AddDataString(log, KeyMeetingRoomDataBuildingId, vfbBuildingId);
            AddDataString(log, KeyMeetingRoomDataSpaceId, vfbSpaceId);
            AddDataString(log, KeyMeetingRoomDataRoomToken, GetRoomToken());
            AddDataString(log, KeyMeetingRoomDataVFBUserType, vfbUserType);
            AddDataString(log, KeyMeetingRoomDataOrgName, vfbOrgName);
            AddDataString(log, KeyMeetingRoomDataSpaceName, vfbSpaceName);
            AddDataString(log, KeyMeetingRoomDataBuildingName, vfbBuildingName);
            AddDataString(log, KeyMeetingRoomDataDynamicSessionId, GetCurrentDynamicSessionId());
            AddDataString(log, KeyMeetingRoomDataVFBDestinationOrgId, destinationOrgId);
            AddDataString(log, KeyMeetingRoomDataVFBDestinationOrgName, destinationOrgName);
        }

        /// <summary>
        /// user_preference records get no room id, type or category from here. Their senders add
        /// the room id themselves and never a type or category.
        /// </summary>
        private void AddDataBasicUserPreference(nint log) {
            AddDataBasicUserPreferenceVFB(log);
        }

        /// <summary>
        /// Org fields under user_preference keys a12 to a22, with the space name in a18 and the
        /// building name in a19.
        /// </summary>
        private void AddDataBasicUserPreferenceVFB(nint log) {
            string vfbOrgId = "";
            string vfbBuildingId = "";
            string vfbSpaceId = "";
            string vfbOrgName = "";
            string vfbSpaceName = "";
            string vfbBuildingName = "";
            string vfbUserType = GetVFBUserType();
            GetVFBOrgInfo(out vfbOrgId, out vfbBuildingId, out vfbSpaceId, out vfbOrgName, out vfbSpaceName, out vfbBuildingName);
            AddDataString(log, KeyUserPreferenceOrgId, vfbOrgId);
            AddDataString(log, KeyUserPreferenceBuildingId, vfbBuildingId);
            AddDataString(log, KeyUserPreferenceSpaceId, vfbSpaceId);
            AddDataString(log, KeyUserPreferenceRoomToken, GetRoomToken());
            AddDataString(log, KeyUserPreferenceVFBUserType, vfbUserType);
            AddDataString(log, KeyUserPreferenceOrgName, vfbOrgName);
            AddDataString(log, KeyUserPreferenceSpaceName, vfbSpaceName);
            AddDataString(log, KeyUserPreferenceBuildingName, vfbBuildingName);
            AddDataString(log, KeyUserPreferenceDynamicSessionId, GetCurrentDynamicSessionId());
            AddDataString(log, KeyUserPreferenceVFBDestinationOrgId, destinationOrgId);
            AddDataString(log, KeyUserPreferenceVFBDestinationOrgName, destinationOrgName);
        }

        /// <summary>
        /// Friend records carry only room id, type and category, using the literal keys a2 to a4,
        /// which match keyFriendRoomId, keyFriendRoomType and keyFriendRoomCategory. No org context
        /// is added.
        /// </summary>
        private void AddDataBasicFriend(nint log) {
            AddDataString(log, "a2", GetRoomId());
            AddDataString(log, "a3", GetRoomType());
            AddDataString(log, "a4", GetRoomCategory());
        }

        /// <summary>
        /// Sends the start record at most once per instance. Start calls it after a successful
        /// Init, but it is public and does not check isInit itself.
        /// </summary>
        public void SendAppStart() {
            if (!IsSupportBI) {
                Debug.Log($"[VRMeetingBIManager][SendAppStart] Not support BI. Return. Is China sku: {Version.IsChinaSku}");
                return;
            }
            if (isAppStartSent == false) {
                Debug.Log($"[VRMeetingBIManager][SendAppStart]");
                nint log = this.Log(categoryAppLifecycle);
                this.AddDataString(log, keyEv, evValueAppStart);
                this.AddDataBasic(log);
                this.SendAndFree(log);
                // Set after the send, so pause, resume and end records are allowed from now on.
                isAppStartSent = true;
            }
        }

        /// <summary>
        /// Sent on quit. Besides the shared fields, it carries the per-run region totals given to
        /// SetStayRegionTotalTimeASession, which are 0 if that setter never ran.
        /// </summary>
        public void SendAppEnd() {
            if (!IsSupportBI) {
                return;
            }
            if (isAppStartSent == true) {
                nint log = this.Log(categoryAppLifecycle);
                this.AddDataString(log, keyEv, evValueAppEnd);
                this.AddDataBasic(log);
                this.AddDataString(log, KeyAppLifecycleStayPresentationRoomTimeASession, stayPresentationRegionTotalTimeASession.ToString());
                this.AddDataString(log, KeyAppLifecycleStayGardenTimeASession, stayGardenRegionTotalTimeASession.ToString());
                this.AddDataString(log, KeyAppLifecycleStayLobbyTimeASession, stayLobbyTotalTimeASession.ToString());
                this.SendAndFree(log);
            } else {
                Debug.Log($"[VRMeetingBIManager][SendAppEnd] Do not send app end because app start not sent.");
            }
        }

        /// <summary>
        /// Enter room record: shared fields, lifecycle org context, room id, the way the room info
        /// was entered, room type and category, and new or returning user.
        /// </summary>
        public void SendEnterRoom(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod method) {
            if (!IsSupportBI) {
                Debug.Log($"[VRMeetingBIManager][SendEnterRoom] Not support BI. Return. Is China sku: {Version.IsChinaSku}");
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendEnterRoom] Method: {method}, room category: {GetRoomCategory()}");
            nint log = this.Log(categoryAppLifecycle);
            this.AddDataString(log, keyEv, evValueEnterRoom);
            this.AddDataBasic(log);          
            // The lifecycle org context and the room id use different keys (a18 onward and a2), so
            // their order here does not matter.
            this.AddDataBasicLifecycleVFB(log);
            this.AddDataString(log, keyRoomId, GetRoomId());

            // Maps the entry method enum to fixed text for a4. For example, QRCode is sent as
            // QRCode, and Unknown or any value not listed falls to the default and is sent as
            // Unknown.
            switch (method) {
                case TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Keyboard:
                    this.AddDataString(log, keyInputMethod, keyValueKeyboard);
                    break;
                case TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Agenda:
                    this.AddDataString(log, keyInputMethod, keyValueAgenda);
                    break;
                case TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.DirectLink:
                    this.AddDataString(log, keyInputMethod, keyValueDirectLink);
                    break;
                case TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.QRCode:
                    this.AddDataString(log, keyInputMethod, keyValueQRCode);
                    break;
                case TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Unknown:
                default:
                    this.AddDataString(log, keyInputMethod, keyValueUnknown);
                    break;
            }

            this.AddDataString(log, KeyAppLifecycleRoomType, GetRoomType());
            this.AddDataString(log, KeyAppLifecycleRoomCategory, GetRoomCategory());
            // Uses a5, which in app_lifecycle records means new or returning user.
            this.AddDataString(log, KeyReturningUser, isFirstTimeUser ? keyValueNewUser : keyValueReturningUser);
            Debug.Log($"[VRMeetingBIManager][SendEnterRoom] Send enter room with user type. " + (isFirstTimeUser ? keyValueNewUser : keyValueReturningUser));             
            this.SendAndFree(log);
        }

        /// <summary>
        /// Leave room record. Unlike Enter room, the room type comes from the meetingRoomType
        /// argument, not from GetRoomType. The two stay times are the caller's values for this
        /// room, not the per-run totals that SendAppEnd sends.
        /// </summary>
        public void SendLeaveRoom(string leaveMethod, int standingDuration, int sittingDuration, string meetingRoomType, int stayPresentationRoomTime, int stayGardenTime) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendLeaveRoom] Method: {leaveMethod}, standing duration: {standingDuration}, sitting duration: {sittingDuration}, meetingRoomType: {meetingRoomType}, stay presentation: {stayPresentationRoomTime}, stay garden: {stayGardenTime}");
            nint log = this.Log(categoryAppLifecycle);
            this.AddDataString(log, keyEv, evValueLeaveRoom);
            this.AddDataBasic(log);
            this.AddDataBasicLifecycleVFB(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, keyLeaveMethod, leaveMethod);

            // A value of -1 means the duration is unknown, and the key is left out. For example,
            // standing 120 and sitting -1 give a6 = 120 and no a7.
            if (standingDuration != -1) {
                this.AddDataString(log, KeyStandingPoseDuration, standingDuration.ToString());
            }

            if (sittingDuration != -1) {
                this.AddDataString(log, KeySittingPoseDuration, sittingDuration.ToString());
            }

            // Category is not written here, only type, so a Leave room record has no a14.
            this.AddDataString(log, KeyAppLifecycleRoomType, meetingRoomType);
            this.AddDataString(log, KeyAppLifecycleStayPresentationRoomTime, stayPresentationRoomTime.ToString());
            this.AddDataString(log, KeyAppLifecycleStayGardenTime, stayGardenTime.ToString());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Pause and resume records carry only the shared fields, and they are skipped until the
        /// start record has gone out.
        /// </summary>
        public void SendAppPause() {
            if (!IsSupportBI) {
                return;
            }
            if (isAppStartSent == true) {
                Debug.Log($"[VRMeetingBIManager][SendAppPause]");
                nint log = this.Log(categoryAppLifecycle);
                this.AddDataString(log, keyEv, evValueAppPause);
                this.AddDataBasic(log);
                this.SendAndFree(log);
            }
        }

        public void SendAppResume() {
            if (!IsSupportBI) {
                return;
            }
            if (isAppStartSent == true) {
                Debug.Log($"[VRMeetingBIManager][SendAppResume]");
                nint log = this.Log(categoryAppLifecycle);
                this.AddDataString(log, keyEv, evValueAppResume);
                this.AddDataBasic(log);
                this.SendAndFree(log);
            }
        }

        /// <summary>
        /// Both sign-out methods send the same ev and differ only in a17: Dressing room here, and
        /// the menu value in the next method.
        /// </summary>
        public void SendClickDressingRoomSignOutButton() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendClickDressingRoomSignOutButton]");
            nint log = this.Log(categoryAppLifecycle);
            this.AddDataString(log, keyEv, evValueSignOut);
            this.AddDataString(log, KeyAppLifecycleSignOutFrom, keyValueDressingRoom);
            this.AddDataBasic(log);
            this.SendAndFree(log);
        }

        public void SendClickAltatroMenuSignOutButton() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendClickAltatroMenuSignOutButton]");
            nint log = this.Log(categoryAppLifecycle);
            this.AddDataString(log, keyEv, evValueSignOut);
            this.AddDataString(log, KeyAppLifecycleSignOutFrom, keyValueAltatroMenu);
            this.AddDataBasic(log);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Region time spent record: region name in a15 and seconds in a16, then room id, type in
        /// a8 and category in a14, shared fields and lifecycle org context.
        /// </summary>
        public void SendRegionTimeSpent(string regionName, int durationInSecond) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendRegionTimeSpent] {regionName} {durationInSecond}");
            nint log = this.Log(categoryAppLifecycle);
            this.AddDataString(log, keyEv, evValueRegionTimeSpent);
            this.AddDataString(log, KeyAppLifecycleRegionName, regionName);
            this.AddDataString(log, KeyAppLifecycleRegionTimeSpent, durationInSecond.ToString());
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, KeyAppLifecycleRoomType, GetRoomType());
            this.AddDataString(log, KeyAppLifecycleRoomCategory, GetRoomCategory());
            this.AddDataBasic(log);
            this.AddDataBasicLifecycleVFB(log);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Sign in carries only the shared fields. Whether the account and public id are included
        /// is decided by IsAbleSendUserPrivacyData at the moment of sending, which the log line
        /// shows.
        /// </summary>
        public void SendSignIn() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendSignIn] Is able send user account info: {IsAbleSendUserPrivacyData()}");
            nint log = this.Log(categoryAppLifecycle);
            this.AddDataString(log, keyEv, evValueSignIn);
            this.AddDataBasic(log);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Session length in seconds goes under a23 as text; a long keeps very long sessions from
        /// overflowing.
        /// </summary>
        public void SendSessionTime(long seconds) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendSessionTime] Seconds: {seconds}");
            nint log = this.Log(categoryAppLifecycle);
            this.AddDataString(log, keyEv, evValueSessionTime);
            this.AddDataString(log, KeyAppLifecycleSessionTime, seconds.ToString());
            this.AddDataBasic(log);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Pattern for the user_behavior events: shared fields, AddDataBasicUserBehavior context,
        /// then a20 from IsUsingHandTracking as True or False. Teleport adds a21 for rotation.
        /// </summary>
        public void SendTeleport(bool isRotate) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendTeleport] Is rotation: {isRotate}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueTeleport);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            // Hand tracking is sampled when the record is built, so it reflects whether a hand is
            // detected at that moment.
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserBehaviorIsRotate, isRotate ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Same layout as the teleport record without a21. This method and the next four differ
        /// only in their ev value.
        /// </summary>
        public void SendEnable3DDrawing() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendEnable3DDrawing]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnable3DDrawing);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendEnableLaserPointer() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendEnableLaserPointer]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnableLaserPointer);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendCreateAnnotation() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendCreateAnnotation]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueCreateAnnotation);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendCreatePersonalNote() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendCreatePersonalNote]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueCreatePersonalNote);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendTakeScreenshot() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendTakeScreenshot]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueTakeScreenshot);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Older share path with no AddDataBasicShare, so no org fields. The room id comes straight
        /// from the session's current meeting room data, and type a7 and category a8 are added by
        /// hand. File type a4 and content category a9 are enum names.
        /// </summary>
        public void SendShare3DModel(TelemetryContentCategory telemetryContentCategory, FileType fileType) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendShare3DModel] File type: {fileType}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueShare3DModel);
            this.AddDataBasic(log);
            // Reads VRMeetingDataManager.instance.SessionData directly, so the data manager, its
            // session data and the current meeting room data must exist when this is called.
            this.AddDataString(log, keyRoomId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            this.AddDataString(log, KeyShareFileType, fileType.ToString());
            this.AddDataString(log, KeyShareContentCategory, telemetryContentCategory.ToString());
            this.AddDataString(log, KeyShareRoomType, GetRoomType());
            this.AddDataString(log, KeyShareRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Same as sharing a 3D model, plus the duration in a3, the key that also holds loading
        /// time in share records.
        /// </summary>
        public void SendUnshare3DModel(int duration, TelemetryContentCategory telemetryContentCategory, FileType fileType) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendUnshare3DModel] Duration: {duration}, file type: {fileType}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueUnshare3DModel);
            this.AddDataBasic(log);
            this.AddDataString(log, keyRoomId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            this.AddDataString(log, KeyShareLoadingTimeOrDuration, duration.ToString());
            this.AddDataString(log, KeyShareFileType, fileType.ToString());
            this.AddDataString(log, KeyShareContentCategory, telemetryContentCategory.ToString());
            this.AddDataString(log, KeyShareRoomType, GetRoomType());
            this.AddDataString(log, KeyShareRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Table size goes into a5 as its enum name; the room id again comes from session data.
        /// </summary>
        public void SendShareTable(TableSize tableSize) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendShareTable] Talbe size: {tableSize}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueShareTable);
            this.AddDataBasic(log);
            this.AddDataString(log, keyRoomId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            this.AddDataString(log, KeyShareTableSize, tableSize.ToString());
            this.AddDataString(log, KeyShareRoomType, GetRoomType());
            this.AddDataString(log, KeyShareRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Duration in a3 and table size in a5, with the same older share layout as SendShareTable.
        /// </summary>
        public void SendUnshareTable(int duration, TableSize tableSize) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendUnshareTable] Duration: {duration}, Talbe size: {tableSize}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueUnshareTable);
            this.AddDataBasic(log);
            this.AddDataString(log, keyRoomId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            this.AddDataString(log, KeyShareLoadingTimeOrDuration, duration.ToString());
            this.AddDataString(log, KeyShareTableSize, tableSize.ToString());
            this.AddDataString(log, KeyShareRoomType, GetRoomType());
            this.AddDataString(log, KeyShareRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Open file and file loading time use the same older share layout; loading time goes in
        /// a3.
        /// </summary>
        public void SendOpenFile(FileType fileType) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendOpenFile] File type: {fileType}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueOpenFile);
            this.AddDataBasic(log);
            this.AddDataString(log, keyRoomId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            this.AddDataString(log, KeyShareFileType, fileType.ToString());
            this.AddDataString(log, KeyShareRoomType, GetRoomType());
            this.AddDataString(log, KeyShareRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        public void SendFileLoadingTime(int loadingTime, FileType fileType) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendFileLoadingTime] Loading time: {loadingTime}, file type: {fileType}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueFileLoadingTime);
            this.AddDataBasic(log);
            this.AddDataString(log, keyRoomId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            this.AddDataString(log, KeyShareLoadingTimeOrDuration, loadingTime.ToString());
            this.AddDataString(log, KeyShareFileType, fileType.ToString());
            this.AddDataString(log, KeyShareRoomType, GetRoomType());
            this.AddDataString(log, KeyShareRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Error record layout: shared fields, error_handling org context, room id, the caller's
        /// cause string under a3, then room type a4 and category a5. Network and voice disconnect
        /// read the room id from session data; the other error methods use GetRoomId.
        /// </summary>
        public void SendNetworkDisconnectCause(string cause) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendNetworkDisconnectCause] Cause: {cause}");
            nint log = this.Log(categoryErrorHandling);
            this.AddDataString(log, keyEv, evValueNetworkDisconnect);
            this.AddDataBasic(log);
            this.AddDataBasicErrorHandlingVFB(log);
            this.AddDataString(log, keyRoomId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            this.AddDataString(log, KeyNetworkErrorHandlingCause, cause);
            this.AddDataString(log, KeyErrorHandlingRoomType, GetRoomType());
            this.AddDataString(log, KeyErrorHandlingRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        public void SendVoiceDisconnectCause(string cause) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendVoiceDisconnectCause] Cause: {cause}");
            nint log = this.Log(categoryErrorHandling);
            this.AddDataString(log, keyEv, evValueVoiceDisconnect);
            this.AddDataBasic(log);
            this.AddDataBasicErrorHandlingVFB(log);
            this.AddDataString(log, keyRoomId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            this.AddDataString(log, KeyNetworkErrorHandlingCause, cause);
            this.AddDataString(log, KeyErrorHandlingRoomType, GetRoomType());
            this.AddDataString(log, KeyErrorHandlingRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Connect failures can happen before any room is joined, and this method takes the room id
        /// from GetRoomId, which returns Lobby when there is no room data.
        /// </summary>
        public void SendCanNotConnectToServerCause(string cause) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendCanNotConnectToServerCause] Cause: {cause}");
            nint log = this.Log(categoryErrorHandling);
            this.AddDataString(log, keyEv, evValueCanNotConnectToServer);
            this.AddDataBasic(log);
            this.AddDataBasicErrorHandlingVFB(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, KeyNetworkErrorHandlingCause, cause);
            // Room type is fixed to Unknown here, while category still comes from GetRoomCategory.
            this.AddDataString(log, KeyErrorHandlingRoomType, keyValueUnknown);
            this.AddDataString(log, KeyErrorHandlingRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        public void SendNetworkUnstableCause(string cause) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendNetworkUnstableCause] Cause: {cause}");
            nint log = this.Log(categoryErrorHandling);
            this.AddDataString(log, keyEv, evValueNetworkUnstable);
            this.AddDataBasic(log);
            this.AddDataBasicErrorHandlingVFB(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, KeyNetworkErrorHandlingCause, cause);
            this.AddDataString(log, KeyErrorHandlingRoomType, GetRoomType());
            this.AddDataString(log, KeyErrorHandlingRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Replays the snapshot stored by SetAppColosedUnexpectedlyInfo. The values describe the
        /// run that wrote the snapshot, not the current one.
        /// </summary>
        public void SendCloseAppUnexpectedly() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendCloseAppUnexpectedly]");
            var info = GetAppColosedUnexpectedlyInfo();
            // Null when nothing is stored or reading failed. In that case only an error is logged
            // and nothing is sent.
            if(info == null) {
                Debug.LogError("[VRMeetingBIManager][SendCloseAppUnexpectedly] Failed to get previous app session info.");
                return;
            }
            // Does not clear the stored snapshot. CleanAppColosedUnexpectedlyInfo has to be called
            // for that, otherwise a later call sends the same snapshot again.
            SendCloseAppUnexpectedly(info.accountId, info.sessionId, info.hmdType, info.appVersion, info.userPublicId, info.roomId, info.meetingRoomType, info.roomCategory, info.orgId, info.buildingId, info.spaceId, info.roomToken, info.userType, info.orgName, info.buildingName, info.spaceName, info.paymentType, info.userLocation, info.countryCode, info.versionType, info.destOrgId, info.destOrgName);
        }

        /// <summary>
        /// Builds the error record field by field without AddDataBasic, because the values must
        /// come from the stored run; only the data point version is from this build. The dynamic
        /// session id is not part of the snapshot, so that key is not written.
        /// </summary>
        public void SendCloseAppUnexpectedly(string accountId, string sessionId, string hmdType, string appVersion, string userPublicId, string roomId, string meetingRoomType, string roomCategory, string orgId, string buildingId, string spaceId, string roomToken, string userType, string orgName, string buildingName, string spaceName, string paymentType, string userLocation, string countryCode, string versionType, string destOrgId, string destOrgName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendCloseAppUnexpectedly] Send with parameters.");
            nint log = this.Log(categoryErrorHandling);
            this.AddDataString(log, keyEv, evValueCloseAppUnexpectedly);
            // Account and public id are written even when empty, which is how the snapshot stores
            // them when consent was not given.
            this.AddDataString(log, keyAccountId, accountId);
            this.AddDataString(log, keySessionId, sessionId);
            this.AddDataString(log, keyBIDataPointVersion, dataPointVersion);
            this.AddDataString(log, keyHmdType, hmdType);
            this.AddDataString(log, keyAppVersion, appVersion);
            this.AddDataString(log, keyPublicId, userPublicId);
            this.AddDataString(log, keyRoomId, roomId);
            this.AddDataString(log, KeyErrorHandlingRoomType, meetingRoomType);
            this.AddDataString(log, KeyErrorHandlingRoomCategory, roomCategory);
            this.AddDataString(log, KeyErrorHandlingOrgId, orgId);
            this.AddDataString(log, KeyErrorHandlingBuildingId, buildingId);
            this.AddDataString(log, KeyErrorHandlingSpaceId, spaceId);
            this.AddDataString(log, KeyErrorHandlingRoomToken, roomToken);
            this.AddDataString(log, KeyErrorHandlingVFBUserType, userType);
            this.AddDataString(log, KeyErrorHandlingVFBOrgName, orgName);
            this.AddDataString(log, KeyErrorHandlingVFBBuildingName, buildingName);
            this.AddDataString(log, KeyErrorHandlingVFBSpaceName, spaceName);
            this.AddDataString(log, KeyPaymentType, paymentType);
            this.AddDataString(log, KeyLocation, userLocation);
            this.AddDataString(log, KeyCountryCode, countryCode);
            this.AddDataString(log, KeyVersionType, versionType);
            this.AddDataString(log, KeyErrorHandlingVFBDestinationOrgId, destOrgId);
            this.AddDataString(log, KeyErrorHandlingVFBDestinationOrgName, destOrgName);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Error record with no cause field; the room id comes from GetRoomId.
        /// </summary>
        public void SendRefreshAccountTokenFailed() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendRefreshAccountTokenFailed]");
            nint log = this.Log(categoryErrorHandling);
            this.AddDataString(log, keyEv, evValueRefreshAccountTokenFailed);
            this.AddDataBasic(log);
            this.AddDataBasicErrorHandlingVFB(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, KeyErrorHandlingRoomType, GetRoomType());
            this.AddDataString(log, KeyErrorHandlingRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Performance records take their numbers as preformatted strings from the caller and write
        /// them unchanged; this method does no computation on them.
        /// </summary>
        public void SendFPS(string avgFps, string avgUserNumber, string avgObjectNumber) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendFPS] Avg. fps: {avgFps}");
            nint log = this.Log(categoryPerformance);
            this.AddDataString(log, keyEv, evValueFPS);
            this.AddDataBasic(log);
            this.AddDataBasicPerformance(log);
            this.AddDataString(log, KeyPerformanceUserNumber, avgUserNumber);
            this.AddDataString(log, KeyPerformanceObjectNumber, avgObjectNumber);
            this.AddDataString(log, KeyPerformanceFPS, avgFps);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Minimal FPS adds device details from Unity's SystemInfo: OS, processor type, system and
        /// graphics memory in megabytes, device model and GPU name.
        /// </summary>
        public void SendMinFPS(string minFps, string userNumber, string objectNumber) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendMinFPS] Min fps: {minFps}");
            nint log = this.Log(categoryPerformance);
            this.AddDataString(log, keyEv, evValueMinFPS);
            this.AddDataBasic(log);
            this.AddDataBasicPerformance(log);
            this.AddDataString(log, KeyPerformanceUserNumber, userNumber);
            this.AddDataString(log, KeyPerformanceObjectNumber, objectNumber);
            this.AddDataString(log, KeyPerformanceFPS, minFps);
            this.AddDataString(log, KeyPerformanceOperatingSystem, SystemInfo.operatingSystem);
            this.AddDataString(log, KeyPerformanceProcessorType, SystemInfo.processorType);
            this.AddDataString(log, KeyPerformanceSystemMemorySize, SystemInfo.systemMemorySize.ToString());
            this.AddDataString(log, KeyPerformanceDeviceModel, SystemInfo.deviceModel);
            this.AddDataString(log, KeyPerformanceGraphicsDeviceName, SystemInfo.graphicsDeviceName);
            this.AddDataString(log, KeyPerformanceGraphicsMemorySize, SystemInfo.graphicsMemorySize.ToString());
            this.SendAndFree(log);
        }

        /// <summary>
        /// RAM record with the average and maximum as given, plus system memory in megabytes from
        /// SystemInfo for comparison.
        /// </summary>
        public void SendRAM(string avgRam, string maxRam, string avgUserNumber, string avgObjectNumber) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendRAM] Avg. ram: {avgRam}, max ram: {maxRam}");
            nint log = this.Log(categoryPerformance);
            this.AddDataString(log, keyEv, evValueRAM);
            this.AddDataBasic(log);
            this.AddDataBasicPerformance(log);
            this.AddDataString(log, KeyPerformanceUserNumber, avgUserNumber);
            this.AddDataString(log, KeyPerformanceObjectNumber, avgObjectNumber);
            this.AddDataString(log, KeyPerformanceAvgRAM, avgRam);
            this.AddDataString(log, KeyPerformanceMaxRAM, maxRam);
            this.AddDataString(log, KeyPerformanceSystemMemorySize, SystemInfo.systemMemorySize.ToString());
            this.SendAndFree(log);
        }

        /// <summary>
        /// FTUE page entry, where the ev is the page name itself. For example, FTUE_Welcome becomes
        /// FTUE_Welcome_In, while a name already ending in _In is kept, so callers may pass either
        /// form.
        /// </summary>
        public void SendFtuePageIn(string pageIn) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendFtuePageIn] Page: {pageIn}");
            if (!pageIn.EndsWith("_In")) {
                pageIn = pageIn + "_In";
            }
            nint log = this.Log(categoryFtue);
            this.AddDataString(log, keyEv, pageIn);
            this.AddDataBasic(log);
            this.SendAndFree(log);
        }

        /// <summary>
        /// FTUE page exit with the page time in a2, in milliseconds. For example, after
        /// SendFTUESessionLength(45000) and SetFtueSelectedLanguage("en"),
        /// SendFtuePageOut("FTUE_ServerConnection", 1200) sends ev FTUE_ServerConnection_Out with
        /// a2 = 1200, a3 = 45000 and a4 = en. It then clears both stored values, so later page-out
        /// records lack them.
        /// </summary>
        public void SendFtuePageOut(string pageOut, int pageDurationMs, string buttonName = "") {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendFtuePageOut] Page: {pageOut}, page duration: {pageDurationMs}");
            if (!pageOut.EndsWith("_Out")) {
                pageOut = pageOut + "_Out";
            }
            nint log = this.Log(categoryFtue);
            this.AddDataString(log, keyEv, pageOut);
            this.AddDataBasic(log);
            this.AddDataString(log, KeyFtuePageDuration, pageDurationMs.ToString());

            // The match is on the suffixed name, so passing either FTUE_ServerConnection or
            // FTUE_ServerConnection_Out triggers it. A stored total of 0 is not sent.
            if (this.ftueDuration > 0 && pageOut == "FTUE_ServerConnection_Out") {
                this.AddDataString(log, KeyFtueTotalDuration, this.ftueDuration.ToString());
                this.ftueDuration = 0;
            }

            if (string.IsNullOrEmpty(ftueSelectedLanguage) == false && pageOut == "FTUE_ServerConnection_Out") {
                this.AddDataString(log, KeyFtueLanguageSelection, ftueSelectedLanguage);
                ftueSelectedLanguage = "";
            }

            // Tutorial pages also get the button name in a6, which is an empty string when the
            // caller gave none.
            if (pageOut.StartsWith("Tutorial_")) {
                this.AddDataString(log, KeyFtueTutorialButtonName, buttonName);
            }
            this.SendAndFree(log);
        }

        /// <summary>
        /// Sends nothing; it only stores the total for the server-connection page-out record, and a
        /// later call overwrites an unused earlier value.
        /// </summary>
        public void SendFTUESessionLength(int totalDurationMs) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendFTUESessionLength] FTUE duration: {totalDurationMs}");
            this.ftueDuration = totalDurationMs;
        }

        /// <summary>
        /// Also sends nothing; it stores the code for the same page-out record.
        /// </summary>
        public void SetFtueSelectedLanguage(string langCode) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SetFtueSelectedLanguage] Language code: {langCode}");
            this.ftueSelectedLanguage = langCode;
        }

        public void SendAvatarData(string avatarType, string suitType, string suitColor, string shirtColor, string shirtPattern) {
            if (!IsSupportBI) {
                return;
            }
        }

        /// <summary>
        /// Audiences record with the city in a2 and the country in a3. It does not update the
        /// location and country stored for AddDataBasic; those change only through their setters.
        /// </summary>
        public void SendUserLocation(string countryCode, string cityName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendUserLocation] Country: {countryCode}, Location: {cityName}");
            nint log = this.Log(categoryAudiences);
            this.AddDataString(log, keyEv, evValueUserLocation);
            this.AddDataBasic(log);
            this.AddDataString(log, KeyAudiencesUserLocation, cityName);
            this.AddDataString(log, KeyAudiencesUserCountry, countryCode);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Returns the headset device enum name of the local user, or an empty string when the data
        /// manager, users data or local user is missing.
        /// </summary>
        private string GetHMDType() {
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null) {
                return VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice.ToString();
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// Does not check IsSupportBI, so the flag is kept on every build. It affects only records
        /// sent afterwards.
        /// </summary>
        public void SetFirstTimeUser(bool isFTU) {
            Debug.Log($"[VRMeetingBIManager][SetFirstTimeUser]");
            isFirstTimeUser = isFTU;
        }

        /// <summary>
        /// The parameter hides the field of the same name, so a4 reflects the value passed in, not
        /// the one stored by SetFirstTimeUser.
        /// </summary>
        public void SendUserType(bool isFirstTimeUser) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendUserType] First time user: {isFirstTimeUser}");
            Debug.Log($"[VRMeetingBIManager][SendUserType] Is able send user account info: {IsAbleSendUserPrivacyData()}");
            nint log = this.Log(categoryAudiences);
            this.AddDataString(log, keyEv, evValueUserType);
            this.AddDataBasic(log);
            this.AddDataString(log, KeyAudiencesUserType, isFirstTimeUser ? keyValueNewUser : keyValueReturningUser);
            this.SendAndFree(log);
        }

        public void SendMirrorBigScreen(string bigScreenName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendMirrorBigScreen]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnableMirrorBigScreen);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendPublishTeamNoteCount() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendPublishTeamNoteCount]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValuePublishTeamNote);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendEnableHostControl() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendEnableHostControl]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnableHostControl);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendEnableWebBrowser() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendEnableWebBrowser]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnableWebBrowser);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendOpenFilePanel() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendOpenFilePanel]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnableFilePanel);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendOpenVirtualDesktop() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendOpenVirtualDesktop]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnableVirtualDesktop);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendOpenWhiteboard() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendOpenWhiteboard]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnableWhiteboard);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Share record for web content. The ev is the unshare-web name and a3 holds the duration.
        /// The room id comes from session data, and no org fields are added.
        /// </summary>
        public void SendWebSharingDuration(int duration) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendWebSharingDuration] Duration: {duration}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueUnshareWebToBigScreen);
            this.AddDataBasic(log);
            this.AddDataString(log, keyRoomId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            this.AddDataString(log, KeyShareLoadingTimeOrDuration, duration.ToString());
            this.AddDataString(log, KeyShareRoomType, GetRoomType());
            this.AddDataString(log, KeyShareRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Adds the caller's hand id under a3, after the shared user_behavior fields.
        /// </summary>
        public void SendEnableEmoji(string handId) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendEnableEmoji] {handId}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnableEmoji);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserBehaviorHandId, handId);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Adds the emoji under a4 as given.
        /// </summary>
        public void SendSendEmoji(string emoji) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendSendEmoji] {emoji}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueSendEmoji);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserBehaviorEmojiType, emoji);
            this.SendAndFree(log);
        }

        public void Send3DModelOpenInteractionMenu() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][Send3DModelOpenInteractionMenu]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueOpen3DModelInteractionMenu);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendCleanRoom() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendCleanRoom]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueCleanRoom);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Feedback record; unlike its neighbours it has no hand tracking field.
        /// </summary>
        public void SendLogUploaded() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendLogUploaded]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueSendFeedback);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.SendAndFree(log);
        }

        public void SendMute() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendMute]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueMute);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendUnmute() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendUnmute]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueUnmute);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendOpenParticipantList() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendOpenParticipantList]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueOpenParticipantList);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendSpawnQuickStartGuide() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendSpawnQuickStartGuide]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueOpenQuickStartGuide);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Name card record: a5 gets AlwaysShow, Automatic or AlwaysHide from the mode.
        /// </summary>
        public void SendTurnNameCard(NameCardController.VisibilityMode visibilityMode) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendTurnNameCard] {visibilityMode}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueTurnOnOffNameCard);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            // No default case: a mode outside the three listed sends the record without a5.
            switch (visibilityMode) {
                case NameCardController.VisibilityMode.AlwaysShow:
                    this.AddDataString(log, KeyUserBehaviorNameCardOnOff, keyValueNameCardAlwaysShow);
                    break;
                case NameCardController.VisibilityMode.Automatic:
                    this.AddDataString(log, KeyUserBehaviorNameCardOnOff, keyValueNameCardAutomatic);
                    break;
                case NameCardController.VisibilityMode.AlwaysHide:
                    this.AddDataString(log, KeyUserBehaviorNameCardOnOff, keyValueNameCardAlwaysHide);
                    break;
            }
            this.SendAndFree(log);
        }

        /// <summary>
        /// a6 carries the calibration action text from the caller.
        /// </summary>
        public void SendCalibrationAction(string action) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendCalibrationAction] Action: {action}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueCalibrate);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserBehaviorCalibrate, action);

            this.SendAndFree(log);
        }

        /// <summary>
        /// Sends the total, not the two counts: 2 local and 3 other models give a6 = 5. The room id
        /// comes from session data.
        /// </summary>
        public void Send3DModelNumber(int localUserModelNumber, int OtherUserModelNumber) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][Send3DModelNumber] local user model number: {localUserModelNumber}, other user model number: {OtherUserModelNumber}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValue3DModelNum);
            this.AddDataBasic(log);
            this.AddDataString(log, KeyShare3DModelNumber, (localUserModelNumber + OtherUserModelNumber).ToString());
            this.AddDataString(log, keyRoomId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            this.AddDataString(log, KeyShareRoomType, GetRoomType());
            this.AddDataString(log, KeyShareRoomCategory, GetRoomCategory());
            this.SendAndFree(log);
        }

        public void SendHostControl(string hostControlAction, string hostControlActionOption) {
            if (!IsSupportBI) {
                return;
            }
            // A null or empty option becomes N/A before logging and sending.
            if (string.IsNullOrEmpty(hostControlActionOption)) {
                hostControlActionOption = keyValueNotAvailable;
            }
            Debug.Log($"[VRMeetingBIManager][SendHostControl] Action: {hostControlAction}, option: {hostControlActionOption}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueHostControl);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserBehaviorHostControlAction, hostControlAction);
            this.AddDataString(log, KeyUserBehaviorHostControlActionOption, hostControlActionOption);
            this.SendAndFree(log);
        }

        /// <summary>
        /// a9 holds the up-sell action text.
        /// </summary>
        public void SendUpSellClicked(string action) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendUpSellClicked]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueClickUpSell);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserBehaviorUpSellAction, action);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Avatar record with a8 fixed to VR client and no room context.
        /// </summary>
        public void SendAvatarCustomized() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendAvatarCustomized]");
            nint log = this.Log(categoryAvatar);
            this.AddDataString(log, keyEv, evValueAvatarCustomized);
            this.AddDataBasic(log);
            this.AddDataString(log, KeyAvatarCustomizedClient, keyValueAvatarCustomizedClientVR);
            this.SendAndFree(log);
        }

        /// <summary>
        /// meeting_room_data records share a layout: shared fields, room and org context, then
        /// their own field. This one and SendRoomCCU both put the user count in a3 and differ only
        /// in ev.
        /// </summary>
        public void SendRoomUserNumber(int userNumber) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendRoomUserNumber] User number: {userNumber}");
            nint log = this.Log(categoryMeetingRoomData);
            this.AddDataString(log, keyEv, evValueRoomUserNumber);
            this.AddDataBasic(log);
            this.AddDataBasicMeetingRoomData(log);
            this.AddDataString(log, KeyMeetingRoomDataUserNumber, userNumber.ToString());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Start using room carries only the context, with no field of its own.
        /// </summary>
        public void SendStartUsingRoom() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendStartUsingRoom]");
            nint log = this.Log(categoryMeetingRoomData);
            this.AddDataString(log, keyEv, evValueStartUsingRoom);
            this.AddDataBasic(log);
            this.AddDataBasicMeetingRoomData(log);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Duration in seconds goes under a11 as text.
        /// </summary>
        public void SendStopUsingRoom(long durationSeconds) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendStopUsingRoom] Duration: {durationSeconds} seconds");
            nint log = this.Log(categoryMeetingRoomData);
            this.AddDataString(log, keyEv, evValueStopUsingRoom);
            this.AddDataBasic(log);
            this.AddDataBasicMeetingRoomData(log);
            this.AddDataString(log, KeyMeetingRoomDataDuration, durationSeconds.ToString());
            this.SendAndFree(log);
        }

        public void SendRoomCCU(int userNumber) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendRoomCCU] {userNumber}");
            nint log = this.Log(categoryMeetingRoomData);
            this.AddDataString(log, keyEv, evValueCCU);
            this.AddDataBasic(log);
            this.AddDataBasicMeetingRoomData(log);
            this.AddDataString(log, KeyMeetingRoomDataUserNumber, userNumber.ToString());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Enter area and access area both write the area name in a18 and differ only in ev.
        /// </summary>
        public void SendRoomEnterArea(string areaName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendRoomEnterArea] Area name: {areaName}");
            nint log = this.Log(categoryMeetingRoomData);
            this.AddDataString(log, keyEv, evValueRoomEnterArea);
            this.AddDataBasic(log);
            this.AddDataBasicMeetingRoomData(log);
            this.AddDataString(log, KeyMeetingRoomDataAreaName, areaName);
            this.SendAndFree(log);
        }

        public void SendRoomAccessArea(string areaName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendRoomAccessArea] Area name: {areaName}");
            nint log = this.Log(categoryMeetingRoomData);
            this.AddDataString(log, keyEv, evValueRoomAccessArea);
            this.AddDataBasic(log);
            this.AddDataBasicMeetingRoomData(log);
            this.AddDataString(log, KeyMeetingRoomDataAreaName, areaName);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Maps the tool to an ev name. Drawing pen, emoji and laser pen reuse the names sent by
        /// SendEnable3DDrawing, SendEnableEmoji and SendEnableLaserPointer, so both paths produce
        /// the same event.
        /// </summary>
        public void SendOpenToolFromSyncMenu(ToolName toolName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendOpenToolFromSyncMenu] {toolName}");
            string value = "";
            switch (toolName) {
                case ToolName.Camera:
                    value = evValueEnableCamera;
                    break;
                case ToolName.DrawingPen:
                    value = evValueEnable3DDrawing;
                    break;
                case ToolName.Emoji:
                    value = evValueEnableEmoji;
                    break;
                case ToolName.LaserPen:
                    value = evValueEnableLaserPointer;
                    break;
                case ToolName.Note:
                    value = evValueEnableNote;
                    break;
                case ToolName.LiveCaption:
                    value = evValueEnableLiveCaption;
                    break;
                // Unmapped tools log an error and return before Log is called, so no record is
                // opened.
                default:
                    Debug.LogError("[VRMeetingBIManager][SendOpenToolFromSyncMenu] Unknown tool.");
                    return;
            }
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, value);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Adds the spot name in a13 and the scene name in a14.
        /// </summary>
        public void SendTeleportToSpot(string teleportSpotName, string sceneName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendTeleportToSpot] {teleportSpotName} {sceneName}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueTeleportToSpot);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserBehaviorTeleportSpotName, teleportSpotName);
            this.AddDataString(log, KeyUserBehaviorSceneName, sceneName);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Music player control: spot, scene, button, song, volume and mute status go to a13 to a18
        /// as given.
        /// </summary>
        public void SendMusicPlayerControl(string teleportSpotName, string sceneName, string buttonName, string songName, string volume, string muteStatus, string controlPanelName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendMusicPlayerControl] {teleportSpotName} {sceneName} {buttonName} {songName} {volume} {muteStatus} {controlPanelName}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueMusicPlayerControl);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserBehaviorTeleportSpotName, teleportSpotName);
            this.AddDataString(log, KeyUserBehaviorSceneName, sceneName);
            this.AddDataString(log, KeyUserBehaviorMusicPlayerButtonName, buttonName);
            this.AddDataString(log, KeyUserBehaviorMusicPlayerSongName, songName);
            this.AddDataString(log, KeyUserBehaviorMusicPlayerVolume, volume);
            this.AddDataString(log, KeyUserBehaviorMusicPlayerMuteStatus, muteStatus);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Stay time at a spot in a19. This method and SendPlayMusicTime have no hand tracking
        /// field.
        /// </summary>
        public void SendStayTeleportSpotTime(string teleportSpotName, string sceneName, int time) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendStayTeleportSpotTime] {teleportSpotName} {sceneName} {time}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueStaySpotTime);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorTeleportSpotName, teleportSpotName);
            this.AddDataString(log, KeyUserBehaviorSceneName, sceneName);
            this.AddDataString(log, KeyUserBehaviorTimeInSecond, time.ToString());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Song in a16, scene in a14 and time in a19.
        /// </summary>
        public void SendPlayMusicTime(string musicName, string sceneName, int time) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendPlayMusicTime] {musicName} {sceneName} {time}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValuePlayMusicTime);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorMusicPlayerSongName, musicName);
            this.AddDataString(log, KeyUserBehaviorSceneName, sceneName);
            this.AddDataString(log, KeyUserBehaviorTimeInSecond, time.ToString());
            this.SendAndFree(log);
        }

        public void SendEnableSyncMenu() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendEnableSyncMenu]");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnableSyncMenu);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendVisitFriendHome() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendVisitFriendHome] Is handtracking {IsUsingHandTracking()}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueVisitFriendHome);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendInstantInviteFriend() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendInstantInviteFriend] Is handtracking {IsUsingHandTracking()}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueInstantInviteFriend);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendOpenTeleportMenu() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendOpenTeleportMenu] Is handtracking {IsUsingHandTracking()}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnableTeleportMenu);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Portal index in a22 and URL in a23, both as strings.
        /// </summary>
        public void SendEnterPortal(string portalIndex, string portalUrl) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendEnterPortal] Is handtracking {IsUsingHandTracking()} {portalIndex} {portalUrl}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnterPortal);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserBehaviorPortalIndex, portalIndex);
            this.AddDataString(log, KeyUserBehaviorPortalUrl, portalUrl);
            this.SendAndFree(log);
        }

        public void SendEnterDressingRoom() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendEnterDressingRoom] Is handtracking {IsUsingHandTracking()}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueEnterDressingRoom);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        public void SendViewProfileImage() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendViewProfileImage] Is handtracking {IsUsingHandTracking()}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueViewProfileImageOnAltatroMenu);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Menu item name under a46.
        /// </summary>
        public void SendClickAltatroMenuItem(string itemName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendClickAltatroMenuItem] Item name {itemName}, Is handtracking {IsUsingHandTracking()}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueClickAltatroMenuItem);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorIsUsingHandTracking, IsUsingHandTracking() ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserBehaviorAltatroMenuItemName, itemName);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Device number in a24 as text.
        /// </summary>
        public void SendStartRemoteDesktopStreaming(int deviceNumber) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendStartRemoteDesktopStreaming] Device number: {deviceNumber}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueStartRemoteDesktopStreaming);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorDeviceNumber, deviceNumber.ToString());
            this.SendAndFree(log);
        }

        /// <summary>
        /// The duration arrives as a string and goes into a19 unchanged.
        /// </summary>
        public void SendStopRemoteDesktopStreaming(string durationSeconds) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendStopRemoteDesktopStreaming] Duration: {durationSeconds}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValueStopRemoteDesktopStreaming);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorTimeInSecond, durationSeconds);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Game name in a47 and play time in a48.
        /// </summary>
        public void SendPlayMiniGame(string gameName, long playTime) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendPlayMiniGame] Game name: {gameName}, play time: {playTime}");
            nint log = this.Log(categoryUserBehavior);
            this.AddDataString(log, keyEv, evValuePlayMiniGame);
            this.AddDataBasic(log);
            this.AddDataBasicUserBehavior(log);
            this.AddDataString(log, KeyUserBehaviorMiniGameName, gameName.ToString());
            this.AddDataString(log, KeyUserBehaviorPlayMiniGameTime, playTime.ToString());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Dressing room avatar records carry only the shared fields and the room id; no type,
        /// category or org context.
        /// </summary>
        public void SendClickDressingRoomCreateAvatarButton() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendClickDressingRoomCreateAvatarButton]");
            nint log = this.Log(categoryAvatar);
            this.AddDataString(log, keyEv, evValueCreateAvatar);
            this.AddDataBasic(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.SendAndFree(log);
        }

        public void SendClickDressingRoomCalibrationButton() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendClickDressingRoomCalibrationButton]");
            nint log = this.Log(categoryAvatar);
            this.AddDataString(log, keyEv, evValueCalibrate);
            this.AddDataBasic(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.SendAndFree(log);
        }

        public void SendClickDressingRoomCalibrationSaveHeightButton() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendClickDressingRoomCalibrationSaveHeightButton]");
            nint log = this.Log(categoryAvatar);
            this.AddDataString(log, keyEv, evValueSaveStandingCalibrationHeight);
            this.AddDataBasic(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Big screen sharing uses AddDataBasicShare, so unlike the older share methods it has org
        /// fields. File type and content category are caller strings.
        /// </summary>
        public void SendShareToBigScreen(string fileType, string contentCategory) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendShareToBigScreen] File type: {fileType}, content category: {contentCategory}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueShareToBigScreen);
            this.AddDataBasic(log);
            this.AddDataBasicShare(log);
            this.AddDataString(log, KeyShareFileType, fileType);
            this.AddDataString(log, KeyShareContentCategory, contentCategory);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Duration in milliseconds goes into a3.
        /// </summary>
        public void SendUnshareToBigScreen(string fileType, string contentCategory, long durationMS) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendUnShareToBigScreen] File type: {fileType}, content category: {contentCategory}, duration: {durationMS} ms");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueUnshareToBigScreen);
            this.AddDataBasic(log);
            this.AddDataBasicShare(log);
            this.AddDataString(log, KeyShareLoadingTimeOrDuration, durationMS.ToString());
            this.AddDataString(log, KeyShareFileType, fileType);
            this.AddDataString(log, KeyShareContentCategory, contentCategory);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Public/private pair: the make-private record carries the duration in a3.
        /// </summary>
        public void SendMakeContentPublic(string fileType, string contentCategory) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendMakeContentPublic] File type: {fileType}, content category: {contentCategory}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueMakeContentPublic);
            this.AddDataBasic(log);
            this.AddDataBasicShare(log);
            this.AddDataString(log, KeyShareFileType, fileType);
            this.AddDataString(log, KeyShareContentCategory, contentCategory);
            this.SendAndFree(log);
        }

        public void SendMakeContentPrivate(string fileType, string contentCategory, long duration) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendMakeContentPrivate] File type: {fileType}, content category: {contentCategory}, duration: {duration} ms");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueMakeContentPrivate);
            this.AddDataBasic(log);
            this.AddDataBasicShare(log);
            this.AddDataString(log, KeyShareLoadingTimeOrDuration, duration.ToString());
            this.AddDataString(log, KeyShareFileType, fileType);
            this.AddDataString(log, KeyShareContentCategory, contentCategory);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Receiving pair: the stop side carries the duration in a3.
        /// </summary>
        public void SendStartReceivingContent(string fileType, string contentCategory) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendStartReceivingContent] File type: {fileType}, content category: {contentCategory}");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueStartReceivingContent);
            this.AddDataBasic(log);
            this.AddDataBasicShare(log);
            this.AddDataString(log, KeyShareFileType, fileType);
            this.AddDataString(log, KeyShareContentCategory, contentCategory);
            this.SendAndFree(log);
        }

        public void SendStopReceivingContent(string fileType, string contentCategory, long duration) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendStopReceivingContent] File type: {fileType}, content category: {contentCategory}, duration: {duration} ms");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueStopReceivingContent);
            this.AddDataBasic(log);
            this.AddDataBasicShare(log);
            this.AddDataString(log, KeyShareLoadingTimeOrDuration, duration.ToString());
            this.AddDataString(log, KeyShareFileType, fileType);
            this.AddDataString(log, KeyShareContentCategory, contentCategory);
            this.SendAndFree(log);
        }

        /// <summary>
        /// View content: the int duration goes in a3.
        /// </summary>
        public void SendViewContent(string fileType, string contentCategory, int duration) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendViewContent] File type: {fileType}, content category: {contentCategory}, duration: {duration} ms");
            nint log = this.Log(categoryShare);
            this.AddDataString(log, keyEv, evValueViewContent);
            this.AddDataBasic(log);
            this.AddDataBasicShare(log);
            this.AddDataString(log, KeyShareLoadingTimeOrDuration, duration.ToString());
            this.AddDataString(log, KeyShareFileType, fileType);
            this.AddDataString(log, KeyShareContentCategory, contentCategory);
            this.SendAndFree(log);
        }

        /// <summary>
        /// User preference record for the zone settings: enabled in a5, launch method in a6, size
        /// in a7, mute in a8, hide nameplate in a9, plus the room id.
        /// </summary>
        public void SendSafeZoneSettings(bool isEnableSafeZone, LaunchSettingsMenuMethod launchSettingsMenuMethod, SafeZoneSizeType safeZoneSize, bool isMute, bool hideNameplateCard) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendSafeZoneSettings] {isEnableSafeZone} {launchSettingsMenuMethod} {safeZoneSize} {isMute} {hideNameplateCard}");
            nint log = this.Log(categoryUserPreference);
            this.AddDataString(log, keyEv, evValueSafeZoneSettings);
            this.AddDataBasic(log);
            this.AddDataBasicUserPreference(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, KeyUserPreferenceIsSafeZoneEnabled, isEnableSafeZone ? keyValueTrue : keyValueFalse);
            // Known launch methods become fixed text. Any other value is sent as its enum name, so
            // new enum members still appear.
            switch (launchSettingsMenuMethod) {
                case LaunchSettingsMenuMethod.NewFeatureDialog:
                    this.AddDataString(log, KeyUserPreferenceLaunchSettingsMenuMethod, keyValueLaunchSettingsMenuNewFeatureDialog);
                    break;
                case LaunchSettingsMenuMethod.Manually:
                    this.AddDataString(log, KeyUserPreferenceLaunchSettingsMenuMethod, keyValueLaunchSettingsMenuManually);
                    break;
                default:
                    this.AddDataString(log, KeyUserPreferenceLaunchSettingsMenuMethod, launchSettingsMenuMethod.ToString());
                    break;
            }
            // Same fallback for zone size: Personal and Social map to fixed text, and anything
            // else is sent as its enum name.
            switch (safeZoneSize) {
                case SafeZoneSizeType.Personal:
                    this.AddDataString(log, KeyUserPreferenceSafeZoneSize, keyValueSafeZoneSizePersonal);
                    break;
                case SafeZoneSizeType.Social:
                    this.AddDataString(log, KeyUserPreferenceSafeZoneSize, keyValueSafeZoneSizeSocial);
                    break;
                default:
                    this.AddDataString(log, KeyUserPreferenceSafeZoneSize, safeZoneSize.ToString());
                    break;
            }
            this.AddDataString(log, KeyUserPreferenceSafeZoneMute, isMute ? keyValueTrue : keyValueFalse);
            this.AddDataString(log, KeyUserPreferenceSafeZoneHideNameplateCard, hideNameplateCard ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Funnel page record: previous page in a3 and current page in a4.
        /// </summary>
        public void SendFunnelPage(string previousPageName, string currentPageName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendFunnelPage] {previousPageName} {currentPageName}");
            nint log = this.Log(categoryUserPreference);
            this.AddDataString(log, keyEv, evValuePage);
            this.AddDataBasic(log);
            this.AddDataBasicUserPreference(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, KeyUserPreferencePreviousPage, previousPageName);
            this.AddDataString(log, KeyUserPreferenceCurrentPage, currentPageName);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Dialog id in a10 and the chosen option as True or False in a11.
        /// </summary>
        public void SendDialogDecision(string dialogId, bool isSelectOptionTrue) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendDialogDecision] {dialogId} {isSelectOptionTrue}");
            nint log = this.Log(categoryUserPreference);
            this.AddDataString(log, keyEv, evValueDialogDecision);
            this.AddDataBasic(log);
            this.AddDataBasicUserPreference(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, KeyUserPreferenceDialogId, dialogId);
            this.AddDataString(log, KeyUserPreferenceDialogOption, isSelectOptionTrue ? keyValueTrue : keyValueFalse);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Change and download theme both write the theme name to a23 and differ only in ev.
        /// </summary>
        public void SendChangeEnvironmentTheme(string themeName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendChangeEnvironmentTheme] {themeName}");
            nint log = this.Log(categoryUserPreference);
            this.AddDataString(log, keyEv, evValueChangeEnvironmentTheme);
            this.AddDataBasic(log);
            this.AddDataBasicUserPreference(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, KeyUserPreferenceEnvironmentThemeName, themeName);
            this.SendAndFree(log);
        }

        public void SendDownloadEnvironmentTheme(string themeName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendDownloadEnvironmentTheme] {themeName}");
            nint log = this.Log(categoryUserPreference);
            this.AddDataString(log, keyEv, evValueDownloadEnvironmentTheme);
            this.AddDataBasic(log);
            this.AddDataBasicUserPreference(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, KeyUserPreferenceEnvironmentThemeName, themeName);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Setting tab name in a24.
        /// </summary>
        public void SendSettingTab(string tabName) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendSettingTab] {tabName}");
            nint log = this.Log(categoryUserPreference);
            this.AddDataString(log, keyEv, evValueSettingTab);
            this.AddDataBasic(log);
            this.AddDataBasicUserPreference(log);
            this.AddDataString(log, keyRoomId, GetRoomId());
            this.AddDataString(log, KeyUserPreferenceSettingTabName, tabName);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Add friend record with the method text under a5.
        /// </summary>
        public void SendAddFriendMethod(string method) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendAddFriendMethod] {method}");
            nint log = this.Log(categoryFriend);
            this.AddDataString(log, keyEv, evValueAddFriend);
            this.AddDataBasic(log);
            this.AddDataBasicFriend(log);
            this.AddDataString(log, keyFriendAddFriendMethod, method);
            this.SendAndFree(log);
        }

        public void SendHasReadChatMessage() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendHasReadChatMessage]");
            nint log = this.Log(categoryFriend);
            this.AddDataString(log, keyEv, evValueHasReadChatMessage);
            this.AddDataBasic(log);
            this.AddDataBasicFriend(log);
            this.SendAndFree(log);
        }

        public void SendHasSentChatMessage() {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendHasSentChatMessage]");
            nint log = this.Log(categoryFriend);
            this.AddDataString(log, keyEv, evValueHasSentChatMessage);
            this.AddDataBasic(log);
            this.AddDataBasicFriend(log);
            this.SendAndFree(log);
        }

        /// <summary>
        /// Stay time in a8 as given.
        /// </summary>
        public void SendFriendStayTime(long stayTime) {
            if (!IsSupportBI) {
                return;
            }
            Debug.Log($"[VRMeetingBIManager][SendFriendStayTime] Time: {stayTime}");
            nint log = this.Log(categoryFriend);
            this.AddDataString(log, keyEv, evValueFriendStayTime);
            this.AddDataBasic(log);
            this.AddDataBasicFriend(log);
            this.AddDataString(log, KeyFriendStayTime, stayTime.ToString());
            this.SendAndFree(log);
        }

        /// <summary>
        /// Stores the totals for SendAppEnd; no IsSupportBI check, and nothing is sent.
        /// </summary>
        public void SetStayRegionTotalTimeASession(int stayPresentationTime, int stayGardenTime, int stayLobbyTime) {
            stayPresentationRegionTotalTimeASession = stayPresentationTime;
            stayGardenRegionTotalTimeASession = stayGardenTime;
            stayLobbyTotalTimeASession = stayLobbyTime;
        }

        /// <summary>
        /// Used by AddDataBasic (a32) and by the close snapshot.
        /// </summary>
        public void SetCountryCode(string countryCode) {
            this.currentCountryCode = countryCode;
        }

        /// <summary>
        /// Used by AddDataBasic (a31) and by the close snapshot.
        /// </summary>
        public void SetLocation(string location) {
            this.currentLocation = location;
        }

        /// <summary>
        /// Room type is the room's custom scene name. It is Unknown when there is no room data or
        /// the scene is null or empty.
        /// </summary>
        private string GetRoomType() {
            if (currentFileRoomData != null && string.IsNullOrEmpty(currentFileRoomData.customScene) == false) {
                return currentFileRoomData.customScene;
            }
            return keyValueUnknown;
        }

        /// <summary>
        /// Returns Lobby only when the room data is null. Otherwise the stored roomId is returned
        /// as is, even when empty or null.
        /// </summary>
        private string GetRoomId() {
            string id = keyValueRegionTypeLobby;
            if (currentFileRoomData != null) {
                id = currentFileRoomData.roomId;
            }
            return id;
        }

        /// <summary>
        /// Returns an empty string without room data, otherwise the stored token as is.
        /// </summary>
        private string GetRoomToken() {
            if (currentFileRoomData != null) {
                return currentFileRoomData.token;
            }
            return "";
        }

        /// <summary>
        /// The personal office flag wins over the performance flag: a room with both set reports
        /// the personal office custom scene from the join room manager. Without room data the
        /// category is Unknown; with room data but neither flag it is General.
        /// </summary>
        private string GetRoomCategory() {
            string category = keyValueUnknown;
            if (currentFileRoomData != null) {
                if (currentFileRoomData.isPersonalOffice) {
                    return VRMeetingJoinRoomManager.Instance.PersonalOfficeCustomScene;
                } else if (currentFileRoomData.isPerformanceMeetingRoom) {
                    return "PerformanceMeetingRoom";
                } else {
                    return keyValueGeneral;
                }
            }
            return category;
        }

        /// <summary>
        /// Fills six org fields for the current room, starting from Unknown. The space and building
        /// come from the org meeting data for the room token. Org id and name come from the local
        /// user's profile, whatever the room is.
        /// </summary>
        private void GetVFBOrgInfo(out string orgId, out string buildingId, out string spaceId, out string orgName, out string spaceName, out string buildingName) {
            orgId = keyValueUnknown;
            buildingId = keyValueUnknown;
            spaceId = keyValueUnknown;
            orgName = keyValueUnknown;
            spaceName = keyValueUnknown;
            buildingName = keyValueUnknown;

            // Needs the org meeting manager, room data and a non-empty token; otherwise all space
            // and building fields stay Unknown.
            if (VRMeetingViverseForBusinessManager.Instance != null &&
                currentFileRoomData != null &&
                string.IsNullOrEmpty(currentFileRoomData.token) == false) {
                var meeting = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(currentFileRoomData.token);
                if (meeting != null) {
                    spaceName = meeting.name;
                    // A container meeting is itself the building: its token is both space id and
                    // building id, and its name both space and building name. For example,
                    // container token T with name N gives spaceId = buildingId = T and spaceName =
                    // buildingName = N.
                    if (VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeContainer(currentFileRoomData.token)) {
                        spaceId = meeting.roomToken;
                        buildingId = meeting.roomToken;
                        buildingName = meeting.name;
                    } else if (VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypePersistent(currentFileRoomData.token) ||
                        VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeDynamic(currentFileRoomData.token)) {
                        // Persistent and dynamic meetings belong to a container. The building id
                        // is that container id, which replaces Unknown even when empty, and the
                        // building name is looked up only when the id is non-empty and known.
                        buildingId = meeting.belongToContainer;
                        spaceId = meeting.roomToken;
                        if (string.IsNullOrEmpty(buildingId) == false) {
                            var building = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(buildingId);
                            if (building != null) {
                                buildingName = building.name;
                            }
                        }
                    }
                }
            }

            // Org id and name overwrite Unknown only when they are non-empty in the profile.
            if (VRMeetingDataManager.instance != null &&
                VRMeetingDataManager.instance.UsersData != null) {
                if (VRMeetingDataManager.instance.UsersData.Me != null &&
                    VRMeetingDataManager.instance.UsersData.Me.Profile != null) {
                    if (string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId) == false) {
                        orgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
                    }
                    if (string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgName) == false) {
                        orgName = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgName;
                    }
                }
            }
        }

        /// <summary>
        /// Classifies the local user against the current room's org. Each missing prerequisite
        /// returns keyValueVFBUserTypeUnkown after logging why, and personal offices also return
        /// it.
        /// </summary>
        private string GetVFBUserType() {
            if (SocialManager.instance == null || SocialManager.instance.HasLoggedUser() == false) {
                Debug.LogError($"[VRMeetingBIManager][GetVFBUserType] Noot logged in.");
                return keyValueVFBUserTypeUnkown;
            }
            if (VRMeetingViverseForBusinessManager.Instance == null) {
                Debug.LogError($"[VRMeetingBIManager][GetVFBUserType] Failed to get VRMeetingViverseForBusinessManager instance.");
                return keyValueVFBUserTypeUnkown;
            }
            if (currentFileRoomData == null || string.IsNullOrEmpty(currentFileRoomData.token)) {
                Debug.LogError($"[VRMeetingBIManager][GetVFBUserType] Failed to get room token.");
                return keyValueVFBUserTypeUnkown;
            }
            if (currentFileRoomData.isPersonalOffice) {
                Debug.Log($"[VRMeetingBIManager][GetVFBUserType] Is personal space.");
                return keyValueVFBUserTypeUnkown;
            }
            var orgMeetingData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(currentFileRoomData.token);
            if (orgMeetingData == null) {
                Debug.LogError($"[VRMeetingBIManager][GetVFBUserType] Failed to get org meeting data.");
                return keyValueVFBUserTypeUnkown;
            }           
            string vfbUserType = keyValueVFBUserTypeUnkown;
            string buildingId = "";
            // The building id is found the same way as in GetVFBOrgInfo. For other org meeting
            // types it stays empty, and the building check below fails.
            if (VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeContainer(currentFileRoomData.token)) {
                buildingId = orgMeetingData.roomToken;
            } else if (VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypePersistent(currentFileRoomData.token) ||
                VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeDynamic(currentFileRoomData.token)) {
                buildingId = orgMeetingData.belongToContainer;
            }
            // Membership in the room's building, checked as a key in OmcBuildings, takes priority
            // over any org match.
            if (VRMeetingViverseForBusinessManager.Instance.OmcBuildings != null &&
                string.IsNullOrEmpty(buildingId) == false &&
                VRMeetingViverseForBusinessManager.Instance.OmcBuildings.ContainsKey(buildingId)) {
                vfbUserType = keyValueVFBUserTypeOrgAndBuildingMember;
            } else {
                // Without any user org info the user counts as a registered user.
                if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo == null) {
                    vfbUserType = keyValueVFBUserTypeRegisteredUser;
                } else {
                    // Checks the user's orgs for the meeting's org id. A match gives the org
                    // member value, no match in a non-empty list gives other org member, and an
                    // empty or null list gives registered user.
                    var orgInfos = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org;
                    if (orgInfos != null && orgInfos.Count > 0) {
                        bool isFindOrg = false;
                        foreach (var orgInfo in orgInfos) {
                            if (orgInfo != null && orgInfo.org_id == orgMeetingData.orgId) {
                                vfbUserType = keyValueVFBUserTypeOrgMember;
                                isFindOrg = true;
                                break;
                            }
                        }
                        if (isFindOrg == false) {
                            vfbUserType = keyValueVFBUserTypeOtherOrgMember;
                        }
                    } else {
                        vfbUserType = keyValueVFBUserTypeRegisteredUser;
                    }
                }
            }
            return vfbUserType;
        }

        /// <summary>
        /// True when either hand manager reports a detected hand, checking the right hand first. A
        /// missing manager counts as not detected.
        /// </summary>
        private bool IsUsingHandTracking() {
            if (CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager != null && CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.IsHandDetected) {
                return true;
            }
            if (CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager != null && CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.IsHandDetected) {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Copies the given room data field by field into this class's own FileRoomData, so later
        /// changes to the caller's object fields do not change the context of records. Passing null
        /// clears it, which switches the getters to their no-room fallbacks.
        /// </summary>
        public void SetFileRoomData(FileRoomData fileRoomData) {
            Debug.Log($"[VRMeetingBIManager][SetFileRoomData][Enter]");
            if (fileRoomData == null) {
                currentFileRoomData = null;
                Debug.Log($"[VRMeetingBIManager][SetFileRoomData][Leave] set null data");
                return;
            }
            // Recreated when an earlier null call cleared it, so the copy below has a target.
            if (currentFileRoomData == null) {
                this.currentFileRoomData = new FileRoomData();
            }

            currentFileRoomData.id = fileRoomData.id;
            currentFileRoomData.token = fileRoomData.token;
            currentFileRoomData.lastAccessTime = fileRoomData.lastAccessTime;
            currentFileRoomData.roomId = fileRoomData.roomId;
            currentFileRoomData.password = fileRoomData.password;
            currentFileRoomData.guestCode = fileRoomData.guestCode;
            currentFileRoomData.description = fileRoomData.description;
            currentFileRoomData.success = fileRoomData.success;
            currentFileRoomData.isHost = fileRoomData.isHost;
            currentFileRoomData.customScene = fileRoomData.customScene;
            currentFileRoomData.error = fileRoomData.error;
            currentFileRoomData.areaAddress = fileRoomData.areaAddress;
            currentFileRoomData.area = fileRoomData.area;
            currentFileRoomData.key = fileRoomData.key;
            currentFileRoomData.iv = fileRoomData.iv;
            currentFileRoomData.maxNumberCanJoin = fileRoomData.maxNumberCanJoin;
            currentFileRoomData.webViewServer = fileRoomData.webViewServer;
            currentFileRoomData.virtualDesktopServer = fileRoomData.virtualDesktopServer;
            currentFileRoomData.webViewStreamingUrl = fileRoomData.webViewStreamingUrl;
            currentFileRoomData.isPersonal = fileRoomData.isPersonal;
            currentFileRoomData.isPersonalOffice = fileRoomData.isPersonalOffice;
            currentFileRoomData.ownerName = fileRoomData.ownerName;
            currentFileRoomData.creator = fileRoomData.creator;
            currentFileRoomData.roomType = fileRoomData.roomType;
            currentFileRoomData.startTime = fileRoomData.startTime; 
            currentFileRoomData.endTime = fileRoomData.endTime;
            currentFileRoomData.telColLength = fileRoomData.telColLength;
            currentFileRoomData.telColWidth = fileRoomData.telColWidth;
            currentFileRoomData.showGroundMesh = fileRoomData.showGroundMesh;
            currentFileRoomData.permanentPublicWindows = fileRoomData.permanentPublicWindows;
            currentFileRoomData.isPerformanceMeetingRoom = fileRoomData.isPerformanceMeetingRoom;
            currentFileRoomData.agoraUid = fileRoomData.agoraUid;
            currentFileRoomData.performanceRole = fileRoomData.performanceRole;
            // The area list gets a new array of the same length with slots assigned one by one;
            // null stays null.
            currentFileRoomData.areaList = null;
            if (fileRoomData.areaList != null) {
                currentFileRoomData.areaList = new AreaVsAddressData[fileRoomData.areaList.Length];
                for (int i = 0; i < fileRoomData.areaList.Length; i++) {
                    currentFileRoomData.areaList[i] = fileRoomData.areaList[i];
                }
            }
            Debug.Log($"[VRMeetingBIManager][SetFileRoomData][Leave] isPersonalOffice : {currentFileRoomData.isPersonalOffice}, customScene : {currentFileRoomData.customScene}");
        }

        /// <summary>
        /// Resets to an empty FileRoomData rather than null, so GetRoomId then returns that
        /// object's roomId instead of Lobby.
        /// </summary>
        public void CleanFileRoomData() {
            this.currentFileRoomData = new FileRoomData();
        }

        /// <summary>
        /// True only for a personal office whose custom scene does not contain ARPersonal and whose
        /// creator is the signed-in account.
        /// </summary>
        private bool IsCurrentRoomMyHome() {
            if (currentFileRoomData == null ||
                currentFileRoomData.isPersonalOffice == false ||
                currentFileRoomData.customScene.Contains("ARPersonal") ||
                SocialManager.instance == null ||
                SocialManager.instance.IsSignInAccount(currentFileRoomData.creator) == false) {
                return false;
            } else {
                return true;
            }
        }

        /// <summary>
        /// True when friend graph support is on and at least one online friend is listed.
        /// </summary>
        private bool IsFriendInTheSpace() {
            if (AddressBookUtils.IsSupportFriendGraph == false) {
                return false;
            }
            User[] onlineFriends = VRMeetingDataManager.instance.UsersData.AllOnlineFriends;
            if (onlineFriends != null && onlineFriends.Length > 0) {
                return true;
            } else {
                return false;
            }
        }

        #region VFB User Performance Info In SharedPref

        /// <summary>
        /// Snapshots the current context into PlayerPrefs, so SendCloseAppUnexpectedly can report
        /// it on a later call, even after a restart. Any exception is logged and the write is
        /// skipped.
        /// </summary>
        public void SetAppColosedUnexpectedlyInfo() {
            Debug.Log($"[VRMeetingBIManager][SetAppColosedUnexpectedlyInfo]");
            try {
                string orgId = "";
                string buildingId = "";
                string spaceId = "";
                string orgName = "";
                string spaceName = "";
                string buildingName = "";
                string vfbUserType = GetVFBUserType();
                GetVFBOrgInfo(out orgId, out buildingId, out spaceId, out orgName, out spaceName, out buildingName);
                BIAppCloseInfo info = new BIAppCloseInfo();
                // Account and public id are stored only with consent, and otherwise as empty
                // strings, which the replay writes as is.
                info.accountId = (IsAbleSendUserPrivacyData() == true) ? VRMeetingDataManager.instance.UsersData.Me.Profile.Id : "";
                info.sessionId = sessionId;
                info.hmdType = GetHMDType();
                info.appVersion = Version.GetFullVersion();
                info.userPublicId = (IsAbleSendUserPrivacyData() == true) ? VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId : "";
                info.roomId = GetRoomId();
                info.meetingRoomType = GetRoomType();
                info.roomCategory = GetRoomCategory();
                info.orgId = orgId;
                info.buildingId = buildingId;
                info.spaceId = spaceId;
                info.roomToken = GetRoomToken();
                info.userType = vfbUserType;
                info.orgName = orgName;
                info.buildingName = buildingName;
                info.spaceName = spaceName;
                info.paymentType = VRMeetingDataManager.instance.UsersData.Me.UserPaidType.ToString();
                info.userLocation = currentLocation;
                info.countryCode = currentCountryCode;
                info.versionType = keyValueVersionTypeRelease;
                info.destOrgId = destinationOrgId;
                info.destOrgName = destinationOrgName;
                // Stored as indented JSON.
                string infoJson = Newtonsoft.Json.JsonConvert.SerializeObject(info, Newtonsoft.Json.Formatting.Indented);
                if(string.IsNullOrEmpty(infoJson)) {
                    Debug.LogError($"[VRMeetingBIManager][SetAppColosedUnexpectedly] Failed to serialize app info.");
                    return;
                }
                int size = infoJson.Length;
                Debug.Log($"[VRMeetingBIManager][SetAppColosedUnexpectedly] App info length: {size}");
                // At 2000 characters or more only an error is logged; the value is still written.
                if(size >= 2000) {
                    Debug.LogError($"[VRMeetingBIManager][SetAppColosedUnexpectedly] Size of reigstry value exceeded 2k.");
                }
                // Save is called right after SetString, so the snapshot is written to storage at
                // once instead of waiting for Unity to save PlayerPrefs on quit.
                PlayerPrefs.SetString("TelemetryAppColosedUnexpectedlyInfo", infoJson);
                PlayerPrefs.Save();
            } catch (Exception ex) {
                Debug.LogError($"[VRMeetingBIManager][SetAppColosedUnexpectedly] Failed to set PlayerPrefs. Ex: {ex.Message}");
                return;
            }
        }

        /// <summary>
        /// Returns null when the key is missing or reading throws.
        /// </summary>
        public BIAppCloseInfo GetAppColosedUnexpectedlyInfo() {
            Debug.Log($"[VRMeetingBIManager][GetAppColosedUnexpectedlyInfo]");
            try {
                if (PlayerPrefs.HasKey("TelemetryAppColosedUnexpectedlyInfo")) {
                    string infoJson = PlayerPrefs.GetString("TelemetryAppColosedUnexpectedlyInfo");
                    var info = new BIAppCloseInfo();
                    // Fields are filled by JsonUtility from the JSON that Newtonsoft wrote; both
                    // use the public field names as keys.
                    JsonUtility.FromJsonOverwrite(infoJson, info);
                    return info;
                }                
            } catch (Exception ex) {
                Debug.LogError($"[VRMeetingBIManager][SetAppColosedUnexpectedly] Failed to get PlayerPrefs of app colosed unexpectedly info. Ex: {ex.Message}");
                return null;
            }
            return null;
        }

        /// <summary>
        /// Deletes the snapshot and saves; after this GetAppColosedUnexpectedlyInfo returns null.
        /// </summary>
        public void CleanAppColosedUnexpectedlyInfo() {
            Debug.Log($"[VRMeetingBIManager][CleanAppColosedUnexpectedlyInfo]");
            try {
                PlayerPrefs.DeleteKey("TelemetryAppColosedUnexpectedlyInfo");
                PlayerPrefs.Save();
            } catch (Exception ex) {
                Debug.LogError($"[VRMeetingBIManager][CleanAppColosedUnexpectedlyInfo] Failed to delete PlayerPrefs of app colosed unexpectedly info. Ex: {ex.Message}");
                return;
            }
        }

        /// <summary>
        /// Plain field bag for the snapshot. Every field is a string, including payment type and
        /// version type.
        /// </summary>
        public class BIAppCloseInfo {
            public string accountId;
            public string sessionId;
            public string hmdType;
            public string appVersion;
            public string userPublicId;
            public string roomId;
            public string meetingRoomType;
            public string roomCategory;
            public string orgId;
            public string buildingId;
            public string spaceId;
            public string roomToken;
            public string userType;
            public string orgName;
            public string buildingName;
            public string spaceName;
            public string paymentType;
            public string userLocation;
            public string countryCode;
            public string versionType;
            public string destOrgId;
            public string destOrgName;
        }

        /// <summary>
        /// Consent check for the account id and public id. It returns false when the data manager,
        /// users data or local user is missing, and true only when ApplicationUsageTrackingSetting
        /// equals 1; 0, 2 or any other value means no.
        /// </summary>
        private bool IsAbleSendUserPrivacyData() {
            if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.UsersData == null || VRMeetingDataManager.instance.UsersData.Me == null) {
                return false;
            }
            if(VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting != 1) {
                return false;
            }
            return true;
        }
        #endregion

        #region Dynamic Space

        /// <summary>
        /// Stored without an IsSupportBI check. Values of 0 or below are later sent as empty.
        /// </summary>
        public void SetCurrentDynamicSessionId(long id) {
            Debug.Log($"[VRMeetingBIManager][SetCurrentDynamicSessionId] Session id: {id}");
            currentDynamicSessionId = id;
        }

        /// <summary>
        /// For example, 0 or -5 give an empty string, and 12345 gives 12345.
        /// </summary>
        public string GetCurrentDynamicSessionId() {
            if(currentDynamicSessionId <= 0) {
                return "";
            }
            return currentDynamicSessionId.ToString();
        }

        // Cross Org
        public void SetDestinationOrgIdAndName(string destOrgId, string destOrgName) {
            // The org name passes through SyncStringUtils.GetHideString before logging, while the
            // id is logged unchanged. The stored name itself is not altered.
            Debug.Log($"[VRMeetingBIManager][SetDestinationOrgIdAndName] Dest. org id: {destOrgId}, org name: { SyncStringUtils.GetHideString(destOrgName)}");
            // Both values go into every org context helper and the snapshot until the next call
            // replaces them.
            destinationOrgId = destOrgId;
            destinationOrgName = destOrgName;
        }

        #endregion
    }
}
