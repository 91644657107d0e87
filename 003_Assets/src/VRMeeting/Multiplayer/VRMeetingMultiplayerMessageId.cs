/*
 * Integer ids for each kind of multiplayer message. Every member except the final End marker has
 * an explicit number from 1002 up to 1205. Because the values are explicit, reordering or
 * inserting lines leaves existing numbers unchanged. Code that casts an int back to this enum gets
 * the member with that exact number. Related actions sit in runs of consecutive numbers, such as
 * start, update and end steps, or request and response pairs. Later features add new runs rather
 * than filling old ones.
 */
namespace VRMeeting.Multiplayer
{
    public enum VRMeetingMultiplayerMessageId
    {
        /// <summary>
        /// Numbering starts at 1002; no member here uses 1001 or below.
        /// </summary>
        VRMeetingMultiplayerMessagePlayPptSlideImage = 1002,
        VRMeetingMultiplayerMessageClosePpt = 1003,
        VRMeetingMultiplayerMessagePlay3DModel = 1004,
        VRMeetingMultiplayerMessageClose3DModel = 1005,
        /// <summary>
        /// Request and response sit at adjacent numbers, 1006 and 1007; the same adjacency holds
        /// for clock cards (1025, 1026) and local erasing (1048, 1049).
        /// </summary>
        VRMeetingMultiplayerMessageCurrentStatusRequest = 1006,
        VRMeetingMultiplayerMessageCurrentStatusResponse = 1007,
        VRMeetingMultiplayerMessageAvatarPoseStateChange = 1008,
        VRMeetingMultiplayerMessageAlive = 1009,
        VRMeetingMultiplayerMessageAck = 1010,
        /// <summary>
        /// RTSP variants of slide and movie sharing; the HLS counterparts appear later at 1029 to
        /// 1033.
        /// </summary>
        VRMeetingMultiplayerMessagePlayPptSlideRtsp = 1011,
        VRMeetingMultiplayerMessageChangePptSlideRtsp = 1012,
        VRMeetingMultiplayerMessagePlayMovieFileRtsp = 1013,
        VRMeetingMultiplayerMessageCloseMovie = 1014,
        VRMeetingMultiplayerMessagePlayPicFile = 1015,
        VRMeetingMultiplayerMessageClosePicFile = 1016,
        VRMeetingMultiplayerMessageTriggerLaserPen = 1017,
        VRMeetingMultiplayerMessagePublicNote = 1018,
        VRMeetingMultiplayerMessageTriggerScreenCapture = 1019,
        /// <summary>
        /// The 3D drawing ids 1020 to 1024 are joined later by local erase request and respond at
        /// 1048 and 1049 and by line data at 1077, so they do not form one contiguous block.
        /// </summary>
        VRMeetingMultiplayerMessageDraw3DSetData = 1020,
        VRMeetingMultiplayerMessageDraw3DClearData = 1021,
        VRMeetingMultiplayerMessageDraw3DDeleteData = 1022,
        VRMeetingMultiplayerMessageDraw3DPen = 1023,
        VRMeetingMultiplayerMessageDraw3DPenRequest = 1024,
        /// <summary>
        /// Clock card request, respond and remove; a separate world map respond id comes much
        /// later, at 1091.
        /// </summary>
        VRMeetingMultiplayerMessageClockCardRequest = 1025,
        VRMeetingMultiplayerMessageClockCardRespond = 1026,
        VRMeetingMultiplayerMessageClockCardRemove = 1027,
        VRMeetingMultiplayerMessageClearAll = 1028,
        /// <summary>
        /// HLS play, change and unshare for slides, plus play and close for movies; a replay id for
        /// HLS movies is added at 1064, and screen indexed versions sit at 1109 to 1115.
        /// </summary>
        VRMeetingMultiplayerMessagePlayPptSlideHls = 1029,
        VRMeetingMultiplayerMessageChangePptSlideHls = 1030,
        VRMeetingMultiplayerMessageUnsharePptSlideHls = 1031,
        VRMeetingMultiplayerMessagePlayMovieFileHls = 1032,
        VRMeetingMultiplayerMessageCloseMovieHls = 1033,
        VRMeetingMultiplayerMessageCloseScreen = 1034,
        VRMeetingMultiplayerMessageChangeEnvironment = 1035,
        VRMeetingMultiplayerMessageSetMovieVolume = 1036,
        VRMeetingMultiplayerMessageAnnotation = 1037,
        VRMeetingMultiplayerMessageSharePdf = 1038,
        VRMeetingMultiplayerMessagePdfPage = 1039,
        VRMeetingMultiplayerMessageUnSharePdf = 1040,
        VRMeetingMultiplayerMessageShareWebView = 1041,
        VRMeetingMultiplayerMessageUnShareWebView = 1042,
        VRMeetingMultiplayerMessageShareTable = 1043,
        VRMeetingMultiplayerMessageCloseTable = 1044,
        VRMeetingMultiplayerMessageOccupySeat = 1045,
        VRMeetingMultiplayerMessageReleaseSeat = 1046,
        VRMeetingMultiplayerMessageTriggerGrabAnnotation = 1047,
        VRMeetingMultiplayerMessageDraw3DLocalErasedRequest = 1048,
        VRMeetingMultiplayerMessageDraw3DLocalErasedRespond = 1049,
        /// <summary>
        /// Dragging and scaling an annotation each use three ids in start, update, end order: 1050
        /// to 1052 for drag and 1053 to 1055 for scale.
        /// </summary>
        VRMeetingMultiplayerMessageStartDragAnnotation = 1050,
        VRMeetingMultiplayerMessageAnnotationTransform = 1051,
        VRMeetingMultiplayerMessageEndDragAnnotation = 1052,
        VRMeetingMultiplayerMessageStartScaleAnnotation = 1053,
        VRMeetingMultiplayerMessageAnnotationScale = 1054,
        VRMeetingMultiplayerMessageEndScaleAnnotation = 1055,
        VRMeetingMultiplayerMessageDelAnnotation = 1056,
        VRMeetingMultiplayerMessageScaledViewerChange = 1057,
        /// <summary>
        /// Host control ids are scattered rather than contiguous: besides 1058 to 1063 they appear
        /// at 1067, 1080, 1081, 1086 to 1088, 1090, 1120, 1156, 1168, 1177 and 1205.
        /// </summary>
        VRMeetingMultiplayerMessageHostControlMute = 1058,
        VRMeetingMultiplayerMessageHostControlLockTeleport = 1059,
        VRMeetingMultiplayerMessageHostControlLockShare = 1060,
        VRMeetingMultiplayerMessageHostControlLockLaser = 1061,
        VRMeetingMultiplayerMessageHostControlLockTeamNote = 1062,
        VRMeetingMultiplayerMessageHostControlLock3dDraw = 1063,
        VRMeetingMultiplayerMessageReplayMovieFileHls = 1064,
        VRMeetingMultiplayerMessageCheckHighFiveSpeed = 1065,
        VRMeetingMultiplayerMessageTriggerHighFive = 1066,
        VRMeetingMultiplayerMessageHostControlLockSnapshot = 1067,
        VRMeetingMultiplayerMessageExtraCloseScreen = 1068,
        VRMeetingMultiplayerMessageUpdateEmojiStatus = 1069,
        VRMeetingMultiplayerMessageSetWebViewVolume = 1070,
        /// <summary>
        /// Handshake and sync handshake take consecutive ids 1071 and 1072.
        /// </summary>
        VRMeetingMultiplayerMessageHandshake = 1071,
        VRMeetingMultiplayerMessageSyncHandshake = 1072,
        /// <summary>
        /// Private talk messages run invite, response, establish, status at 1073 to 1076.
        /// </summary>
        VRMeetingMultiplayerMessagePrivateTalkInvite = 1073,
        VRMeetingMultiplayerMessagePrivateTalkResponse = 1074,
        VRMeetingMultiplayerMessagePrivateTalkEstablish = 1075,
        VRMeetingMultiplayerMessagePrivateTalkStatus = 1076,
        VRMeetingMultiplayerMessageDraw3DLineData = 1077,//come from Draw3DPen
        VRMeetingMultiplayerMessageEnableScreenCapture = 1078,
        VRMeetingMultiplayerMessageClearBigScreenContent = 1079,
        VRMeetingMultiplayerMessageHostControlLockToSeat = 1080,
        VRMeetingMultiplayerMessageHostControlGroupTeleport = 1081,
        VRMeetingMultiplayerMessageStartRecordingMeetingMinutes = 1082,
        VRMeetingMultiplayerMessageStopRecordingMeetingMinutes = 1083,

