using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.SavedData;
using VRMeeting.Table;
using VRMeeting.Telemetry;
using VRMeeting.Telemetry.VFB;

namespace VRMeeting.Events.TelemetryEvents
{
    /// <summary>
    /// This event is called when navigating to a new page in the FTUE.
    /// </summary>
    public class TelemetryFunnelPageEvent
    {
        /// <summary>
        /// The page being navigated to; one event is sent for each page change.
        /// </summary>
        public readonly VRMeetingTelemetryDefinition.Funnel currentPage;

        public TelemetryFunnelPageEvent(VRMeetingTelemetryDefinition.Funnel currentPage)
        {
            this.currentPage = currentPage;
        }
    }

    /// <summary>
    /// This event is called when clicking the button in Dressing Room Canvas.
    /// </summary>
    public class TelemetryClickDressingRoomButtonEvent
    {
        /// <summary>
        /// Expected values of buttonName; the constructor checks nothing, so pass these rather than
        /// typed text.
        /// </summary>
        public const string CreateAvatar = "Create avatar";
        public const string Calibrate = "Calibrate";
        public const string SaveStandingCalibrationHeight = "Save standing calibration height";
        public const string SignOut = "Sign out";
        public readonly string buttonName;
        public TelemetryClickDressingRoomButtonEvent(string buttonName)
        {
            this.buttonName = buttonName;
        }
    }

    /// <summary>
    /// This event is called when clicking the button in the Address Book
    /// </summary>
    public class TelemetryClickAddressBookButtonEvent
    {
        /// <summary>
        /// Expected values of buttonName; any other string is stored without a check.
        /// </summary>
        public const string VisitFriendHome = "Visit friend home";
        public const string InstantInviteFriend = "Instant invite friend";
        public readonly string buttonName;
        public TelemetryClickAddressBookButtonEvent(string buttonName)
        {
            this.buttonName = buttonName;
        }
    }

    /// <summary>
    /// This event is called when add a user to friend list.
    /// </summary>
    public class TelemetryAddFriendEvent
    {
        /// <summary>
        /// Values for method that name how the friend was found; the constructor does not check
        /// them.
        /// </summary>
        public const string addFriendMethodSearch = "Search";
        public const string addFriendMethodClickAvatar = "Click the avatar";
        public const string addFriendMethodFriendsFriend = "Friends of friend";
        public readonly string method;
        public TelemetryAddFriendEvent(string method)
        {
            this.method = method;
        }
    }

    /// <summary>
    /// This event is called when a room is entered.
    /// </summary>
    public class TelemetryRoomStartUsingRoomEvent
    {
        /// <summary>
        /// The room id as given; nothing checks that it is non-empty.
        /// </summary>
        public readonly string roomId;
        public TelemetryRoomStartUsingRoomEvent(string roomId)
        {
            this.roomId = roomId;
        }
    }

    /// <summary>
    /// This event is called when leaving a room.
    /// </summary>
    public class TelemetryRoomStopUsingRoomEvent
    {
        /// <summary>
        /// Time spent in the room as a long; the sender decides the unit.
        /// </summary>
        public readonly long usingTime;
        public TelemetryRoomStopUsingRoomEvent(long usingTime)
        {
            this.usingTime = usingTime;
        }
    }

    /// <summary>
    /// This event is called when the room category is obtained.
    /// </summary>
    public class TelemetryRoomCategoryEvent
    {
        public readonly RoomCategory roomCategory;
        public TelemetryRoomCategoryEvent(RoomCategory roomCategory)
        {
            this.roomCategory = roomCategory;
        }
    }

    /// <summary>
    /// This event is called when entering subregion.
    /// </summary>
    public class TelemetryEnterSubregionEvent
    {
        public readonly string regionId;
        public TelemetryEnterSubregionEvent(string regionId)
        {
            this.regionId = regionId;
        }
    }