        /// <summary>
        /// These two names lack the word Message that most members carry, yet 1084 and 1085
        /// continue the same sequence.
        /// </summary>
        VRMeetingMultiplayerDesktopViewerShareEvent = 1084,
        VRMeetingMultiplayerDesktopViewerUnShareEvent = 1085,

        VRMeetingMultiplayerMessageHostControlLockEmoji = 1086,

        VRMeetingMultiplayerMessageHostControlAssignCoHost = 1087,
        VRMeetingMultiplayerMessageHostControlUnAssignCoHost = 1088,

        VRMeetingMultiplayerMessageEnterSubregion = 1089,
        VRMeetingMultiplayerMessageHostControlLockToSpecificSeat = 1090,

        // for ClockCard to deal with world map posiition issue
        VRMeetingMultiplayerMessageWorldMapClockCardRespond = 1091,
        VRMeetingMultiplayerMessageChangeLaserPenColor = 1092,

        // For ContentWindow
        VRMeetingMultiplayerMessageStartDragContentWindow = 1093,
        /// <summary>
        /// Together with StartDragContentWindow at 1093, these follow the same start, transform,
        /// end order as annotation dragging; the scale variants come later at 1181 and 1182.
        /// </summary>
        VRMeetingMultiplayerMessageContentWindowTransform = 1094,
        VRMeetingMultiplayerMessageEndDragContentWindow = 1095,
        VRMeetingMultiplayerMessageDelContentWindow = 1096,

        VRMeetingMultiplayerMessagePublishNewContentWindow = 1097,

        VRMeetingMultiplayerMessagePdfContentWindowChangePage = 1098,
        VRMeetingMultiplayerMessagePptContentWindowChangePage = 1099,

        VRMeetingMultiplayerMessageScaleContentWindow = 1100,

        VRMeetingMultiplayerMessageWebViewCursorPos = 1101,
        VRMeetingMultiplayerMessageWebViewCursorType = 1102,

        /// <summary>
        /// Ids 1103 to 1117 add screen indexed forms of picture, screen, PDF, movie and slide
        /// messages; older ids such as PlayPicFile at 1015 keep their numbers alongside them.
        /// </summary>
        VRMeetingMultiplayerMessagePlayPicFileWithScreenIndex = 1103,
        VRMeetingMultiplayerMessageClosePicFileWithScreenIndex = 1104,
        VRMeetingMultiplayerMessageCloseScreenWithScreenIndex = 1105,
        VRMeetingMultiplayerMessageClearBigScreenContentWithScreenIndex = 1106,

        VRMeetingMultiplayerMessageSharePdfWithScreenIndex = 1107,
        VRMeetingMultiplayerMessageUnSharePdfWithScreenIndex = 1108,

        VRMeetingMultiplayerMessagePlayMovieFileHlsWithScreenIndex = 1109,
        VRMeetingMultiplayerMessageCloseMovieHlsWithScreenIndex = 1110,
        VRMeetingMultiplayerMessageMovieHlsPlayPauseWithScreenIndex = 1111,
        VRMeetingMultiplayerMessageMovieHlsVolumeWithScreenIndex = 1112,

        VRMeetingMultiplayerMessagePlayPptSlideHlsWithScreenIndex = 1113,
        VRMeetingMultiplayerMessageChangePptSlideHlsWithScreenIndex = 1114,
        VRMeetingMultiplayerMessageUnsharePptSlideHlsWithScreenIndex = 1115,

        VRMeetingMultiplayerMessageCastPDSScreenWithScreenIndex = 1116,
        VRMeetingMultiplayerMessageUnCastPDSScreenWithScreenIndex = 1117,

        // For ContentWindow ++
        VRMeetingMultiplayerMessagePDSContentWindowUpdateImageMoveZoom = 1118,

        VRMeetingMultiplayerMessagePptContentWindowChangeVolume = 1119,

        // RoomCleanUp - Host Control
        VRMeetingMultiplayerMessageHostControlClearRoomData = 1120,

        // [PC PDS v2.1] PDS control
        VRMeetingMultiplayerMessagePDSRequestControlContentWindow = 1121,
        /// <summary>
        /// Together with PDSRequestControlContentWindow at 1121, these make seven ids from 1121 to
        /// 1127: request, unrequest, accept, reject, ask to refresh, cancel and under requesting.
        /// </summary>
        VRMeetingMultiplayerMessagePDSUnRequestControlContentWindow = 1122,
        VRMeetingMultiplayerMessagePDSAcceptRequestControlContentWindow = 1123,
        VRMeetingMultiplayerMessagePDSRejectRequestControlContentWindow = 1124,
        VRMeetingMultiplayerMessagePDSAskToRefreshPublishedContentWindow = 1125,
        VRMeetingMultiplayerMessagePDSCancelRequestControlContentWindow = 1126,
        VRMeetingMultiplayerMessagePDSUnderRequestingControlContentWindow = 1127,