    /// <summary>
    /// This event is called when shortcut button is clicked.
    /// </summary>
    public class TelemetryClickShortcutEvent
    {
        /// <summary>
        /// Where the click happened: the spot and the scene travel with the shortcut name.
        /// </summary>
        public readonly string shortcutName;
        public readonly string teleportSpotName;
        public readonly string sceneName;

        public TelemetryClickShortcutEvent(string shortcutName, string teleportSpotName, string sceneName)
        {
            this.shortcutName = shortcutName;
            this.teleportSpotName = teleportSpotName;
            this.sceneName = sceneName;
        }
    }

    /// <summary>
    /// This event is called when environmant button is clicked.
    /// </summary>
    public class TelemetryClickEnvironmantButtonEvent
    {
        /// <summary>
        /// Same shape as the shortcut event: a name, a spot and a scene.
        /// </summary>
        public readonly string buttonName;
        public readonly string teleportSpotName;
        public readonly string sceneName;

        public TelemetryClickEnvironmantButtonEvent(string buttonName, string teleportSpotName, string sceneName)
        {
            this.buttonName = buttonName;
            this.teleportSpotName = teleportSpotName;
            this.sceneName = sceneName;
        }
    }

    /// <summary>
    /// Has no fields; only the event type is reported.
    /// </summary>
    public class TelemetryPersonalDeskClickCalendarEvent {}

    /// <summary>
    /// This event is called when starting playing a mini game.
    /// </summary>
    public class TelemetryStartPlayingMiniGameEvent
    {
        public readonly string miniGameName;

        public TelemetryStartPlayingMiniGameEvent(string miniGameName)
        {
            this.miniGameName = miniGameName;
        }
    }

    /// <summary>
    /// This event is called when stoping playing a mini game.
    /// </summary>
    public class TelemetryStopPlayingMiniGameEvent
    {
        public readonly string miniGameName;

        public TelemetryStopPlayingMiniGameEvent(string miniGameName)
        {
            this.miniGameName = miniGameName;
        }
    }

    /// <summary>
    /// This event is called when clicking dial or starting music.
    /// </summary>
    public class TelemetryClickMemoryWallEvent {}

    /// <summary>
    /// This event is called when ending a dialog event.
    /// </summary>
    public class TelemetryDialogDecisionEvent
    {
        public readonly string dialogId;
        /// <summary>
        /// Records one bit of the choice; each dialog decides which option maps to true.
        /// </summary>
        public readonly bool isSelectOptionTrue;

        public TelemetryDialogDecisionEvent(string dialogId, bool isSelectOptionTrue)
        {
            this.dialogId = dialogId;
            this.isSelectOptionTrue = isSelectOptionTrue;
        }
    }

    /// <summary>
    /// This event is called when starting playing background music.
    /// </summary>
    public class TelemetryStartPlayBackgroundMusicEvent
    {
        public readonly string musicName;
        public TelemetryStartPlayBackgroundMusicEvent(string musicName)
        {
            this.musicName = musicName;
        }
    }

    /// <summary>
    /// This event is called when stopping playing background music.
    /// </summary>
    public class TelemetryStopPlayBackgroundMusicEvent
    {
        public readonly string musicName;
        public TelemetryStopPlayBackgroundMusicEvent(string musicName)
        {
            this.musicName = musicName;
        }
    }

    /// <summary>
    /// This event is called when a portal was clicked.
    /// </summary>
    public class TelemetryEnterPortalEvent
    {
        /// <summary>
        /// The portal index is a string, not a number, and goes with the portal's URL.
        /// </summary>
        public readonly string portalIndex;
        public readonly string portalUrl;

        public TelemetryEnterPortalEvent(string portalIndex, string portalUrl)
        {
            this.portalIndex = portalIndex;
            this.portalUrl = portalUrl;
        }
    }

    /// <summary>
    /// This event is called when starting sharing a content.
    /// </summary>
    public class TelemetryStartSharingContentEvent
    {
        public readonly TelemetryContentCategory contentCategory;
        public readonly FileType fileType;
        public readonly TelemetrySharingTarget sharingTarget;
        public readonly string contentId;

        /// <summary>
        /// contentId defaults to an empty string, so events without an id carry "" rather than
        /// null.
        /// </summary>
        public TelemetryStartSharingContentEvent(TelemetryContentCategory contentCategory, FileType fileType, TelemetrySharingTarget sharingTarget, string contentId = "")
        {
            this.contentCategory = contentCategory;
            this.fileType = fileType;
            this.sharingTarget = sharingTarget;
            this.contentId = contentId;
        }
    }

    /// <summary>
    /// This event is called when starting receiving a content.
    /// </summary>
    public class TelemetryStartReceivingContentEvent
    {
        public readonly FileType fileType;
        public readonly TelemetryContentCategory telemetryContentCategory;
        public readonly string uniqueId;
        /// <summary>
        /// Parameters come as category, then fileType, the reverse of the field order; uID fills
        /// uniqueId.
        /// </summary>
        public TelemetryStartReceivingContentEvent(TelemetryContentCategory category, FileType fileType, string uID)
        {
            this.fileType = fileType;
            telemetryContentCategory = category;
            uniqueId = uID;
        }
    }

    /// <summary>
    /// This event is called when stopping receiving a content.
    /// </summary>
    public class TelemetryStopReceivingContentEvent
    {
        public readonly FileType fileType;
        public readonly TelemetryContentCategory telemetryContentCategory;
        public readonly string uniqueId;
        /// <summary>
        /// Takes the same arguments as the start event, so start and stop share a uniqueId.
        /// </summary>
        public TelemetryStopReceivingContentEvent(TelemetryContentCategory category, FileType fileType, string uID)
        {
            this.fileType = fileType;
            telemetryContentCategory = category;
            uniqueId = uID;
        }
    }

    /// <summary>
    /// This event is called when start remote desktop (board) streaming.
    /// </summary>
    public class TelemetryStartRemoteDesktopStreamingEvent
    {
        /// <summary>
        /// Not readonly, unlike the other event fields, so it can still change after construction.
        /// </summary>
        public int numberScreens;
        public TelemetryStartRemoteDesktopStreamingEvent(int numberScreens)
        {
            this.numberScreens = numberScreens;
        }
    }

    /// <summary>
    /// This event is called when making a content private.
    /// </summary>
    public class TelemetryMakeContentPrivateEvent
    {
        public readonly TelemetryContentCategory telemetryContentCategory;
        public readonly FileType fileType;

        public TelemetryMakeContentPrivateEvent(TelemetryContentCategory telemetryContentCategory, FileType fileType)
        {
            this.telemetryContentCategory = telemetryContentCategory;
            this.fileType = fileType;
        }
    }

    /// <summary>
    /// This event is called when making a content public.
    /// </summary>
    public class TelemetryMakeContentPublicEvent
    {
        public readonly TelemetryContentCategory telemetryContentCategory;
        public readonly FileType fileType;

        public TelemetryMakeContentPublicEvent(TelemetryContentCategory telemetryContentCategory, FileType fileType)
        {
            this.telemetryContentCategory = telemetryContentCategory;
            this.fileType = fileType;
        }
    }

    /// <summary>
    /// This event is called when sending a message in the chat.
    /// </summary>
    public class TelemetrySentChatMessageEvent {}

    /// <summary>
    /// This event is called when receiving a message in the chat.
    /// </summary>
    public class TelemetryReadChatMessageEvent {}