        //Whiteboard Sync
        VRMeetingMultiplayerMessageWhiteboardPen = 1128,
        /// <summary>
        /// Together with WhiteboardPen at 1128, whiteboard ids 1128 to 1133 follow the pen, pen
        /// request, line data order that the 3D drawing ids use at 1023, 1024 and 1077.
        /// </summary>
        VRMeetingMultiplayerMessageWhiteboardPenRequest = 1129,
        VRMeetingMultiplayerMessageWhiteboardLineData = 1130,
        VRMeetingMultiplayerMessageWhiteboardDeleteLine = 1131,
        VRMeetingMultiplayerMessageWhiteboardClearCanvas = 1132,
        VRMeetingMultiplayerMessageWhiteboardAssignLineId = 1133,

        // Annotation uploaded as txt files
        VRMeetingMultiplayerMessageStartUploadingAnnotationAsTxtFile = 1134,
        /// <summary>
        /// Start and end ids at 1134 and 1135 mark the uploading of annotations as text files.
        /// </summary>
        VRMeetingMultiplayerMessageEndUploadingAnnotationAsTxtFile = 1135,

        // Annotation Edit State
        VRMeetingMultiplayerMessageStartEditingAnnotation = 1136, // Annotaiton Edit State for Annotation (3D Model Transform)
        VRMeetingMultiplayerMessageEndEditingAnnotation = 1137,

        // SafeZone
        VRMeetingMultiplayerMessageSafeZone = 1138,

        // SafeZone for Host User
        VRMeetingMultiplayerMessageUserJoinRoomResponse = 1139, // HostUser
        VRMeetingMultiplayerMessageUserJoinRoomRequest = 1140,  // PDS User or Guest User
        VRMeetingMultiplayerMessageCancelUserJoinRoomRequest = 1141, //PDS User or Guest User
        VRMeetingMultiplayerMessageRequestSafeZone = 1142, // HostUser

        // 3DModel - Request Control
        VRMeetingMultiplayerMessage3DModelRequestControl = 1143,
        /// <summary>
        /// Together with 3DModelRequestControl at 1143, the 3D model control ids 1143 to 1149 use
        /// the same seven kinds as 1121 to 1127 but in another order. A fixed offset therefore does
        /// not map one set to the other: 1124 plus 22 gives 1146, which is UnRequestControl here,
        /// not RejectRequestControl at 1144.
        /// </summary>
        VRMeetingMultiplayerMessage3DModelRejectRequestControl = 1144,
        VRMeetingMultiplayerMessage3DModelAcceptRequestControl = 1145,
        VRMeetingMultiplayerMessage3DModelUnRequestControl = 1146,
        VRMeetingMultiplayerMessageAskToRefresh3DModelData = 1147,
        VRMeetingMultiplayerMessage3DModelCancelRequestControl = 1148,
        VRMeetingMultiplayerMessageUnderRequestingControl3DModel = 1149,

        // Permanent Room Status
        VRMeetingMultiplayerMessageUpdateMeetingRoomPermanentStatus = 1150,

        /// <summary>
        /// Room perception objects use a request id 1151, a data id 1152 and a show or hide id
        /// 1153.
        /// </summary>
        VRMeetingMultiplayerMessageRequestRoomPerceptionObject = 1151,
        VRMeetingMultiplayerMessageRoomPerceptionObject = 1152,
        VRMeetingMultiplayerMessageShowHideRoomPerceptionObject = 1153,

        VRMeetingMultiplayerMessageRequestToGetViversePortalData = 1154,

        VRMeetingMultiplayerMessageStandingHeightUpdate = 1155,

        VRMeetingMultiplayerMessageHostControlRemoveAllGuests = 1156,

        /// <summary>
        /// Numbering jumps here from 1156 to 1160; no member uses 1157, 1158 or 1159.
        /// </summary>
        VRMeetingMultiplayerMessageDORVIMEXDemoMediaControl = 1160,

        VRMeetingMultiplayerMessageLightAnimChange = 1161,

        VRMeetingMultiplayerMessageChangeRoomAppearanceEvent = 1162,

        VRMeetingMultiplayerMessageUpdateSpaceSignageEvent = 1163,

        VRMeetingMultiplayerMessageuserNameUpdateEvent = 1164,

        /// <summary>
        /// Emoji spawning has two ids, 1165 and 1166, the second named for one shot spawns.
        /// </summary>
        VRMeetingMultiplayerMessageSpawnEmoji = 1165,

        VRMeetingMultiplayerMessageSpawnEmojiOneShot = 1166,