    /// <summary>
    /// This event is called when clicking the button on sync menu.
    /// </summary>
    public class TelemetryClickSyncMenuButtonEvent
    {
        /// <summary>
        /// Expected values of buttonName. SignOut, Mute and Unmute share text with constants of
        /// other events, so only the event type tells them apart.
        /// </summary>
        public const string SignOut = "Sign out";
        public const string LeaveSpace = "Leave space";
        public const string SettingsMenu = "Settings menu";
        public const string Mute = "Mute";
        public const string Unmute = "Unmute";
        public const string AddressBook = "Address book";
        public const string UserStatus = "User status";
        public const string BeRightBack = "Be right back";
        public const string UserGuide = "User guide";
        public const string LeftExtendToolMenu = "Left extend tool menu";
        public const string RightExtendPanelMenu = "Right extend panel menu";
        public readonly string buttonName;

        public TelemetryClickSyncMenuButtonEvent(string buttonName)
        {
            this.buttonName = buttonName;
        }
    }

    /// <summary>
    /// This event is called when opening an panel from sync menu.
    /// </summary>
    public class TelemetryOpenPanelFromSyncMenuEvent
    {
        public enum PanelType
        {
            /// <summary>
            /// Implicit values 0 to 4 in this order; add new members at the end to keep the
            /// existing values.
            /// </summary>
            File,
            Web,
            VirtualDesktop,
            Whiteboard,
            RoomInfo
        }

        public readonly PanelType panelType;
        public readonly int deviceNumber;

        /// <summary>
        /// deviceNumber defaults to 0 when the caller passes none.
        /// </summary>
        public TelemetryOpenPanelFromSyncMenuEvent(PanelType panelType, int deviceNumber = 0)
        {
            this.panelType = panelType;
            this.deviceNumber = deviceNumber;
        }
    }

    /// <summary>
    /// This event is called when opening an tool from sync menu.
    /// </summary>
    public class TelemetryOpenToolFromSyncMenuEvent
    {
        public enum ToolName
        {
            /// <summary>
            /// Implicit values 0 to 5; append new tools at the end so existing values do not shift.
            /// </summary>
            Camera,
            Note,
            Emoji,
            DrawingPen,
            LaserPen,
            LiveCaption
        }

        public readonly ToolName toolName;

        public TelemetryOpenToolFromSyncMenuEvent(ToolName toolName)
        {
            this.toolName = toolName;
        }
    }

    /// <summary>
    /// This event is called when sharing a table.
    /// </summary>
    public class TelemetryStartSharingTableEvent
    {
        public readonly TableShape tableShape;
        public readonly TableSize tableSize;

        public TelemetryStartSharingTableEvent(TableShape tableShape, TableSize tableSize)
        {
            this.tableShape = tableShape;
            this.tableSize = tableSize;
        }
    }

    /// <summary>
    /// This event is called when the current 3D Model (e.g. board / table / screen ) is changed on the host side.
    /// </summary>
    public class TelemetryCurrent3DModelNumberEvent
    {
        /// <summary>
        /// Two plain int counts: models of the local user and models of other users.
        /// </summary>
        public readonly int localUserModelNumber;
        public readonly int OtherUserModelNumber;

        public TelemetryCurrent3DModelNumberEvent(int localUserModelNumber, int OtherUserModelNumber)
        {
            this.localUserModelNumber = localUserModelNumber;
            this.OtherUserModelNumber = OtherUserModelNumber;
        }
    }

    /// <summary>
    /// This event is called when the method of obtaining the room ID changes.
    /// </summary>
    public class TelemetryInputRoomInfoMethodEvent
    {
        public enum InputRoomInfoMethod
        {
            /// <summary>
            /// Unknown is not first: it has value 4, so ManualInput is 5 and InputBox is 6.
            /// Reordering the members changes these values.
            /// </summary>
            Keyboard,
            QRCode,
            DirectLink,
            Agenda,
            Unknown,
            ManualInput,
            InputBox,
        }

        public readonly InputRoomInfoMethod method;

        public TelemetryInputRoomInfoMethodEvent(InputRoomInfoMethod method)
        {
            this.method = method;
        }
    }

    /// <summary>
    /// This event is called when the view changes from calibrating to not calibrating.
    /// </summary>
    public class TelemetryCalibrateEvent
    {
        /// <summary>
        /// Values of calibrationAction; saves for sitting and standing are recorded as separate
        /// actions.
        /// </summary>
        public const string calibrationActionCancel = "Cancel";
        public const string calibrationActionSaveStand = "Save stand data";
        public const string calibrationActionSaveSit = "Save sit data";
        public const string calibrationActionSkip = "Skip";
        public readonly string calibrationAction;

        public TelemetryCalibrateEvent(string calibrationAction)
        {
            this.calibrationAction = calibrationAction;
        }
    }

    /// <summary>
    /// This event is called when clicking the host control button.
    /// </summary>
    public class TelemetryHostControlEvent
    {
        /// <summary>
        /// Action names for hostControlAction; the Option constants below go into
        /// hostControlActionOption.
        /// </summary>
        public const string MuteRoom = "Mute room";
        public const string DisableTeleport = "Disable teleport";
        public const string LockToSeat = "Lock to seat";
        public const string DisableShare = "Disable share";
        public const string LockCamera = "Lock camera";
        public const string LockLaserPointer = "Lock laser pointer";
        public const string LockPen = "Lock pen";
        public const string LockTeamNote = "Lock team note";
        public const string LockEmoji = "Lock emoji";
        public const string MeetingMinutes = "Meeting minutes";
        public const string CleanRoom = "Clean room";
        public const string ShareTable = "Share table";
        public const string LockAll = "Lock all";
        public const string RemoveAll = "Remove all";
        /// <summary>
        /// Options for MeetingMinutes, given as number strings, for example "60" rather than the
        /// int 60.
        /// </summary>
        public const string MeetingMinutesOption_30 = "30";
        public const string MeetingMinutesOption_45 = "45";
        public const string MeetingMinutesOption_60 = "60";
        public const string MeetingMinutesOption_120 = "120";
        public const string MeetingMinutesOption_240 = "240";
        public const string MeetingMinutesOption_360 = "360";
        /// <summary>
        /// Options for ShareTable, given as short text codes.
        /// </summary>
        public const string ShareTableOption_S = "S";
        public const string ShareTableOption_M = "M";
        public const string ShareTableOption_L = "L";
        public const string ShareTableOption_Aud = "Aud";
        public readonly string hostControlAction;
        public readonly string hostControlActionOption;

        /// <summary>
        /// The option defaults to an empty string, not null, for actions that take no option.
        /// </summary>
        public TelemetryHostControlEvent(string hostControlAction, string hostControlActionOption = "")
        {
            this.hostControlAction = hostControlAction;
            this.hostControlActionOption = hostControlActionOption;
        }
    }

    /// <summary>
    /// This event is called when opening the teleport panel.
    /// </summary>
    public class TelemetryOpenTeleportMenuEvent {}

    /// <summary>
    /// This event is called when switching environment theme.
    /// </summary>
    public class TelemetryEnvironmentThemeChangedEvent
    {
        public enum ThemeName
        {
            Default,
            Cloudscape,
            Mountains,
            Jungle,
            OceanReef
        }
        /// <summary>
        /// themeName is a string; ThemeName.Jungle.ToString() would give "Jungle".
        /// </summary>
        public readonly string themeName;
        /// <summary>
        /// The index of the button that was clicked, kept alongside the theme name.
        /// </summary>
        public readonly int buttonIndex;

        public TelemetryEnvironmentThemeChangedEvent(string themeName, int buttonIndex)
        {
            this.themeName = themeName;
            this.buttonIndex = buttonIndex;
        }
    }