        VRMeetingMultiplayerMessageChangeEnvironmentTheme = 1167,

        VRMeetingMultiplayerMessageHostControlLockAll = 1168,

        VRMeetingMultiplayerMessageGroupTeleportSummon = 1169,

        VRMeetingMultiplayerMessageChangeThemeMusic = 1170,

        VRMeetingMultiplayerMessageActivateAvatarChanged = 1171,
        VRMeetingMultiplayerMessageUpdateMeditationSpaceEvent = 1172,

        VRMeetingMultiplayerMessageShowSpectatorCamera = 1173,
        VRMeetingMultiplayerMessageHideSpectatorCamera = 1174,

        /// <summary>
        /// Like the desktop viewer ids, these two names omit the word Message, while 1175 and 1176
        /// keep the sequence.
        /// </summary>
        VRMeetingMultiplayerShowTrackerObject = 1175,
        VRMeetingMultiplayerHideTrackerObject = 1176,

        VRMeetingMultiplayerMessageHostControlGroupTeleportToSpace = 1177,
        VRMeetingMultiplayerMessageVRPetChangeBallOwner = 1178,

        /// <summary>
        /// Lock and unlock ids for 3D models, 1179 and 1180; further 3D model ids follow at 1185 to
        /// 1187.
        /// </summary>
        VRMeetingMultiplayerMessage3DModelLock = 1179,
        VRMeetingMultiplayerMessage3DModelUnLock = 1180,

        // content window rescale/decoration scale
        VRMeetingMultiplayerMessageContentWindowTransformScale = 1181,
        /// <summary>
        /// Ends the scaled drag whose update id is ContentWindowTransformScale at 1181, mirroring
        /// the 1094 and 1095 pair for plain dragging.
        /// </summary>
        VRMeetingMultiplayerMessageEndDragContentWindowScale = 1182,

        //flat content window
        VRMeetingMultiplayerMessageFlatContentWindow = 1183,
        VRMeetingMultiplayerMessageDecoLockContentWindow = 1184,

        VRMeetingMultiplayerMessage3DModelSetAutoRotate = 1185,
        VRMeetingMultiplayerMessage3DModelAskTransform = 1186,

        VRMeetingMultiplayerMessage3DModelSetInitScale = 1187,

        VRMeetingMultiplayerMessageLockTransformContentWindow = 1188,

        /// <summary>
        /// Interactive object, reaction, button and timeline ids take the contiguous run 1189 to
        /// 1196.
        /// </summary>
        VRMeetingMultiplayerMessageInteractButtonVisable = 1189,
        VRMeetingMultiplayerMessageInteractButtonClick = 1190,
        VRMeetingMultiplayerMessageInteractObjectExecuting = 1191,
        VRMeetingMultiplayerMessageTimeLineEvtObjExecuting = 1192,
        VRMeetingMultiplayerMessageInteractReactionExecuting = 1193,
        VRMeetingMultiplayerMessageInteractObjectActivaing = 1194,
        VRMeetingMultiplayerMessageTimeLineEvtExecuting = 1195,
        VRMeetingMultiplayerMessageInteractButtonTrigger = 1196,

        VRMeetingMultiplayerMessageOwnerEnter360ImageMode = 1197,

        /// <summary>
        /// Display group changes for rooms, windows and 3D models take 1198 to 1200.
        /// </summary>
        VRMeetingMultiplayerMessageChangeRoomDisplayGroupEvent = 1198,
        VRMeetingMultiplayerMessageChangeWindowDisplayGroupEvent = 1199,
        VRMeetingMultiplayerMessageChange3DModelDisplayGroupEvent = 1200,

        /// <summary>
        /// Reload requests for 3D drawing, big screen, whiteboard and annotation content take 1201
        /// to 1204.
        /// </summary>
        VRMeetingMultiplayerMessageRequestReloadDraw3D = 1201,
        VRMeetingMultiplayerMessageRequestReloadBigScreen = 1202,
        VRMeetingMultiplayerMessageRequestReloadWhiteboard = 1203,
        VRMeetingMultiplayerMessageRequestReloadAnnotation = 1204,

        // Host control: remove one guest from the room
        VRMeetingMultiplayerMessageHostControlKickSingleGuest = 1205,

        /// <summary>
        /// With no explicit number, End gets the previous value plus one, 1205 + 1 = 1206; adding
        /// an explicit id 1206 above it would push End to 1207.
        /// </summary>
        VRMeetingMultiplayerMessageEnd, // this is not-used-type, this type must put to end.
    };
}