    /// <summary>
    /// This event is called when music player control operation.
    /// </summary>
    public class TelemetryMusicPlayerControlEvent
    {
        /// <summary>
        /// Expected values of buttonName. The Mute and Unmute presses are separate from muteStatus,
        /// which holds the resulting state.
        /// </summary>
        public const string ButtonNameVolume = "Volume";
        public const string ButtonNameMute = "Mute";
        public const string ButtonNameUnmute = "Unmute";
        public const string ButtonNamePlay = "Play";
        public const string ButtonNamePause = "Pause";
        public const string ButtonNameNext = "Next";
        public const string ButtonNamePrevious = "Previous";
        public enum MuteStatus { Mute, Unmute }
        public enum ControlPanel { MusicControlMenu, SettingsMenu }
        public readonly string buttonName;
        public readonly string songName;
        /// <summary>
        /// Volume is passed as text, so the caller decides its format.
        /// </summary>
        public readonly string volume;
        public readonly MuteStatus muteStatus;
        public readonly string teleportSpotName;
        public readonly string sceneName;
        /// <summary>
        /// The panel the control came from: the music control menu or the settings menu.
        /// </summary>
        public readonly ControlPanel controlPanelType;

        public TelemetryMusicPlayerControlEvent(string buttonName, string songName, string volume, MuteStatus muteStatus, string teleportSpotName, string sceneName, ControlPanel controlPanelType)
        {
            this.buttonName = buttonName;
            this.songName = songName;
            this.volume = volume;
            this.muteStatus = muteStatus;
            this.teleportSpotName = teleportSpotName;
            this.sceneName = sceneName;
            this.controlPanelType = controlPanelType;
        }
    }

    /// <summary>
    /// This event is called when P-UI Request Opening an Open File Dialog
    /// </summary>
    public class TelemetryOpenFileRequestEvent
    {
        public readonly string msg;
        public readonly FileType fileType;

        /// <summary>
        /// Each overload fills whatever it is not given with a null msg and FileType.Unknown.
        /// </summary>
        public TelemetryOpenFileRequestEvent()
        {
            msg = null;
            fileType = FileType.Unknown;
        }

        public TelemetryOpenFileRequestEvent(string msg)
        {
            this.msg = msg;
            fileType = FileType.Unknown;
        }

        public TelemetryOpenFileRequestEvent(FileType fileType)
        {
            msg = null;
            this.fileType = fileType;
        }

        public TelemetryOpenFileRequestEvent(string msg, FileType fileType)
        {
            this.msg = msg;
            this.fileType = fileType;
        }
    }

    /// <summary>
    /// This event is called when P-UI changes the amount of retrieved empty content windows
    /// </summary>
    public class TelemetryRetrieveContentWindowNumberEvent { }

    /// <summary>
    /// This event is called when P-UI receives a return of a retrieved empty content window.
    /// </summary>
    public class TelemetryReturnContentWindowNumberEvent
    {
        /// <summary>
        /// The count returned in reply; the matching retrieve event has no fields.
        /// </summary>
        public readonly int number;

        public TelemetryReturnContentWindowNumberEvent(int number)
        {
            this.number = number;
        }
    }

    /// <summary>
    /// This event is called when P-UI changes the amount of pen drawings
    /// </summary>
    public class TelemetryRetrieveDrawlineNumberEvent { }

    /// <summary>
    /// This event is called when P-UI receives a return of retrieved pen drawings.
    /// </summary>
    public class TelemetryReturnDrawlineNumberEvent
    {
        /// <summary>
        /// The count of pen drawings returned; the matching retrieve event has no fields.
        /// </summary>
        public readonly int number;

        public TelemetryReturnDrawlineNumberEvent(int number)
        {
            this.number = number;
        }
    }

    /// <summary>
    /// This event is called when P-UI changes the amount of shared 3D models
    /// </summary>
    public class TelemetryRetrieveSharedModelNumberEvent { }

    /// <summary>
    /// This event is called when P-UI receives a return of retrieved shared 3D models.
    /// </summary>
    public class TelemetryReturnSharedModelNumberEvent
    {
        /// <summary>
        /// The count of shared models returned; the matching retrieve event has no fields.
        /// </summary>
        public readonly int number;

        public TelemetryReturnSharedModelNumberEvent(int number)
        {
            this.number = number;
        }
    }

    /// <summary>
    /// This event is called when P-UI changes the amount of whiteboards
    /// </summary>
    public class TelemetryRetrieveWhiteboardNumberEvent { }

    /// <summary>
    /// This event is called when P-UI receives a return of retrieved whiteboards.
    /// </summary>
    public class TelemetryReturnWhiteboardNumberEvent
    {
        /// <summary>
        /// The count of whiteboards returned; the matching retrieve event has no fields.
        /// </summary>
        public readonly int number;

        public TelemetryReturnWhiteboardNumberEvent(int number)
        {
            this.number = number;
        }
    }

    /// <summary>
    /// This event is called when P-UI changes the amount of drawn annotations
    /// </summary>
    public class TelemetryRetrieveAnnotationNumberEvent { }

    /// <summary>
    /// This event is called when P-UI receives a return of retrieved annotations
    /// </summary>
    public class TelemetryReturnAnnotationNumberEvent
    {
        /// <summary>
        /// The count of annotations returned; the matching retrieve event has no fields.
        /// </summary>
        public readonly int number;

        public TelemetryReturnAnnotationNumberEvent(int number)
        {
            this.number = number;
        }
    }

    /// <summary>
    /// This event is called when P-UI refreshes the refresh token of access key has failed
    /// </summary>
    public class TelemetryRefreshAccountTokenFailedEvent { }

    /// <summary>
    /// This event is FTUE end event
    /// </summary>
    public class FTUEFinishEvent { }

    /// <summary>
    /// This event change current language, when FTUE interface displayed
    /// </summary>
    public class FtueLanguageSelectionEvent
    {
        /// <summary>
        /// The code of the chosen language; the caller decides its format.
        /// </summary>
        public readonly string languageCode;

        public FtueLanguageSelectionEvent(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    /// <summary>
    /// This event is FTUE start event
    /// </summary>
    public class FTUEStartEvent { }

    /// <summary>
    /// This event is capsule trigger Entry Panel
    /// </summary>
    public class KeyboardInputRoomInfoEvent { }

    /// <summary>
    /// This event is Player Exit Room that time sends leave cause
    /// </summary>
    public class LeaveRoomCauseEvent
    {
        /// <summary>
        /// Unknown comes first, so it has value 0, the same as default(LeaveRoomCause). Append new
        /// causes after Pause to keep the existing values.
        /// </summary>
        public enum LeaveRoomCause
        {
            Unknown, //N/A
            LeaveButton,
            CloseApp,
            Disconnect,
            VoiceDisconnect,
            BeKicked,
            NeedReLogin,
            OwnerLeft,//Who owner invite closed space, and connection close
            OwnerDisconnect,//Room of Space Owner
            SuspendTimeOut,
            Portal,
            Visit,
            BeInvited,
            SignOut,
            NetworkNotReachable,
            WebRequestDisconnect,
            GuestUnfriendOwner,
            Pause
        }

        public readonly LeaveRoomCause cause;

        /// <summary>
        /// With no argument the cause is Unknown, the same as an unset value.
        /// </summary>
        public LeaveRoomCauseEvent(LeaveRoomCause cause = LeaveRoomCause.Unknown)
        {
            this.cause = cause;
        }
    }

    /// <summary>
    /// This event is avatar customized from Dressing Room Panel.
    /// </summary>
    public class TelemetryAvatarCustomizedEvent { }

    /// <summary>
    /// This event is when Enter Dressing Panel is active
    /// </summary>
    public class TelemetryEnterDressingRoomEvent { }

    #region Safe zone settings
    /// <summary>
    /// some logic for gathering and sending telemetries when the user quits the safe zone configuration
    /// </summary>
    public class TelemetrySafeZoneSettingsEvent
    {
        /// <summary>
        /// A snapshot of several settings, taken together when the user leaves the safe zone
        /// configuration.
        /// </summary>
        public readonly bool isSafeZoneEnabled;
        public readonly LaunchSettingsMenuMethod launchSettingsMenuMethod;
        public readonly SafeZoneSizeType saveZoneSize;
        public readonly bool isMute;
        public readonly bool hideNameplateCard;

        public TelemetrySafeZoneSettingsEvent(bool isSafeZoneEnabled, LaunchSettingsMenuMethod launchSettingsMenuMethod, SafeZoneSizeType saveZoneSize, bool isMute, bool hideNameplateCard)
        {
            this.isSafeZoneEnabled = isSafeZoneEnabled;
            this.launchSettingsMenuMethod = launchSettingsMenuMethod;
            this.saveZoneSize = saveZoneSize;
            this.isMute = isMute;
            this.hideNameplateCard = hideNameplateCard;
        }
    }
    #endregion

    /// <summary>
    /// Send telemetry when settings change event is called.
    /// </summary>
    public class TelemetrySettingsChangedEvent
    {
        /// <summary>
        /// Values of settingTabName, each naming the tab whose setting changed.
        /// </summary>
        public const string settingTabNamePrivacy = "Privacy";
        public const string settingTabNameGeneral = "General";
        public const string settingTabNameInput = "Input";
        public const string settingTabNameLanguage = "Language";
        public const string settingTabNameAudio = "Audio";
        public const string settingTabNameHelpAndFeedback = "Help and Feedback";

        public readonly string settingTabName;

        public TelemetrySettingsChangedEvent(string settingTabName)
        {
            this.settingTabName = settingTabName;
        }
    }

    /// <summary>
    /// This event is called for init number of Guest And Owner IN SpaceInfo.
    /// </summary>
    public class TelemetryRoomUserNumberEvent
    {
        /// <summary>
        /// Same fields as TelemetryRoomCcuEvent; only the event type tells the two reports apart.
        /// </summary>
        public readonly string roomId;
        public readonly int currentUserNumber;

        public TelemetryRoomUserNumberEvent(string roomId, int currentUserNumber)
        {
            this.roomId = roomId;
            this.currentUserNumber = currentUserNumber;
        }
    }

    /// <summary>
    /// Send the VFB current CCU for the current fb3d scene since the scene was started
    /// </summary>
    public class TelemetryRoomCcuEvent
    {
        public readonly string roomId;
        public readonly int currentUserNumber;
        public TelemetryRoomCcuEvent(string roomId, int currentUserNumber)
        {
            this.roomId = roomId;
            this.currentUserNumber = currentUserNumber;
        }
    }

    /// <summary>
    /// This event is using to Telemetry meditation scene activation.
    /// </summary>
    public class TelemetryMeditationSpaceActiveEvent { }

    /// <summary>
    /// This event is call When HotKey Action Happen
    /// </summary>
    public class TelemetryHomeAccessKeyAreaEvent
    {
        public readonly VRMeetingTelemetryDefinition.HomeKeyArea area;

        public TelemetryHomeAccessKeyAreaEvent(VRMeetingTelemetryDefinition.HomeKeyArea area)
        {
            this.area = area;
        }
    }

    /// <summary>
    /// This event is call Player enter one portal Region
    /// </summary>
    public class TelemetryHomeEnterAreaEvent
    {
        /// <summary>
        /// The area as a string, unlike the enum that TelemetryHomeAccessKeyAreaEvent uses.
        /// </summary>
        public readonly string area;

        public TelemetryHomeEnterAreaEvent(string area)
        {
            this.area = area;
        }
    }

    /// <summary>
    /// Send the VFB current system session ID for current log in session
    /// </summary>
    public class TelemetryCurrentDynamicSessionIdEvent
    {
        /// <summary>
        /// The session id as a long, exactly as the sender gives it.
        /// </summary>
        public readonly long id;

        public TelemetryCurrentDynamicSessionIdEvent(long id)
        {
            this.id = id;
        }
    }
}
