using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace VRMeeting
{
    // Builds the prefab templates in code: a plain GameObject with the named components, kept under an
    // inactive root so that the template itself never runs; its instances (Object.Instantiate) do.
    // A component named "Child/Type" sits on the template's child of that name ("Child/Grandchild/Type" on its child's child).
    // Each serialized reference of a template's components is filled as the prefab asset would hold it: a
    // field of one of the app's component types with the template's component of that type (or a subclass),
    // else a part of its own for each field name (its own references filled the same way) on a child of the
    // field's name, or beside the child component that references it; an abstract field type with the concrete
    // type the field's name names; an engine part (a text, a button, a transform) with one of its own for each
    // field; a GameObject field with a blank child, and a prefab field with the template that PrefabFields names
    // for it. A component's own engine part or object sits on its child of the field's name (as a prefab holds one for each),
    // unless the template's root holds an object of that name; a dialog's parts and buttons sit inside its root object
    // (RootObjectFields). A menu controller gets the view named after it. Scene singletons
    // (types with a static instance) are never made part of a template. A child of a UI object (a canvas, a RectTransform) is a UI object.
    public static class PrefabTemplates
    {
        /// <summary>
        /// Made on the first Create. It stays inactive and across scene loads, and Clear leaves it.
        /// </summary>
        private static GameObject templatesRoot;
        /// <summary>
        /// Keyed by prefab key. A destroyed template may stay here until Get rebuilds it or Clear
        /// empties the table.
        /// </summary>
        private static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        /// <summary>
        /// Null until the first FindComponentType. Every type appears under both its short and its
        /// full name.
        /// </summary>
        private static Dictionary<string, Type> componentTypes;

        // The templates of prefab fields, by "ComponentType.fieldName": the template's components (of a list field: its first unit's).
        public static readonly Dictionary<string, string[]> PrefabFields = new Dictionary<string, string[]>
        {
            { "AddressBookDetailAreaView.debugVerticalListItemPrefab", new[] { "AddressBookDebugListItemView" } },
            { "AddressBookDetailAreaView.exampleVerticalListItemPrefab", new[] { "AddressBookExampleListItemView" } },
            { "AddressBookDetailAreaView.friendItemPrefab", new[] { "AddressBookUserContactFriendItemLController" } },
            { "AddressBookDetailAreaView.rsrVerticalListItemPrefab", new[] { "AddressBookExampleListItemView" } },
            { "AddressBookDetailAreaView.timeLinePrefab", new[] { "TextMeshProUGUI" } },
            { "AddressBookDetailAreaView.userLabelItemPrefab", new[] { "AddressBookUserContactFriendItemLController" } },
            // the address book's dialogs, each on its own object with its own view (the wait dialog's with and without its button)
            { "AddressBookDialogManager.addressBookWaitDialogController", new[] { "AddressBookWaitDialogController" } },
            { "AddressBookDialogManager.addressBookWaitDialogControllerNoButton", new[] { "AddressBookWaitDialogController" } },
            { "AddressBookDialogManager.addressBookEditChatNameDialogController", new[] { "VRMeeting.PDS.UI.Panel.VFB.AddressBookEditChatNameDialogController" } },
            { "AddressBookDialogManager.addressBookChatPrivateTalkDialogController", new[] { "AddressBookChatPrivateTalkDialogController" } },
            { "AddressBookGlobalSearchListView.contactItemPrefab", new[] { "VRMeeting.PDS.UI.Panel.AddressBookContactItemController", "VRMeeting.PDS.UI.Panel.AddressBookContactItemView" } },
            { "AddressBookGlobalSearchListView.contactItemPrefabW", new[] { "VRMeeting.PDS.UI.Panel.AddressBookContactItemController", "VRMeeting.PDS.UI.Panel.AddressBookContactItemView" } },
            { "AddressBookPendingRequestListView.contactItemPrefab", new[] { "AddressBookContactItemView" } },
            { "AddressBookPendingRequestListView.inviteItemPrefab", new[] { "AddressBookContactItemView" } },
            { "AssembleGroupPanelController.tagItemPrefab", new[] { "AssembleGroupTagItemController" } },
            { "AssembleGroupPanelController.userItemPrefab", new[] { "AssembleGroupUserItemController" } },
            { "AIChatPanelController._aiChatItem", new[] { "AIChatItemController" } },
            { "AltatroDashboardController.inputJoinDialogue", new[] { "AltatroCalendarInputJoinSessionController" } },
            { "PDSPanelAddressBookController.chatLegalObject", new[] { "AddressBookChatAgreementController" } },
            { "AssistantManager.aiChatPanelPrefab", new[] { "AIChatPanelController" } },
            { "AssistantManager.assistantUIControllerPrefab", new[] { "AssistantUIController" } },
            { "AssistantManager.inworldAssistant", new[] { "InworldAssistantController" } },
            { "AssistantUIController.voiceCommandChatUIViewerPC", new[] { "ChatUIPCViewerController" } },
            { "AssistantUIController.voiceCommandAudioSourcePrefab", new[] { "AudioSource", "AssistantAudioController" } },
            { "CampusWorldMapClockCard.markPrefab", new[] { "CampusBoardRoomClockCardText" } },
            { "CaptionManager.captionSetLanguageDialogPrefab", new[] { "CaptionSetLanguageDialogController" } },
            { "CaptionManager.captionUIVRPrefab", new[] { "CaptionUIController" } },
            { "CaptionManager.captionUIViewerPrefab", new[] { "CaptionUIController" } },
            { "CaptionManager.captionUIViewerMobilePrefab", new[] { "CaptionUIController" } },
            { "DesktopViewer2DMenuController.commonViewerAgendaIpadPrefab", new[] { "ViewerCommonAgendaController" } },
            { "DesktopViewer2DMenuController.commonViewerAgendaMobilePrefab", new[] { "ViewerCommonAgendaController" } },
            { "DesktopViewer2DMenuController.commonViewerAgendaPrefab", new[] { "ViewerCommonAgendaController" } },
            { "DesktopViewer2DMenuController.commonViewerAvatarSelectIpadPrefab", new[] { "ViewerCommonAvatarSelectController" } },
            { "DesktopViewer2DMenuController.commonViewerAvatarSelectMobilePrefab", new[] { "ViewerCommonAvatarSelectController" } },
            { "DesktopViewer2DMenuController.commonViewerAvatarSelectPrefab", new[] { "ViewerCommonAvatarSelectController" } },
            { "DesktopViewer2DMenuController.commonViewerSceneAssetDownloadPrefab", new[] { "ViewerCommonSceneAssetDownloadController" } },
            { "DesktopViewer2DMenuController.commonViewerSendLogIpadPrefab", new[] { "ViewerCommonSendLogController" } },
            { "DesktopViewer2DMenuController.commonViewerSendLogMobilePrefab", new[] { "ViewerCommonSendLogController" } },
            { "DesktopViewer2DMenuController.commonViewerSendLogPrefab", new[] { "ViewerCommonSendLogController" } },
            { "DesktopViewer2DMenuController.commonViewerSettingsIpadPrefab", new[] { "ViewerCommonSettingsController" } },
            { "DesktopViewer2DMenuController.commonViewerSettingsMobilePrefab", new[] { "ViewerCommonSettingsController" } },
            { "DesktopViewer2DMenuController.commonViewerSettingsPrefab", new[] { "ViewerCommonSettingsController" } },
            { "DressingRoomController.avatarCreatorWebViewPrefab", new[] { "AvatarCreatorWebController" } },
            { "DressingRoomController.ftueExitDialogPrefab", new[] { "ExitDialogController" } },
            { "HostControlDevice.rolesAndPermissionPanelPrefab", new[] { "RolesAndPermissionsPanelController" } },
            { "InworldAssistantController.inworldConnectControllerPrefab", new[] { "InworldController" } },
            { "InworldAssistantController.voiceCommandCharacterObj", new[] { "InworldCharacter" } },
            { "LofiMusicPlayerDataCenter.musicPrefab", new[] { "MusicInPersonalSpaceController", "WebView", "YoutubeWebViewActionHandler", "QQVideoWebViewActionHandler", "AudioSourceMusicController" } },
            { "MinimapDevice.mapMenuPrefab", new[] { "BusinessMinimapMenuController" } },
            { "MixedRealityAttachObjectTutorial.dialogPrefab", new[] { "MRDialogController" } },
            { "MixedRealityExploreAfterSetupTutorial.dialogPrefab", new[] { "MRExploreDialogController" } },
            { "MixedRealityExploreFromStartTutorial.dialogPrefab", new[] { "MRExploreDialogController" } },
            { "ModelControl.gizmoPrefab", new[] { "GizmoManager" } },
            { "ModelControl.grabbablePrefab", new[] { "Grabbable" } },
            { "ModelControlHelper.laserPointerReticlePrefab", new[] { "LaserPointerReticle" } },
            { "ModelControlHelper.modelControlPrefab", new[] { "ModelControl" } },
            { "NewLobbyCalendarController.dayTimeControllers", new[] { "CalendarDayTimeController" } },
            { "AltatroCalendarController.listMonthlyItem", new[] { "AltatroCalendarMonthlyItemView" } },
            { "AltatroCalendarMonthlySmallController.listDay", new[] { "VfbSingleCalendarDayController" } },
            { "NewlobbyPersonalSpaceSelectController.customScenePrefab", new[] { "SceneItemController" } },
            { "OnlineRoomStateCanvasController.viewerPrivateTalkMenuPrefab", new[] { "ViewerPrivateTalkMenuView", "ViewerPrivateTalkMenuController" } },
            { "PDSAboutSettingsMenuController.regulatoryPrefab", new[] { "PDSSettingsRegulatoryInfoMenuController" } },
            { "PDSAboutSettingsMenuController.webBrowsePrefab", new[] { "VRMeetingWebViewDialogController" } },
            { "PDSContentWebpageBookmarksController.UGUIConfirmCancelDialogPrefab", new[] { "PDSDialogOverlayView" } },
            { "PDSContentWebpageBookmarksView.bookmarkBtnPrefab", new[] { "PDSPanelWebBrowserBookmarkBtnController" } },
            { "PDSContentWebpageMusicEditController.UGUIConfirmCancelDialogPrefab", new[] { "PDSDialogOverlayView" } },
            { "PDSContentWindowWebPageActiveWebViewHandler.tabPrefab", new[] { "PDSContentWebpageTabBtnController" } },
            { "PDSContentWindowWebPageMenuController.UGUIConfirmCancelDialogPrefab", new[] { "PDSDialogOverlayView" } },
            { "PDSContentWindowWebPageMenuController.webviewPrefab", new[] { "WebViewActionsController", "WebView", "HoverInteractable", "MeshFilter", "CursorPresenter", "fakeCursorObj/VRCursorWebViewOmni3", "ScreenContentDraggable", "YoutubeWebViewActionHandler", "VimeoWebViewActionHandler", "QQVideoWebViewActionHandler" } },
            { "PDSContentWindowWebPageMenuView.bookmarkMenuPrefab", new[] { "RectTransform", "PDSContentWebpageBookmarksController" } },
            { "PDSContentWindowWhiteboardDialogController.dialogs", new[] { "ClearWhiteboardCanvasDialog" } },
            { "PDSDesktopViewerMultiDevicesController.deviceUIPrefab", new[] { "PDSContentWindowRemoteDesktopDeviceController" } },
            { "PDSDesktopViewerMultiRDScreensController.screenUIPrefab", new[] { "PDSContentWindowRemoteDesktopScreenController" } },
            { "PDSDesktopViewerMultiScreenController.monitorDisplayPrefab", new[] { "RectTransform" } },
            { "PDSDraw3DDevice.optionMenuPrefab", new[] { "PDSDrawingOptionMenuController" } },
            { "PDSGlobalSettingsMenuController.webBrowsePrefab", new[] { "VRMeetingWebViewDialogController" } },
            { "PDSHelpSettingsMenuController.webBrowsePrefab", new[] { "VRMeetingWebViewDialogController" } },
            { "PDSSyncMenuPocDevice.optionButtonPrefab", new[] { "PDSFloatingOptionButtonController" } },
            // (the user status wedge's indicator icons, one a status)
            { "PDSUserStatusFunction.statusIndicatorIcons", new[] { "onlineIcon", "beRightBackIcon", "busyIcon", "doNotDisturbIcon", "offlineIcon" } },
            // The sync menu: the panel and tool buttons of its wings, each with its own view.
            { "PDSSyncMenuPocDevice.syncMenuPrefab", new[] { "PDSSyncMenuController",
                "File/PDSFilePanelButtonMenuController",
                "Web/PDSWebPanelButtonMenuController",
                "DesktopViewer/PDSDesktopViewerPanelButtonMenuController",
                "Whiteboard/PDSWhiteboardPanelButtonMenuController",
                "HostControl/PDSHostControlPanelButtonMenuController",
                "DrawingPen/PDSDrawingPenButtonMenuController",
                "LaserPen/PDSLaserPenButtonMenuController",
                "Emote/PDSEmoteButtonMenuController",
                "Comment/PDSCommentButtonMenuController",
                "Camera/PDSCameraButtonMenuController",
                "LiveCaption/PDSLiveCaptionButtonMenuController",
                // its central functions (the icons PDSSyncMenuIconsStrategy shows, the mic and the settings)
                "Mute/PDSMuteMicFunction",
                "Settings/PDSSettingsFunction",
                "RoomInfo/PDSRoomInfoFunction",
                "Minimap/PDSMinimapFunction",
                "UserGuide/PDSUserGuideFunction",
                // the user guide's icon images, which it sizes (UI objects)
                "imageNormal/UnityEngine.RectTransform", "imageHover/UnityEngine.RectTransform",
                "imageClick/UnityEngine.RectTransform", "imageDisabled/UnityEngine.RectTransform",
                "Signout/PDSSignoutFunction",
                "Leave/PDSLeaveMeetingFunction",
                // the user status wedge's button (shown where the friend graph is on)
                "userStatusWedgeButton/PDSUserStatusFunction",
                // the wedges' opening and closing
                "PDSWedgeHandler" } },
            { "ParticipantInfoDevice.keyboardNotificationPrefab", new[] { "KeyboardInfoNotificationController" } },
            { "RolesAndPermissionsPanelController.userItemPrefab", new[] { "RolesAndPermissionsUserItemCtrl" } },
            { "SelectOrgDialogCtrl.orgItemPrefab", new[] { "InteractButton", "SwitchBuildingItemController", "VRMeeting.UsersProfile.RoleTypeLocalizationHelper" } },
            { "SocialManager.specialOfferDialoguePrefab", new[] { "ViverseHomeDialog" } },
            { "SpaceSignageController.fileBrowserPanelPrefab", new[] { "SpaceSignageFileBrowserController" } },
            { "SpaceSignageFileBrowserController.fileObjPrefab", new[] { "UnityEngine.UI.Button", "UnityEngine.UI.Text" } },
            { "SpeakerCamDevice.camPrefab", new[] { "Camera" } },
            { "SpeakerCamDevice.camUIPrefab", new[] { "RectTransform" } },
            { "SpeakerCamDevice.camUIRootPrefab", new[] { "HorizontalLayoutGroup" } },
            { "SwitchBuildingPanelController.ToggleItemPrefab", new[] { "SwitchBuildingItemController", "ToggleButtonCtrl", "InteractButton" } },
            { "UserRoleDevice.inviteToJoinMenuPrefab", new[] { "InviteToJoinMenuController" } },
            { "SketchfabManager.panelPrefab", new[] { "SketchfabPanelController" } },
            { "UserProfileDevice.avatarWebPanelPrefab", new[] { "AvatarWebPanelController" } },
            { "UserProfileDevice.panelPrefab", new[] { "UserProfilePanelController" } },
            { "UserProfileDevice.switchBuildingDialogPrefab", new[] { "SwitchBuildingPanelController", "scrollBarHelper/SingleContentRectScrollBarHelper" } },
            { "UserProfilePanelController.avatarWebDialogPrefab", new[] { "AvatarWebPanelController" } },
            { "UserProfilePanelController.calibrationMenuPrefab", new[] { "CalibrationController", "CalibrationMenuController" } },
            { "UserProfileScrollViewer.userProfileAmountPrefab", new[] { "UnityEngine.RectTransform", "UserProfile2DAmountController" } },
            { "UserProfileScrollViewer.userProfilePrefab", new[] { "UnityEngine.RectTransform", "UserProfile2DController" } },
            { "VRMeetingDialogManager.viverseHomeDialoguePrefab", new[] { "ViverseHomeDialog", "dialogueRoot/UnityEngine.UI.VerticalLayoutGroup" } },
            { "VRMeetingNotificationManager.vfbInvalidAccessNotificationPrefab", new[] { "VfbInvalidAccessNotificationController", "VfbInvalidAccessNotificationView" } },
            { "VfbInvalidAccessNotificationView.notificationIcons", new[] { "successIcon", "noticeIcon", "errorIcon" } },
            { "VRMeetingScenesAssetBundleManager.testPortalPrefab", new[] { "TextMeshProUGUI" } },
            { "VRMeetingScreenFaderManager.logoCubeboxPrefab", new[] { "ScreenFaderCubeBox" } },
            { "VRMeetingStatisticManager.statVisualizerPrefab", new[] { "ValueVisualizer" } },
            { "VRMeetingUpsellDialogHandler.UGUIConfirmCancelDialogPrefab", new[] { "PDSDialogOverlayView" } },
            { "VRPetDevice.petPrefab", new[] { "MalbersPetController" } },
            { "VfbSelectUiView.itemPrefab", new[] { "VfbSingleSelectItemController" } },
            { "VfbChooseDynamicSpaceUiView.spaceItemTemplate", new[] { "VfbSingleSpaceItemController" } },
            { "ViewerAgendaController.roomItemPrefab", new[] { "ViewerAgendaRoomItemController" } },
            { "ViewerPersonalOfficeController.roomItemPrefab", new[] { "ViewerPersonalOfficeRoomItemController" } },
            // the create-session ui, its date bar's calendar (held hidden) holding a day for each of six weeks
            { "VfbUiHandler.dynamicSessionUiPrefab", new[] { "VfbDynamicSessionUiController", "calendarRoot/VfbCalendarController", "calendarRoot/VfbCalendarView" }
                .Concat(Enumerable.Range(0, 42).Select(day => "calendarRoot/day" + day + "/VfbSingleCalendarDayController")).ToArray() },
            { "VfbUiHandler.inviteParticipantUiPrefab", new[] { "VfbInviteParticipantPanelController" } },
            { "VfbUiHandler.dynamicSessionInfoUiPrefab", new[] { "VfbDynamicSessionInfoUiController", "VfbDynamicSessionInfoUiView", "copySessionInfoIcon/UnityEngine.UI.Image" } },
            { "VfbDynamicSessionInfoUiView.participantListItemPrefab", new[] { "VfbOrgMemberItemController" } },
            { "VfbInviteParticipantPanelView.orgMemberTagListItemPrefab", new[] { "VfbOrgMemberTagController" } },
            { "VfbDropDownItemListController.dropDownMenuGo", new string[0] },
            { "VfbDropDownItemListController.dropDownItemTemplete", new[] { "VfbDropDownItemView" } },
            { "ViewerCommonSceneDownloadController.progressUiPrefab", new[] { "ViewerProgressUiController" } },
            { "Video360SphereManager.sphereObj", new[] { "MeshRenderer", "UpdateMultiPassStereo", "ApplyToMesh" } },
            { "ViewerContentWindowPanelController.contentWindowItemPrefab", new[] { "UnityEngine.RectTransform", "ViewerContentWindowItemController" } },
            // a list's icons: a blank one for each type it shows (the viewer's content window item's, the placed objects panel's)
            { "ViewerContentWindowItemView.contentIconTextures", Enum.GetNames(typeof(NoneVR.UICanvas.ContentItemType)).Where(type => type != "Size").ToArray() },
            { "PlacedObjectsPanelView.icons", Enum.GetNames(typeof(PlacedObjects.PlacedObjectType)) },
            // the Chinese keyboards' candidate bar: its candidates' labels, each on its own button (ClickedMethods)
            { "SelectTextBoxController.selectTexts", Enumerable.Range(0, 11).Select(i => "SelectText" + i).ToArray() },
            // a transform manipulator's move planes, one for each (MovePlane)
            { "PDSTransformManipulater.movePlaneTransforms", Enum.GetNames(typeof(PDS.UI.MovePlane)) },
            { "ViewerPrivateTalkMenuView.statusRoots", Enum.GetNames(typeof(PrivateTalk.PrivateTalkStatus)) },
            { "ViewerInRoomControlBarController.tutorialDialogPrefab", new[] { "ViewerVfbTutorialPanelGeneralController" } },
            // the viewer tutorial's two dialogs, each with its own parts, and the menu lessons' overlay
            { "ViewerVfbTutorialMenuSection.overlayRectTrans", new[] { "menuLessonOverlay" } },
            { "ViewerVfbTutorialService.generalPanel", new[] { "ViewerVfbTutorialPanelGeneralController" } },
            { "ViewerVfbTutorialService.generalTopAnchorPanel", new[] { "ViewerVfbTutorialPanelGeneralController" } },
            // the text chat's address book panel, as the window stack's (pdsAddressBook)
            { "ViewerInRoomControlBarController.addressBookPanelPrefab", new[] { "PDSPanelAddressBookController", "peopleAroundYouListRoot/GridLayoutGroup", "searchUsersListRoot/GridLayoutGroup" } },
            { "WaitLoginStateCanvasCustomAvatarController.mirrorCamPrefab", new[] { "VRAvatarRenderingFullBodyObject" } },
            { "WebViewMirrorMenuView.mirrorCursorPrefab", new[] { "Renderer" } },
            { "WhiteboardBoardHelper.pointPrefab", new[] { "WhiteboardCursorHelper" } },
            { "WhiteboardDevice.optionMenuPrefab", new[] { "PDSWhiteboardOptionMenuController" } },
            { "WwwBookMarkMenuController.searchUIObjPrefab", new[] { "WwwSearchController" } },
            { "WwwBookMarkMenuController.webviewPreviewPrefab", new[] { "WwwPreviewController" } },
            { "WwwBookMarkMenuView.bookmarkBtnPrefab", new[] { "BookmarkVRButton" } },
            { "WwwPreviewController.webviewPrefab", new[] { "WebView" } },
            // Nothing is taken from their instances.
            { "SafeZoneDevice.safeZoneObjectVrModePrefab", new string[0] },
            { "SafeZoneDevice.safeZoneObjectViewerModePrefab", new string[0] },
            { "VRMeetingAvatarManager.nonTeleportableAreaPrefab", new string[0] },
            { "VRMeetingHighFiveManager.effectSmallPrefab", new string[0] },
            { "VRMeetingHighFiveManager.effectLargePrefab", new string[0] },
            { "VoiceChatManager.photonVoiceChatPrefab", new[] { "CommonComponent.PhotonVoiceChat" } },
            { "VRMeetingPrivateTalkManager.privateTalkViewPrefab", new[] { "ViewerPrivateTalkMenuView", "ViewerPrivateTalkMenuController" } },
            { "ParticipantInfoDevice.notificationPrefab", new[] { "ParticipantInfoNotificationController", "ParticipantInfoNotificationView" } },
            { "ParticipantInfoDevice.vfbCommonNotificationPrefab", new[] { "OmniCommonNotificationController" } },
            { "ParticipantInfoDevice.omniCommonButtonNotificationPrefab", new[] { "OmniCommonButtonNotificationController" } },
            { "ParticipantInfoDevice.groupChatNotificationPrefab", new[] { "GroupChatNotificationController", "GroupChatNotificationView" } },
            { "ParticipantInfoDevice.addressbookNotificationPrefab", new[] { "AddressbookNotificationController", "AddressbookNotificationView" } },
            // the room scene's managers
            // the meeting: host control, participants, group teleport, moving
            { "HostControlDevice.assembleGroupPanelPrefab", new[] { "AssembleGroupPanelController" } },
            { "HostControlDevice.transcribeToastPrefab", new[] { "TranscribeToastController" } },
            { "HostControlDevice.rolesAndPermissionsPanelController", null },
            { "HostControlDevice.assembleGroupPanelController", null },
            { "HostControlDevice.transcribeToastController", null },
            { "ParticipantInfoDevice.connectionStatusNotificationPrefab", new[] { "ConnectionStatusNotificationController" } },
            { "ParticipantInfoDevice.networkWarningNotificationPrefab", new[] { "NetworkMonitorNotificationController" } },
            { "ViewerCommonNotificationController.notificationOmniCommonPrefab", new[] { "ViewerOmniCommonNotificationController" } },
            { "ViewerCommonNotificationController.notificationMobileOmniCommonPrefab", new[] { "ViewerOmniCommonNotificationController" } },
            { "SafeZoneDevice.safeZoneVisualizationPrefab", new string[0] },
            // shared content in the room
            { "VisibleGroupDropDownList.dropDownItemObjTemplate", new[] { "GroupDropDownItem" } },
            { "PlacedObjectsPanelDevice.placedObjectsPanelPrefab", new[] { "UnityEngine.RectTransform", "PlacedObjectsPanelModel", "PlacedObjectsPanelView", "PlacedObjectsPanelPresenter" } },
            { "PlacedObjectsPanelView.placedObjectPanelListUnits_Private", new[] { "PlacedObjectsPanelListUnit" } },
            { "PlacedObjectsPanelView.placedObjectPanelListUnits_Public", new[] { "PlacedObjectsPanelListUnit" } },
            { "PDSPanelWebBrowserView.bookmarkBtnPrefab", new[] { "PDSPanelWebBrowserBookmarkBtnController" } },
            { "PDSPanelFileBrowserSingleFileGoPoolController.singleFileTemplate", new[] { "PDSPanelFileBrowserSingleFileController", "PDSPanelFileBrowserSingleFileView" } },
            // the shared image is shown on the renderer's own mesh, which the renderer finds (its serialized one left empty)
            { "SyncImageRenderer.meshRenderer", null },
            // the avatar palette's colour button, a prefab of its own that the menu's template holds (avatarSelectionMenuPrefab)
            { "AvatarSelectionMenuView.colorButtonPrefab", null },
        };

        // The units that a prefab holds each with its own serialized value, by "ComponentType.fieldName" (a list field: the list of
        // them; a transform field: its children): the unit's "ComponentType.valueField", then one unit a value (of an enum, or a value that
        // its type names: Color.red), on a child of its name.
        public static readonly Dictionary<string, string[]> ValueUnits = new Dictionary<string, string[]>
        {
            // the roles panel's lock buttons, one a host-control command: a user's in the user's lock dialog, the room's under the root
            { "IndividualControlDialogCtrl.lockBtns", new[] { "RolesAndPermissionsLockBtnCtrl.lockCommand",
                "LockUseMic", "LockTeleport", "LockShare", "LockToSeat", "LockCamera", "LockDrawing", "LockEmoji", "LockLaser", "LockTeamNote" } },
            { "RolesAndPermissionsPanelController.lockBtnRoot", new[] { "RolesAndPermissionsLockBtnCtrl.lockCommand",
                "LockAll", "LockUseMic", "LockTeleport", "LockShare", "LockToSeat", "LockCamera", "LockDrawing", "LockEmoji", "LockLaser", "LockTeamNote" } },
            // the viewer's react panel: one button an emoji
            { "ViewerReactEmojiController.emojiButtons", EachEmoji("EmojiButtonItem.emojiType") },
            // the emoji option menu: one option an emoji, each with its button
            { "EmojiOptionMenuController.options", EachEmoji("EmojiOption.emojiType") },
            // the whiteboard pen's options: one button a colour
            { "PDSWhiteboardOptionMenuController.colorButtons", new[] { "ColorButton.color", "black", "red", "blue", "green" } },
        };

        // The VR keyboards' character keys, by keyboard type: each handler and the characters of the keys that call it, each with its
        // own character (the keys are made by Keys).
        public static readonly Dictionary<string, string[]> KeyboardKeys = new Dictionary<string, string[]>
        {
            { "ENKeyboardController", new[] { "OnKeyEnter", "0123456789abcdefghijklmnopqrstuvwxyz" } },
            { "ViewerCanvasKeyboardController", new[] { "OnKeyEnter", "0123456789abcdefghijklmnopqrstuvwxyz.:/-_?=&%#@" } },
            { "CHSKeyboardController", new[] { "OnKeyEnter", "0123456789", "OnPhoneticSymbolKeyEnter", "abcdefghijklmnopqrstuvwxyz" } },
            { "SymbolsKeyboardController", new[] { "OnKeyEnter", "!@#$%^&*()-_=+[]{}\\|;:'\",.<>/?`~" } },
            { "UmlautKeyboardController", new[] { "OnKeyEnter", "àáâäæãåçèéêëìíîïñòóôöœøßùúûüÿ" } },
            { "CHTKeyboardController", new[] { "OnPhoneticSymbolKeyEnter", "ㄅㄆㄇㄈㄉㄊㄋㄌㄍㄎㄏㄐㄑㄒㄓㄔㄕㄖㄗㄘㄙㄧㄨㄩㄚㄛㄜㄝㄞㄟㄠㄡㄢㄣㄤㄥㄦˊˇˋ˙" } },
        };

        // The units of a list of emoji: the unit's value field, then each emoji type (its None left out).
        private static string[] EachEmoji(string valueField)
        {
            // The value field comes first, as ValueUnits expects, followed by every EmojiType name
            // except None.
            return new[] { valueField }.Concat(Enum.GetNames(typeof(Emoji.EmojiType)).Where(name => name != nameof(Emoji.EmojiType.None))).ToArray();
        }

        // The lists of units that the prefab holds in full (the code does not clone them), by field: their number.
        private static readonly Dictionary<string, int> ListUnitCounts = new Dictionary<string, int>
        {
            { "NewLobbyCalendarController.dayTimeControllers", 42 },
            { "AltatroCalendarController.listMonthlyItem", 42 },
            { "AltatroCalendarMonthlySmallController.listDay", 42 },
        };

        // The buttons that a prefab's inspector wires to a method, by "ComponentType.fieldName": the method that a press calls (a
        // persistent listener on the button's pressedEvent or onClick, on a toggle's change), of the component naming the field or else of the template's component
        // that has it. One method: the field's own button (of a GameObject field, its object's); several: the field's object
        // holds a button for each, in that order, named after its method ("OnAddFriendButtonPress": "AddFriendButton").
        public static readonly Dictionary<string, string[]> PressedMethods = new Dictionary<string, string[]>
        {
            { "PDSMuteMicFunction.muteButtonObject", new[] { "MuteSelfMic" } },
            { "PDSMuteMicFunction.unmuteButtonObject", new[] { "UnmuteSelfMic" } },
            { "PDSSettingsFunction.settingButton", new[] { "CreateSettingsMenu" } },
            { "PDSRoomInfoFunction.colliderObject", new[] { "ShowRoomInfoDialog" } },
            { "PDSMinimapFunction.mapBtn", new[] { "OpenMinimap" } },
            { "PDSUserGuideFunction.userGuideButton", new[] { "ShowUserGuide" } },
            { "PDSSignoutFunction.signout", new[] { "Signout" } },
            { "PDSLeaveMeetingFunction.leaveBtn", new[] { "LeaveCurrentMeeting" } },
            { "PDSWedgeHandler.userStatusWedgeButton", new[] { "OpenUserStatusMenu" } },
            // a visible group's item in the placed objects panel's drop-down list
            { "GroupDropDownItem.interactButton", new[] { "OnVisibleGroupItemClicked" } },
            // a file's preview in the file browser: open, and for a 360 movie open as 360
            { "PDSFileDisplayerBase.openBtn", new[] { "OnOpenBtnClick" } },
            { "PDSFileDisplayerForMov.openAs360VideoBtn", new[] { "OnOpenAs360BtnClick" } },
            // a contact's buttons: reject (or cancel the sent request), accept, add friend
            { "AddressBookContactItemView.buttonsRoot", new[] { "OnRejectButtonPress", "OnAcceptButtonPress", "OnAddFriendButtonPress" } },
            // the address book's contact list: its sort menu's options (by status, by name)
            { "AddressBookContactListView.statusOptionsMenuStatusButton", new[] { "OnOptionMenuStatusPress" } },
            { "AddressBookContactListView.statusOptionsMenuNameButton", new[] { "OnOptionMenuNamePress" } },
            // the address book panel's chat and search tabs (the chat tab's active twin, which its view reads as a button, too)
            { "PDSPanelAddressBookView.chatTabButton", new[] { "OnChatTabPress" } },
            { "PDSPanelAddressBookView.chatActiveTabButton", new[] { "OnChatTabPress" } },
            { "PDSPanelAddressBookView.searchTabButton", new[] { "OnGlobalSearchTabPress" } },
            { "PDSPanelAddressBookView.searchBar", new[] { "OnContactListSearchPress" } },
            // the new lobby's menu buttons, its office list's refresh button, the height menu's arrows
            { "NewlobbyMenuBtnController.avatarCreatorBtn", new[] { "OnAvatarCreatorBtnClicked" } },
            { "NewlobbyMenuBtnController.recalibrationBtn", new[] { "OnReCalibrationBtnClicked" } },
            { "NewlobbyMenuBtnController.settingsBtn", new[] { "OnSettingBtnClicked" } },
            { "NewlobbyMenuBtnController.editHeightBtn", new[] { "OnEditHeightBtnClicked" } },
            { "NewlobbyMenuBtnController.signOutBtn", new[] { "OnSignOutBtnClicked" } },
            { "NewLobbyOfficeListController.refreshButton", new[] { "OnRefreshButtonClicked" } },
            { "HeightInformationMenuView.digit1UpButton", new[] { "OnButtonUp1Clicked" } },
            { "HeightInformationMenuView.digit1DownButton", new[] { "OnButtonDown1Clicked" } },
            { "HeightInformationMenuView.digit2UpButton", new[] { "OnButtonUp2Clicked" } },
            { "HeightInformationMenuView.digit2DownButton", new[] { "OnButtonDown2Clicked" } },
            // the viewer's control bar: its buttons call the controller beside the view
            { "ViewerInRoomControlBarView.selfProfileButton", new[] { "OnSelfProfileButtonClick" } },
            { "ViewerInRoomControlBarView.inRoomUsersButton", new[] { "OnInRoomUsersButtonClick" } },
            { "ViewerInRoomControlBarView.calendarButton", new[] { "OnCalendarButtonClick" } },
            { "ViewerInRoomControlBarView.textChatButton", new[] { "OnTextChatButtonClick" } },
            { "ViewerInRoomControlBarView.fileBrowserButton", new[] { "OnFileBrowserButtonClick" } },
            { "ViewerInRoomControlBarView.perspectiveSwitchButton", new[] { "OnPerspectiveSwitchButtonClick" } },
            { "ViewerInRoomControlBarView.mapButton", new[] { "OnMapButtonClick" } },
            { "ViewerInRoomControlBarView.toolsToggle", new[] { "OnToolsToggleChange" } },
            { "ViewerInRoomControlBarView.contentWindowButton", new[] { "OnContentWindowButtonClick" } },
            { "ViewerInRoomControlBarView.muteButton", new[] { "OnMuteButtonClick" } },
            { "ViewerInRoomControlBarView.reactToggle", new[] { "OnReactToggleChange" } },
            { "ViewerInRoomControlBarView.settingsButton", new[] { "OnSettingButtonClick" } },
            { "ViewerInRoomControlBarView.remoteDesktopButton", new[] { "OnRemoteDesktopButtonClick" } },
            { "ViewerInRoomControlBarView.sharedItemsButton", new[] { "OnSharedItemButtonClick" } },
            { "ViewerInRoomControlBarView.webViewButton", new[] { "OnWebViewButtonClick" } },
            { "ViewerInRoomControlBarView.liveCaptionButton", new[] { "OnLiveCaptionButtonClick" } },
            { "ViewerInRoomControlBarView.reactStandButton", new[] { "OnReactStandButtonClick" } },
            { "ViewerInRoomControlBarView.reactSitButton", new[] { "OnReactSitButtonClick" } },
            { "ViewerInRoomControlBarView.quitButton", new[] { "OnQuitButtonClick" } },
            // the viewer room canvas's buttons named otherwise than their handlers (the controller beside the view)
            { "OnlineRoomStateCanvasView.switchCameraButton", new[] { "OnCameraButtonClick" } },
            { "OnlineRoomStateCanvasView.contentWindowsButton", new[] { "OnContentWindowIconClick" } },
            { "OnlineRoomStateCanvasView.dressingRoomButton", new[] { "OnEnterExitDressingRoomButtonClick" } },
            // the viewer's message dialog (the control bar's leave asks in it) and its check box
            { "CommonMessageDlgCanvasController.confirmBtn", new[] { "OnConfirmClick" } },
            { "CommonMessageDlgCanvasController.cancelBtn", new[] { "OnCancelClick" } },
            { "CommonMessageDlgCanvasController.extendCheckToggle", new[] { "OnCheckBoxSelect" } },
            // the roles panel that the users button opens: its close, remove-all-guests and search buttons, and a user's row (private
            // talk, its more menu and the menu's lock dialog, co-owner and kick buttons)
            { "RolesAndPermissionsPanelView.closeBtn", new[] { "OnCloseBtnClick" } },
            { "RolesAndPermissionsPanelView.mobileCloseBtn", new[] { "OnCloseBtnClick" } },
            { "RolesAndPermissionsPanelView.removeAllBtn", new[] { "OnRemoveAllBtnClick" } },
            { "RolesAndPermissionsPanelView.searchBtn", new[] { "OnSearchButtonPress" } },
            { "RolesAndPermissionsPanelView.stopSearchBtn", new[] { "OnStopSearchButtonPress" } },
            { "RolesAndPermissionsUserItemView.userItemBtn", new[] { "OnItemClick" } },
            { "RolesAndPermissionsUserItemView.moreBtn", new[] { "OnMoreBtnClick" } },
            { "RolesAndPermissionsUserItemView.openDialogBtn", new[] { "OnOpenDialogBtnClick" } },
            { "RolesAndPermissionsUserItemView.assignCoOwnerBtn", new[] { "OnAssignCoOwnerBtnClick" } },
            { "RolesAndPermissionsUserItemView.removeCoOwnerBtn", new[] { "OnRemoveCoOwnerBtnClick" } },
            { "RolesAndPermissionsUserItemView.kickUserBtn", new[] { "OnKickUserBtnClick" } },
            // the sync menu's wedges: a panel's and a tool's hit target, a tool's option button (the controller beside the view)
            { "PDSIPanelButtonMenuView.panelButtonCollider", new[] { "SelectionOnPanelButton" } },
            { "PDSIToolButtonMenuView.toolButtonCollider", new[] { "OnToolButtonClicked" } },
            { "PDSIToolButtonMenuView.optionToolButton", new[] { "SelectOnOptionButton" } },
            // getting in: the viewer's lobby login canvas, its legal and usage tracking canvas, the version overlay and warnings
            { "WaitLoginStateLoginCanvasController.loginBtn", new[] { "OnJoinRoomByCodeView" } },
            { "WaitLoginStateLoginCanvasController.switchToCodeViewBtn", new[] { "OnSwitchToCodeModeButtonClick" } },
            { "WaitLoginStateLoginCanvasController.quitBtn", new[] { "OnQuitBtnClick" } },
            { "WaitLoginStateLoginCanvasController.versionWarningBtn", new[] { "OnVersionWarningBtnClick" } },
            { "WaitLoginStateLoginCanvasController.upSellBtn", new[] { "OnUpSellButtonClick" } },
            { "ViewerAgendaController.joinButton", new[] { "OnJoinRoomByAgendaView" } },
            { "ViewerAgendaController.refreshButton", new[] { "OnRefreshAgendaButtonClick" } },
            { "ViewerSelfOfficeController.itemToggle", new[] { "OnSelfOfficeClick" } },
            { "LoadPersonalResourceStateCanvasView.altatroBusinessReadedToggle", new[] { "OnAltatroBusinessReadedToggleChange" } },
            { "LoadPersonalResourceStateCanvasView.altatroBusinessAgreeButton", new[] { "OnAgreeClick" } },
            { "LoadPersonalResourceStateCanvasView.appUsageTrackingTurnOnToggle", new[] { "OnAltatroBusinessAppUsageTrackingToggleChange" } },
            { "VersionCheckCavnasView.confirmBtnObject", new[] { "OnConfirmdClick" } },
            { "VersionCheckCavnasView.cancelBtnObject", new[] { "OnCancelClick" } },
            { "PDSGlobalSettingsMenuView.versionWarningButton", new[] { "OnVersionWarningButtonPressed" } },
            // the room's content and media: a PDF window's page buttons, a window's publish (the status bar's and its view's, as the
            // code's own publishing calls both), a web page window's bookmark button, a bookmark's hit target, the whiteboard window's
            // pen and option menu buttons and the 360 panel's play and pause
            { "PDSStatusBarForPdfWindowView.nextPageBtn", new[] { "OnNextPageBtnClick" } },
            { "PDSStatusBarForPdfWindowView.prevPageBtn", new[] { "OnPreviousPageBtnClick" } },
            { "PDSStatusBarBaseView.publishBtn", new[] { "OnPublishBtnClick", "PDSStatusBarBaseController.OnPublishBtnClick" } },
            // a status bar's cast menu button, a PDF window's reset button, the web window's bookmarks' edit button
            { "PDSStatusBarBaseView.openCastToScreenMenuBtn", new[] { "OnOpenCastToBigScreenSubMenuClick" } },
            { "PDSStatusBarForPdfWindowView.resetMoveBtn", new[] { "OnResetMoveAndZoomBtnClick" } },
            { "PDSContentWebpageBookmarksController.editBookmarkBotton", new[] { "OnEditBtnClicked" } },
            // the web window's menu: zoom, keyboard, mobile view, the playlist's add, a video's play and pause, the bookmark's add and the bookmark list's show and hide (its controller's)
            { "PDSContentWindowWebPageMenuView.zoomInBtn", new[] { "OnZoomInBtnClicked" } },
            { "PDSContentWindowWebPageMenuView.zoomOutBtn", new[] { "OnZoomOutBtnClicked" } },
            { "PDSContentWindowWebPageMenuView.keyboardBtn", new[] { "OnKeyboardBtnClicked" } },
            { "PDSContentWindowWebPageMenuView.mobileViewBtn", new[] { "OnMobileViewClick" } },
            { "PDSContentWindowWebPageMenuView.playlistBtn", new[] { "OnPlaylistBtnClick" } },
            { "PDSContentWindowWebPageMenuView.playBtn", new[] { "OnPlayClicked" } },
            { "PDSContentWindowWebPageMenuView.pauseBtn", new[] { "OnPauseClicked" } },
            { "PDSContentWindowWebPageMenuView.bookmarkBtn", new[] { "OnBookmarkClick" } },
            { "PDSContentWindowWebPageMenuView.bookmarkMenuBtn", new[] { "OnBookmarkMenuShowHideBtnClick" } },
            { "PDSPanelWebBrowserBookmarkBtnController.hoverInteractable", new[] { "OnBtnClick" } },
            // the web window's address bar: its edit and search buttons, which its view shows on the pointer's hover (its search controller's)
            { "PDSStatusBarForWebPageWindowView.editUrlBtn", new[] { "OnEditUrlClick" } },
            { "PDSStatusBarForWebPageWindowView.searchKeywordBtn", new[] { "OnKeywordClick" } },
            { "PDSContentWindowWhiteboardView.penBtn", new[] { "OnDrawingPenBtnClick" } },
            { "PDSContentWindowWhiteboardView.menuBtn", new[] { "OnOptionMenuBtnClick" } },
            { "Control360PanelView.playBtn", new[] { "OnPlayPauseClicked" } },
            { "Control360PanelView.pauseBtn", new[] { "OnPlayPauseClicked" } },
            // the lobby's settings (its visual quality buttons), the home dialogue's next and skip (a sign-in failure's, the
            // maintenance notice's, the multiple-login error's) and the height menu's back
            { "WaitLoginStateSettingCanvasController.VQBtnHigh", new[] { "OnSetVisualQualityHigh" } },
            { "WaitLoginStateSettingCanvasController.VQBtnMedium", new[] { "OnSetVisualQualityMid" } },
            { "WaitLoginStateSettingCanvasController.VQBtnLow", new[] { "OnSetVisualQualityLow" } },
            { "ViverseHomeDialog.nextBtn", new[] { "OnClickConfirm" } },
            { "ViverseHomeDialog.skipBtn", new[] { "OnClickCancel" } },
            { "HeightInformationMenuView.backButton", new[] { "OnBackButtonClicked" } },
            // the profile panel's calibrate button, and the calibration menu's skip (of the sitting height) and cancel
            { "UserProfilePanelView.calibrateBtn", new[] { "OnCalibrationBtnClick" } },
            // the profile panel's edit name buttons (an org member's and a user's), the VR keyboards' cursor arrows
            { "UserProfilePanelView.vfbEditNameBtn", new[] { "OnEditNameBtnClick" } },
            { "UserProfilePanelView.vvhEditNameBtn", new[] { "OnEditNameBtnClick" } },
            { "MultiLanguageKeyboardBaseView.leftArrowBtnObj", new[] { "OnMoveCursorPreviousPressed" } },
            { "MultiLanguageKeyboardBaseView.rightArrowBtnObj", new[] { "OnMoveCursorNextPressed" } },
            // (their space and enter keys)
            { "MultiLanguageKeyboardBaseView.whiteSpaceBtnObj", new[] { "OnSpaceEnter" } },
            { "MultiLanguageKeyboardBaseView.enterKeyObj", new[] { "OnEnterKeyPressed" } },
            // the VR keyboard's voice button: the voice keyboard, and back
            { "KeyboardControlBtnController.voiceBtn", new[] { "OnVOTBtnClicked" } },
            // (its language button: the next keyboard language that the settings' language page turned on)
            { "KeyboardControlBtnController.changeLanguageBtn", new[] { "OnLanguageSelectIconClicked" } },
            // (its close button: the callbacks of the menu that opened it close it)
            { "KeyboardControlBtnController.closeBtn", new[] { "OnCloseBtnClicked" } },
            // the dashboard's settings button (the VR one shown, the viewer's kept hidden)
            { "AltatroDashboardController.settingBtnVR", new[] { "OnClickSettingBtn" } },
            { "AltatroDashboardController.settingBtnVM", new[] { "OnClickSettingBtn" } },
            // a dashboard's session item (with the item itself), which opens the session's info
            { "AltatroDashboardController.meetingItemTemplate", new[] { "OnClickJoinItemSession" } },
            { "CalibrationMenuView.skipButton", new[] { "OnSkipButtonPressed" } },
            { "CalibrationMenuView.cancelButton", new[] { "OnCancelButtonPressed" } },
            // the invitation's accept button (which a full room turns off)
            { "InviteToJoinMenuView.acceptButton", new[] { "OnAcceptButtonClicked" } },
            // the viewer's content window list: an item's view (its window, flat, in 360) and close (unshare) buttons
            { "ViewerContentWindowItemView.viewShareButtonObject", new[] { "OnViewShareButtonClick" } },
            { "ViewerContentWindowItemView.viewFlatButtonObject", new[] { "OnViewFlatModeClick" } },
            { "ViewerContentWindowItemView.view360ButtonObject", new[] { "OnView360ModeClick" } },
            { "ViewerContentWindowItemView.closeShareButtonObject", new[] { "OnCloseShareButtonClick" } },
            // (the panel's refresh of the shown window and share of the picked screen, the controller beside the view)
            { "ViewerContentWindowPanelView.refreshButton", new[] { "OnRefreshContentWindowButtonClick" } },
            { "ViewerContentWindowPanelView.browseViewShareButton", new[] { "OnBrowserViewShareButtonClick" } },
            // (another player's request for the control of my window or model: its cancel rejects it)
            { "PDSRequestWindowControlUiView.cancelBtn", new[] { "OnRejectBtnClick" } },
            { "Request3DModelControlUiView.cancelBtn", new[] { "OnRejectBtnClick" } },
            // the placed objects panel's performance info switches (its presenter's: on hides the info, off shows it)
            { "PlacedObjectsPanelView.switchShowingPerfInfoOnBtn", new[] { "OnPerformanceToggleOnClick" } },
            { "PlacedObjectsPanelView.switchShowingPerfInfoOffBtn", new[] { "OnPerformanceToggleOffClick" } },
            // the calendar's view buttons, close and multi-day row's expand and collapse; a session item's press (with the item itself),
            // a multi-day one's and the small agenda's item's
            { "AltatroCalendarController.typeTodayBtn", new[] { "OnClickOneDayView" } },
            { "AltatroCalendarController.typeThreeDayBtn", new[] { "OnClickThreeDaysView" } },
            { "AltatroCalendarController.typeWeeklyBtn", new[] { "OnClickWeeklyWorkView" } },
            { "AltatroCalendarController.typeMonthlyBtn", new[] { "OnClickMonthlyView" } },
            { "AltatroCalendarController.closeBtnVR", new[] { "OnClickCloseCalendar" } },
            { "AltatroCalendarController.multiDayExpandBtn", new[] { "OnClickMultiDaySessionExpandBtn" } },
            { "AltatroCalendarController.multiDayCollapseBtn", new[] { "OnClickMultiDaySessionCollapseBtn" } },
            { "AltatroCalendarController.sessionItem", new[] { "OnClickSession" } },
            { "AltatroCalendarController.multiDaySessionItem", new[] { "OnClickMultiDaySession" } },
            { "AltatroCalendarSmallAgendaController.itemTemplate", new[] { "OnClickSessionItem" } },
            // a calendar's day button
            { "VfbSingleCalendarDayController.button", new[] { "OnDayBtnClick" } },
            // a list's unit (a field of PrefabFields too): its own button calls the method with the unit (the small calendar's day)
            { "AltatroCalendarMonthlySmallController.listDay", new[] { "OnClickDayObject" } },
            // a session's info: join, edit and remove (the controller beside the view)
            { "VfbDynamicSessionInfoUiView.joinSessionBtn", new[] { "OnJoinSessoinBtnClick" } },
            { "VfbDynamicSessionInfoUiView.editSessionBtn", new[] { "OnEditBtnClick" } },
            { "VfbDynamicSessionInfoUiView.removeSessionBtn", new[] { "OnRemoveBtnClick" } },
            // the create-session ui's next, to the participants (the controller beside the view)
            { "VfbDynamicSessionUiView.nextBtn", new[] { "OnGoToSelectUsersUiBtnClick" } },
            // the settings pages' buttons named otherwise than their handlers: the general page's chair reminder and always shown
            // name card, the audio page's mute status (pressed muted, it unmutes), AGC and voice test, the help page's tutorial card
            { "PDSGeneralSettingsMenuView.virtualChairSafetyReminderButton", new[] { "OnFakeChairReminderPressed" } },
            { "PDSGeneralSettingsMenuView.virtualChairSafetyReminderButtonPressed", new[] { "OnFakeChairReminderPressed" } },
            { "PDSGeneralSettingsMenuView.nameplateCardAlwaysDisplayButton", new[] { "OnNameplateCardAlwaysShowPressed" } },
            { "PDSGeneralSettingsMenuView.nameplateCardAlwaysDisplayPressedButton", new[] { "OnNameplateCardAlwaysShowPressed" } },
            // (the hand tracking's and the Pod's, whose handlers are spelt OnHandTrackingressed and OnPodressed)
            { "PDSGeneralSettingsMenuView.handTrackingButton", new[] { "OnHandTrackingressed" } },
            { "PDSGeneralSettingsMenuView.handTrackingButtonPressed", new[] { "OnHandTrackingressed" } },
            { "PDSGeneralSettingsMenuView.podButton", new[] { "OnPodressed" } },
            { "PDSGeneralSettingsMenuView.podButtonPressed", new[] { "OnPodressed" } },
            { "PDSAudioSettingsMenuView.muteStatusButton", new[] { "OnEnvironmentSoundMutePressed" } },
            { "PDSAudioSettingsMenuView.unmuteStatusButton", new[] { "OnEnvironmentSoundUnmutePressed" } },
            { "PDSAudioSettingsMenuView.agc", new[] { "OnAGCToggled" } },
            { "PDSAudioSettingsMenuView.agcPressed", new[] { "OnAGCToggled" } },
            { "PDSAudioSettingsMenuView.enabledStartStopButton", new[] { "OnTestVoiceQualityButtonPressed" } },
            { "PDSHelpSettingsMenuView.firstTimeTutorialcardButton", new[] { "OnEnableFirstTimeTutorialCardPressed" } },
            // (the language page's live caption position edit)
            { "PDSLanguageSettingsMenuView.liveCaptionsEditPositionButton", new[] { "OnEditLiveCaptionPositionCardPressed" } },
            { "PDSGlobalSettingsMenuView.chinaICPLicenseTextObject", new[] { "OnChinaICPLicensePressed" } },
            // a settings page's drop-down: its button opens and closes the list
            { "PDSUGUIDropDownHelper.effectButton", new[] { "OnDropDownPressed" } },
        };

        // The buttons of a prefab that its inspector wires to the component's methods, by component type (or a base type): one button a
        // method, the object of the field that holds it (of the component or of the view or controller beside it, named after the
        // method: Holds), else the component's child named after the method without "On" (one that a view and its controller both list
        // calls each one's); a hover method ("On...HoverEnter", "Exit", or "In", "Out") on that object, or the child named without "On" and its hover
        // word, as a pointer or a hand enters or leaves it; a method that takes the hand's input, the laser's press on that object.
        public static readonly Dictionary<string, string[]> ClickedMethods = new Dictionary<string, string[]>
        {
            { "RolesAndPermissionsPanelController", new[] { "OnOptionMenuClick", "OnAssembleGroupBtnClick", "OnSeparateGroupBtnClick", "OnClearObjectBtnClick",
                "OnPlacedObjectBtnClick", "OnSearchTextFieldPress" } },
            { "CommonDialogCtrl", new[] { "OnConfirmBtnClick", "OnCancelBtnClick" } },
            // the lobby's login menu: its room ID and password fields, which open the VR keyboard
            { "LoginMenuController", new[] { "OnRoomIdTextboxClicked", "OnPasswordTextboxClicked" } },
            { "AssembleGroupPanelController", new[] { "OnSelectAllBtnClick", "OnAssembleBtnClick", "OnClearAllBtnClick", "OnDeselectBtnClick", "OnSearchTextFieldPress" } },
            { "AssembleGroupPopupDialogController", new[] { "OnConfirmBtnClick" } },
            { "ViewerPrivateTalkMenuController", new[] { "OnCancelButtonClicked", "OnHoldButtonClicked", "OnResumeButtonClicked", "OnMinimumButtonClick", "OnConfirmButtonClicked" } },
            { "InviteToJoinMenuController", new[] { "OnDenyButtonClicked" } },
            { "UserProfilePanelController", new[] { "OnSwitchBuildBtnClick", "OnChangeAvatarBtnClick", "OnZoomInAvatarBtnClick", "OnZoomOutAvatarBtnClick" } },
            { "SwitchBuildingDialogCtrl", new[] { "OnConfirmBtnClick" } },
            { "ViewerVfbTutorialPanelGeneralController", new[] { "OnConfirmButtonClick", "OnCancelButtonClick" } },
            { "VfbSingleSelectItemController", new[] { "OnItemClick" } },
            { "AltatroDashboardController", new[] { "OnClickRefresh", "OnClickAvatarIcon", "OnClickJoinSessionInputBtn" } },
            { "AltatroCalendarController", new[] { "OnClickCreateSession", "OnClickChangeDateNextBtn", "OnClickChangeDatePreBtn", "OnClickTodayBtn",
                "OnClickRefreshCalendar", "OnClickOpenMonthlyCalendarBtn", "OnClickFilterTypeDropDown", "OnClickJoinSessionInputBtn" } },
            { "AltatroCalendarMonthlySmallController", new[] { "OnClickChangeDateNextBtn", "OnClickChangeDatePreBtn" } },
            { "AltatroCalendarInputJoinSessionController", new[] { "OnClickSessionIDInput", "OnClickSessionCodeInput", "OnClickShowSessionCodeBtn",
                "OnClickHideSessionCodeBtn", "OnClickJoinSessionBtn", "OnClickCancelBtn" } },
            { "VfbDynamicSessionUiController", new[] { "OnSessionTopicInputBarClick", "OnChooseSpaceBtnClick", "OnDateBarClick",
                "OnStartTimeBtnClick", "OnEndTimeBtnClick", "OnReminderTimeBtnClick", "OnMultiDayStartDateBarClick", "OnMultiDayEndDateBarClick",
                "OnMultiDayStartTimeBtnClick", "OnMultiDayEndTimeBtnClick", "OnBackToSelectTimeBtnClick", "OnChooseVersionBtnClick", "OnDeleteBtnClick" } },
            { "VfbDynamicSessionUiView", new[] { "OnSingleDayTabClick", "OnMultiDayTabClick", "OnGenerateSessionIdCodeBtnClick", "OnAllowGuestToContainerBtnClick" } },
            { "VfbDynamicSessionDeleteUiDialog", new[] { "OnDeleteBtnClick", "OnCancelBtnClick" } },
            { "VfbDynamicSessionInfoUiController", new[] { "OnCopySessionInfoBtnClick", "OnCloseBtnClick" } },
            { "VfbDynamicSessionInfoUiView", new[] { "OnViewMoreBtnClick", "OnViewLessBtnClick" } },
            { "VfbDropDownItemListController", new[] { "OnDropDownListClick" } },
            { "VfbChooseDynamicSpaceUiController", new[] { "OnDropDownListForContainerClick" } },
            { "VfbDropDownItemView", new[] { "OnDropDownItemBtnClick" } },
            { "VfbSingleSpaceItemController", new[] { "OnSingleSpaceItemClick" } },
            { "VfbInviteParticipantPanelController", new[] { "OnCreateSessionButtonPress", "OnBackButtonPress", "OnCloseButtonPress", "OnSearchTextFieldPress",
                "OnSelectAllButtonPress" } },
            { "VfbOrgMemberItemController", new[] { "OnCheckBoxClick" } },
            { "VfbOrgMemberTagController", new[] { "OnCancelSelectBtnClick" } },
            { "PDSHelpSettingsMenuController", new[] { "OnSendLogPressed", "OnTutorialClick", "OnFaqPressed", "OnReleaseNotePressed", "OnControllerHintPressed",
                "OnGuidedTutorialPressed", "OnThirdPartyPressed", "OnPrivacyPolicyPressed", "OnViverseTermsOfUsePressed", "OnEulaPressed",
                "OnServiceAgreementPressed", "OnResetPressed", "OnViewerContactSupportClick" } },
            // the web view dialog that the help page's web pages open: its close
            { "VRMeetingWebViewDialogController", new[] { "OnCloseBtnClicked" } },
            { "UploadLogMenuController", new[] { "OnSendButtonClicked", "OnCancelSendButtonClicked", "OnStartRecordingButtonClicked", "OnStopRecordingButtonClicked",
                "OnStartPlayingVoiceLogButtonClicked", "OnStopPlayingVoiceLogButtonClicked", "OnCancelVoiceLogButtonClicked", "OnPrivacyPolicyBtnClicked", "OnFeedbackFormBtnClicked" } },
            // the legal and usage tracking canvas's disagree, continue and privacy policy texts, and the VR legal and usage tracking dialogues
            { "LoadPersonalResourceStateCanvasController", new[] { "OnDisagreeClick", "OnAppUsageDialogContinueButtonClick", "OnPrivacyPolicyTextClick",
                "OnBraribexPrivacyPolicyTextClick" } },
            { "OmniLegalDialogueController", new[] { "OnAgreeButtonClicked", "OnDisagreeButtonClicked" } },
            { "OmniUsageTrackingController", new[] { "OnAgreeToggleChanged", "OnContinueButtonClicked" } },
            // the VR confirm dialogue (a sign-out's, the survival guide's opening)
            { "CommonConfirmMessageMenuController", new[] { "OnConfirmButtonClicked", "OnCancelButtonClicked", "OnCheckBoxClicked", "OnClickHyperLink" } },
            // the mixed reality guide's explore dialog and its attach step's dialog
            { "MRExploreDialogController", new[] { "OnButtonClicked" } },
            { "MRDialogController", new[] { "OnConfirmButtonClicked" } },
            // the room's content and media: the whiteboard panel's create, the whiteboard window's close, save as a picture and clear
            // (its dialog's confirm and cancel), a PC and a screen of it in the desktop panel, the pin code dialog's access, its pin field (the keyboard again)
            { "PDSPanelWhiteboardController", new[] { "OnCreateBtnClick" } },
            { "PDSContentWindowWhiteboardController", new[] { "OnCloseBoardBtnClick", "OnSaveAsScreenshotBtnClick", "OnOpenClearCanvasDialogClick", "OnScaleBoardBtnClick" } },
            { "PDSContentWindowWhiteboardDialogController", new[] { "OnConfirmBtnClick", "OnCancelBtnClick" } },
            { "PDSContentWindowRemoteDesktopDeviceController", new[] { "OnDeviceClick" } },
            { "PDSContentWindowRemoteDesktopScreenController", new[] { "OnScreenClick" } },
            { "PDSDesktopViewerPinCodeDlgController", new[] { "OnAccessBtnClick", "OnPinCodeInputClick" } },
            // the avatar code menu's code field, which opens the VR keyboard again
            { "WaitForEnterAvatarCodeMenuController", new[] { "OnCodeInputClick" } },
            // the viewer lobby's options menu (a button an OptionsMenuButtons value, which it passes) and its selfie item, which
            // opens it, the send-log page's send, cancel, done and sending's cancel, the language page's buttons (a headset's), the
            // new lobby's height confirm, avatar creator's save and calendar's month and today buttons
            { "LoginOptionsMenuController", new[] { "OnButtonClick/5" } },
            { "ViewerSelfieController", new[] { "OnItemClick" } },
            { "SendLogCanvasController", new[] { "OnSendLogSendBtnClick", "OnSendLogCancelButtonClick", "OnSendLogDoneButtonClick", "OnCancelSendingLogButtonClick" } },
            { "LanguageSelectionStateCanvasController", new[] { "OnEnglishSelected", "OnZhTwSelected", "OnZhCNSelected", "OnFrFrSelected",
                "OnDeDeSelected", "OnJaJpSelected", "OnKoKRSelected", "OnRuRUSelected", "OnCsCzSelected", "OnDaDkSelected", "OnNlNlSelected",
                "OnFiFiSelected", "OnItItSelected", "OnNoSelected", "OnPlPlSelected", "OnEsEsSelected", "OnEsLatinoSelected", "OnSvSeSelected" } },
            { "HeightInformationMenuController", new[] { "OnConfirmButtonClicked", "OnDefaultHeightButtonClicked", "OnUnitButtonClicked" } },
            { "NewLobbyAvatarCreatorMenuController", new[] { "OnSaveBtnClick", "OnRefreshBtnClick", "OnEditNameClick" } },
            { "NewLobbyCalendarController", new[] { "OnPreviousMonthBtnPressed", "OnNextMonthBtnPressed", "OnGoBackTodayBtbPressed" } },
            // the avatar creator's name editor's check and its avatar app page's "created"
            { "NewLobbyNameEditorMenuController", new[] { "OnCheckBtnClick" } },
            { "NewLobbyAvatarAppMenuController", new[] { "OnAvatarCreatedBtnClick" } },
            // the viewer's version check overlay's download link; a list's scroll bar's up and down (the building switch's)
            { "VersionCheckCavnasController", new[] { "OnLinkClick" } },
            { "SingleContentRectScrollBarHelper", new[] { "OnScrollUpBtnClick", "OnScrollDownBtnClick" } },
            // the room's content windows: their status bars, the transform bar, the web, movie, PPT, 360 and whiteboard windows
            { "PDSStatusBarBaseController", new[] { "On05XBtnClick", "On2XBtnClick", "On4XBtnClick", "On8XBtnClick", "OnLockTransformBtnClick",
                "OnUnlockTransformBtnClick", "OnLockedBtnClick", "OnUnLockedBtnClick", "OnOpenTutorialCardBtnClick", "OnRequestControlBtnClick" } },
            { "PDSStatusBarBaseView", new[] { "On05XBtnClick", "On2XBtnClick", "On4XBtnClick", "On8XBtnClick", "OnLockTransformBtnClick",
                "OnUnLockTransformBtnClick", "OnOpenScaleMenuBtnClick", "OnCloseTransformBarBtnClick", "OnRequestControlBtnClick", "OnUnRequestControlBtnClick" } },
            { "PDSStatusBarForPdfWindowController", new[] { "OnFitScreenBtnClick", "OnFitWidthBtnClick", "OnZoomInBtnClick", "OnZoomOutBtnClick", "OnOpenPresentationWindowBtnClick" } },
            { "PDSStatusBarForPdfWindowView", new[] { "OnOpenPresentationWindowBtnClick" } },
            { "PDSStatusBarForPicWindowController", new[] { "OnZoomInBtnClick", "OnZoomOutBtnClick", "OnResetMoveAndZoomBtnClick", "OnMake360ModeBtnClick", "OnRestore360ModeBtnClick",
                "OnSetFlatBtnClick" } },
            { "PDSStatusBarForPptWindowController", new[] { "OnOpenPresentationWindowBtnClick" } },
            { "PDSStatusBarForPptWindowView", new[] { "OnOpenPresentationWindowBtnClick", "OnOpenPresentationNoteBtnClick", "OnClosePresentationNoteBtnClick" } },
            { "PDSStatusBarForVirtualDesktopController", new[] { "OnEnableAudioBtnClick", "OnDisableAudioBtnClick" } },
            { "PDSContentWindowMovMenuController", new[] { "OnReloadBtnClicked" } },
            { "PDSContentWindowPptMenuController", new[] { "OnReloadBtnClicked" } },
            // the web window's status bar's zoom (its menu view, on a part of its own, takes PressedMethods lines)
            { "PDSContentWindowWebPageMenuController", new[] { "OnZoomInBtnClicked", "OnZoomOutBtnClicked", "OnWebViewStreamingModeClicked" } },
            { "PDSContentWindowWebPageActiveWebViewHandler", new[] { "OnMoveleftBtnClicked", "OnMoveRightBtnClicked" } },
            { "PDSContentWebpageBookmarksController", new[] { "OnHitBtnClicked", "OnShowHideBookmarkMenuClicked" } },
            { "Control360PanelView", new[] { "OnOpenPlayModeMenuBtnClick", "OnClosePlayModeMenuBtnClick" } },
            { "Control360PanelController", new[] { "OnExitClicked", "OnPlayModeNormalBtnClick", "OnPlayModeUpDownBtnClick", "OnPlayModeLeftRightBtnClick" } },
            // a flat picture's unlock and unflat
            { "PdsFlatUiContentWindowPicController", new[] { "OnUnlockBtnClick", "OnUnFlatBtnClick" } },
            // a picture shown on the 360 sphere: its bar's exit, publish and unpublish
            { "PDS360ImageSphereObjController", new[] { "OnExit360ModeBtnClick", "OnPublishBtnClick", "OnUnPublishBtnClick" } },
            // a window's transform manipulator: its handles, each dragged from the laser's press on it
            { "PDSTransformManipulater", new[] { "OnMoveFrontXYPlaneBtnPressDown", "OnMoveBackXYPlaneBtnPressDown", "OnMoveRightYZPlaneBtnPressDown",
                "OnMoveLeftYZPlaneBtnPressDown", "OnMoveUpperZXPlaneBtnPressDown", "OnMoveBottomZXPlaneBtnPressDown", "OnRotateXBtnPressDown",
                "OnRotateYBtnPressDown", "OnRotateZBtnPressDown", "OnScaleBtnPressDown" } },
            // the room's notes and captures, the speech to text notes and the model's adjusters
            // a note's edit and upload (as a text file of the account)
            { "PDSNewAnnotationMenuController", new[] { "OnEditBtnClick", "OnUploadBtnClick" } },
            // a placed model's auto-rotate switch
            { "ModelControl", new[] { "OnToggleAutoRot" } },
            // the room's panels and tools: placed objects, saved contents, the virtual desktop, host control, the sync menu's centre
            // (another player's request for the control of my window or my model: its accept; the viewer's content window panel: its
            // arrows, minimize, unshare and hint close)
            { "PDSRequestWindowControlUiController", new[] { "OnAcceptBtnClick" } },
            { "Request3DModelControlUiController", new[] { "OnAcceptBtnClick" } },
            { "ViewerContentWindowPanelController", new[] { "OnRightArrowButtonClick", "OnLeftArrowButtonClick", "OnMinimizeButtonClick", "OnUnshareButtonClick",
                "OnHintViewCloseButtonClick" } },
            // the file browser's upload hint: open the web page, close
            { "PDSPanelFileBrowserHintController", new[] { "OnHintTextClick", "OnCloseHintBtnClick" } },
            // the settings' language page: the keyboard's Zhuyin and Pinyin switches, the headset's own language settings
            { "PDSLanguageSettingsMenuController", new[] { "OnKeyboardZhuyinPressed", "OnKeyboardPinyinPressed", "OnDeviceLanguageSettingButtonPress" } },
            // the room's places: the minimap, the portals, the bulletin and the signage
            { "SpaceSignageController", new[] { "OnClickSpaceSignageBtn" } },
            // the address book panel: its close and back buttons, the contact list's tabs, sort button and request lists, the chat
            // list's create group (the buttons that a list's view holds under the view, which is made after its controller), the AI
            // chat panel's input box and the voice command chat's close
            { "PDSPanelAddressBookController", new[] { "OnCloseButtonPress", "OnAddFriendBackButtonPress", "OnNewGroupChatBackButtonPress" } },
            { "AddressBookChatAgreementController", new[] { "OnAgreeBtnClick" } },
            { "AddressBookContactListView", new[] { "OnFriendListTabPress", "OnTagTabPress", "OnRequestTabPress", "OnStatusOptionsButtonPress",
                "OnRequestTabHoverIn", "OnRequestTabHoverOut" } },
            { "AddressBookContactListController", new[] { "OnReceiveRequestCollapsePress", "OnSentRequestCollapsePress",
                "OnReceivedRequestToggleValueChanged", "OnSentRequestToggleValueChanged" } },
            { "AddressBookChatListView", new[] { "OnCreateGroupPress" } },
            { "AIChatPanelController", new[] { "OnInputEditBoxClick" } },
            { "ChatUIPCViewerController", new[] { "OnClickCloseChatUIButton" } },
            // the settings menus and the viewer's settings panel
            // (a page's switch and its pressed twin each toggle it; the help page's web pages, legal texts and reset)
            { "PDSGeneralSettingsMenuController", new[] { "OnNotificationPressed", "OnFriendRequestReceivedNotificationPressed",
                "OnFriendRequestAcceptedNotificationPressed", "OnNewChatMsgNotificationPressed", "OnMeetingStartedNotificationPressed",
                "OnParticipantActivityNotificationPressed", "OnAlwaysAskStaySigninPressed", "OnAlwaysAskWhenLeaveMeetingPressed",
                "OnAlwaysAskWhenQuittingAppPressed", "OnAlwaysAskVersionCheckPressed", "OnAlwaysAskWhenClearWhiteboardCanvasPressed",
                "OnAlwaysAskWhenDeleteWhiteboardPressed", "OnAskTurnOnLiveCaptionsWhenSwitchSpacePressed", "OnTransitionAnimationPressed",
                "OnAutoClosePortalsPressed", "OnAutoLockRemoveVisitorsPressed", "OnResumeBackToViversePressed", "OnUiAlwaysOnPressed",
                "OnDynamicFrameRatePressed", "OnNameplateCardAutoPressed", "OnNameplateCardAlwaysHidePressed", "OnUpdateVersionButtonPressed" } },
            { "PDSPrivacySettingsMenuController", new[] { "OnDoNotDisturbPressed", "OnAllowPrivateTalkPressed", "OnLocationAllowPressed",
                "OnLocationNeverPressed", "OnAgoraProxyPressed", "OnSafeZonePressed", "OnSafeZoneSizePersonalPressed", "OnSafeZoneSizeSocialPressed",
                "OnSafeZoneMutePressed", "OnSafeZoneNameplateCardPressed", "OnEncryptWhileSharingPressed", "OnGlobalSearchPressed",
                "OnShowOnlineStatusPressed", "OnShowVRLocationPressed", "OnAllowFriendSeeMyFriendPressed", "OnApplicationUsageTrackingPressed" } },
            { "PDSAudioSettingsMenuController", new[] { "OnNoiseCancellingPressed" } },
            { "PDSAboutSettingsMenuController", new[] { "OnPrivacyPolicyPressed", "OnRegulatoryInfoPressed", "OnThirdPartyPressed", "OnViverseTermsOfUsePressed" } },
            { "PDSGlobalSettingsMenuController", new[] { "OnDeviceSettingsButtonPressed" } },
            // the viewer room canvas's buttons and hovers, its settings panel (a tab a category, its dialog's confirm and cancel), its help page
            { "OnlineRoomStateCanvasController", new[] { "OnSettingsButtonClick", "OnCameraButtonClick", "OnStandSitButtonClick", "OnAgendaButtonClick",
                "OnContainerButtonClick", "OnContentWindowIconClick", "OnEnterExitDressingRoomButtonClick", "OnGroupTeleportButtonClick/2",
                "OnMinimizeUnshareButtonClick", "OnActionTutorialCancelBtnClicked", "OnCommonAgendaClick", "OnCommonUserProfileClick",
                "OnOpenSelfPersonalSpaceUiClick", "OnCloseSelfPersonalSpaceUiClick", "OnSwitchCameraButtonHoverEnter", "OnSwitchCameraButtonHoverExit",
                "OnSendLogButtonHoverEnter", "OnSendLogButtonHoverExit", "OnStandSitButtonHoverEnter", "OnStandSitButtonHoverExit",
                "OnActionTutorialButtonHoverEnter", "OnActionTutorialButtonHoverExit", "OnAgendaButtonHoverEnter", "OnAgendaButtonHoverExit",
                "OnContainerButtonHoverEnter", "OnContainerButtonHoverExit", "OnDressingRoomButtonHoverEnter", "OnDressingRoomButtonHoverExit",
                "OnGroupTeleportButtonHoverEnter", "OnGroupTeleportButtonHoverExit", "OnSettingsButtonHoverEnter", "OnSettingsButtonHoverExit" } },
            { "ViewerSettingsPanelController", new[] { "OnCategoryClick/5", "OnCommonConfirmButtonClick", "OnCommonCancelButtonClick", "OnVersionWarningButtonClick" } },
            { "ViewerSettingsHelpPageController", new[] { "OnFAQClick", "OnContactUsClick", "OnUserGuideClick", "OnSendLogButtonClick", "OnThirdInfoClick",
                "OnPrivacyPolicyClick", "OnServiceAgreementClick", "OnResetButtonClick" } },
            // the viewer's canvases: the control bar's hovers, the private talk list, the lobby's login, settings and avatar canvases
            // (the lobby login canvas's modes: the code view's close, the agenda, the agenda with the special rooms, the special rooms, their switch)
            { "WaitLoginStateLoginCanvasController", new[] { "OnPcCloseCodeViewUiButtonClick", "OnSwitchToAgendaModeButtonClick",
                "OnSwitchToAgendaAndSpecialRoomModeButtonClick", "OnSwitchToSpecialRoomModeButtonClick", "OnToggleSwitchAgendaSpecialRoomModeButtonClick" } },
            // (the lobby settings canvas's send log, clear dialogs, terms of use and back)
            { "WaitLoginStateCanvasController", new[] { "OnSendLogUIBtnClick" } },
            { "WaitLoginStateSettingCanvasController", new[] { "OnClearDialogsButtonClick", "OnServiceAgreementTextClick", "OnSettingUiBackButtonClick" } },
            // (the message dialog's overlay behind it, whose click cancels it)
            { "CommonMessageDlgCanvasController", new[] { "OnBlackCanvasClick" } },
            // (a control bar button's hint text shows while the pointer is on it)
            { "ViewerInRoomControlBarController", new[] {
                "OnSelfProfileButtonHoverEnter", "OnSelfProfileButtonHoverExit", "OnInRoomUsersButtonHoverEnter",
                "OnInRoomUsersButtonHoverExit", "OnPerspectiveSwitchButtonHoverEnter", "OnPerspectiveSwitchButtonHoverExit",
                "OnMapButtonHoverEnter", "OnMapButtonHoverExit", "OnCalendarButtonHoverEnter", "OnCalendarButtonHoverExit",
                "OnContentWindowButtonHoverEnter", "OnContentWindowButtonHoverExit", "OnTextChatButtonHoverEnter",
                "OnTextChatButtonHoverExit", "OnMuteButtonHoverEnter", "OnMuteButtonHoverExit", "OnReactStandButtonHoverEnter",
                "OnReactStandButtonHoverExit", "OnReactSitButtonHoverEnter", "OnReactSitButtonHoverExit", "OnReactToggleHoverEnter",
                "OnReactToggleHoverExit", "OnToolsToggleHoverEnter", "OnToolsToggleHoverExit", "OnSettingButtonHoverEnter",
                "OnSettingButtonHoverExit", "OnFileBrowserButtonHoverEnter", "OnFileBrowserButtonHoverExit", "OnWebViewButtonHoverEnter",
                "OnWebViewButtonHoverExit", "OnRemoteDesktopButtonHoverEnter", "OnRemoteDesktopButtonHoverExit",
                "OnSharedItemButtonHoverEnter", "OnSharedItemButtonHoverExit", "OnLiveCaptionButtonHoverEnter",
                "OnLiveCaptionButtonHoverExit", "OnQuitButtonHoverEnter", "OnQuitButtonHoverExit" } },
            // the sign-in screens, the legal pages, the profile panel, the keyboards, the height and posture menus, the roles panel
            { "ENKeyboardController", new[] { "OnCaplocksBtnClicked", "OnSymbolBtnClicked", "OnUmlautBtnClicked" } },
            { "SymbolsKeyboardController", new[] { "OnGoBackBtnClicked" } },
            { "UmlautKeyboardController", new[] { "OnCaplocksBtnClicked", "OnGoBackBtnClicked" } },
            { "CHTKeyboardController", new[] { "OnSymbolBtnClicked", "OnUmlautBtnClicked" } },
            { "CHSKeyboardController", new[] { "OnCaplocksBtnClicked", "OnSymbolBtnClicked", "OnUmlautBtnClicked" } },
            { "ViewerCanvasKeyboardController", new[] { "OnCaplocksBtnClicked" } },
            // (every keyboard's back key)
            { "MultiLanguageKeyboardBaseController", new[] { "OnBackEnter" } },
            // (the Chinese keyboards' candidate bar: a candidate's button types it)
            { "SelectTextBoxController", new[] { "OnSelectTextClicked/11" } },
            { "VirtualDesktopKeyboardControl", new[] { "OnKeyBoardBtnClicked" } },
            { "ViverseHomeDialog", new[] { "OnCheckBoxClicked", "OnClickURL" } },
            // (the posture menu, which a headset's coming back asks once the heights are measured: stand or sit)
            { "PostureMenuController", new[] { "OnStandButtonClicked", "OnSitButtonClicked" } },
            // the dashboard, the send-log canvas, the survival guide, the building switch and the public spaces
            { "SwitchBuildingPanelController", new[] { "OnRefreshBtnClick", "OnOpenSelectOrgBtnClick" } },
            { "VfbNewSelectContainerUiController", new[] { "OnRefreshBtnClick", "OnSettingsBtnClick", "OnSelectOrgConfirmClick" } },
            // the create-session ui's date bar calendar: the next and previous month
            { "VfbCalendarController", new[] { "OnNextMonthBtnClick", "OnPrevMonthBtnClick" } },
            // the new lobby's office list: its edit and delete, an office's own button
            { "NewLobbyOfficeListController", new[] { "OnEditButtonClicked", "OnDeleteButtonClicked" } },
            { "OfficeItemController", new[] { "OnOfficeClicked" } },
        };

        // The hit targets that a prefab's inspector wires to a method on a hand's hover or the laser's press, by "ComponentType.fieldName"
        // (the field's object): each event of the object's interactable and the method of the component (or of one beside it) that it
        // calls (an event and a method each). The sync menu's wedges open as the first hand's laser enters a wedge and close as the
        // last leaves the wedge's expansion area; the 360 panel stays as a hand hovers on it, the 360 picture's bar while a hand is on
        // it; the laser's press on the 360 video's sphere hides the panel; a hand on a web page window's (curved) screen moves its
        // cursor there and takes the trigger's clicks (the cursor presenter beside it shows the hand's cursor); the calibration menu
        // counts the hands on its buttons (its trigger measures no height while one is on a button). On a 2D view the event is its
        // pointer's (PointerEnter, PointerExit), whose event trigger hands the method the event's data.
        public static readonly Dictionary<string, string[]> HoveredMethods = new Dictionary<string, string[]>
        {
            { "PDS360ImageSphereObjController.barMesh", new[] { "firstHandHoverEnterEvents", "OnFirstHandHoverEnterBar", "lastHandHoverExitEvents", "OnLastHandHoverExitBar" } },
            { "PDSWedgeHandler.leftWedgeCollider", new[] { "firstHandHoverEnterEvents", "OpenLeftExpansionArea" } },
            { "PDSWedgeHandler.rightWedgeCollider", new[] { "firstHandHoverEnterEvents", "OpenRightExpansionArea" } },
            { "PDSWedgeHandler.leftExpansionHitTarget", new[] { "lastHandHoverExitEvents", "CloseLeftExpansionArea" } },
            { "PDSWedgeHandler.rightExpansionHitTarget", new[] { "lastHandHoverExitEvents", "CloseRightExpansionArea" } },
            { "Control360PanelController.panelObj", new[] { "everySingleHandHoverStayEvents", "OnHoverPanel" } },
            { "Control360PanelController.sphereObj", new[] { "buttonPressDownEvents", "OnVRSystemSphereClicked" } },
            { "WebViewActionsController.meshCollider", new[] { "everySingleHandHoverEnterEvents", "OnScreenEverySingleHoverEnter", "everySingleHandHoverEnterEvents",
                "OnEverySingleHandHoverEnterSpecial", "everySingleHandHoverStayEvents", "OnCursorMove", "everySingleHandHoverExitEvents", "OnScreenEverySingleHoverExit",
                "lastHandHoverExitEvents", "OnLastHandHoverExitForFakeCursor" } },
            { "CalibrationMenuView.skipButton", new[] { "firstHandHoverEnterEvents", "OnButtonHoverEnter", "lastHandHoverExitEvents", "OnButtonHoverExit" } },
            { "CalibrationMenuView.cancelButton", new[] { "firstHandHoverEnterEvents", "OnButtonHoverEnter", "lastHandHoverExitEvents", "OnButtonHoverExit" } },
            // the user status wedge: a hand on its button or on its status menu keeps the menu open, the last leaving both closes it
            { "PDSWedgeHandler.userStatusWedgeButton", new[] { "firstHandHoverEnterEvents", "PDSUserStatusFunction.OnFirstHandHoverEnterButton",
                "lastHandHoverExitEvents", "PDSUserStatusFunction.OnLastHandHoverExitButton" } },
            { "PDSUserStatusFunction.statusMenuRoot", new[] { "firstHandHoverEnterEvents", "OnFirstHandHoverEnterMenu", "lastHandHoverExitEvents", "OnLastHandHoverExitMenu" } },
            // the viewer's view of the room (its avatar move controller's image): the pointer on it lets the mouse act on the room's objects
            { "NoneVRAvatarMoveController.imageRectTrans", new[] { "PointerEnter", "OnPointerEnter", "PointerExit", "OnPointerExit" } },
            // the settings' audio page: the pointer's release of its environment sound slider saves the volume
            { "PDSAudioSettingsMenuController.environmentSoundVolumeSlider", new[] { "PointerUp", "OnSliderValueStopChange" } },
            // the virtual desktop window's screen: a hand on it moves the PC's mouse there, its trigger takes the mouse and clicks
            { "VirtualDesktopMouseControl.targetCollider", new[] { "buttonPressDownEvents", "OnTriggerPressDown", "buttonPressEvents", "OnTriggerPressed",
                "buttonPressUpEvents", "OnTriggerPresseUp", "everySingleHandHoverEnterEvents", "OnLaserPointerEnter", "everySingleHandHoverStayEvents",
                "OnLaserPointerStay", "everySingleHandHoverExitEvents", "OnLaserPointerLeave" } },
            // a note's background: each hand on it shows the published note's buttons (and moves the dragging cursor), the last leaving hides them a while later
            { "NORVATECNewAnnotationMenuView.backgroundGo", new[] { "everySingleHandHoverEnterEvents", "OnSingleHandHoverEnter", "everySingleHandHoverStayEvents",
                "OnSingleHandHoverStay", "everySingleHandHoverStayEvents", "OnSingleHandHoverStayForDraggingCursor", "everySingleHandHoverExitEvents", "OnSingleHandHoverExit" } },
        };

        // The input page's switches: a setting's button and its pressed twin each toggle it through the page's handler (the hand
        // tracking's handler is OnHandTrackingressed); the settings menu's page tabs.
        static PrefabTemplates()
        {
            // Each entry is "setting/handler". "handTracking/OnHandTrackingressed" gives the keys
            // "PDSInputSettingsMenuView.handTrackingButton" and
            // "PDSInputSettingsMenuView.handTrackingButtonPressed".
            foreach (string setting in new[] { "alwaysAskWhenDetectDifferentHeight/OnAlwaysAskWhenDetectDifferentHeightPressed",
                "facialTracking/OnFacialTrackingPressed", "handTracking/OnHandTrackingressed" })
            {
                string field = "PDSInputSettingsMenuView." + setting.Split('/')[0] + "Button";
                // The chained assignment gives both keys one shared array and overwrites an
                // existing entry. Static field initializers all run before this body, so the
                // tables declared below, AssetValues included, already exist.
                PressedMethods[field] = PressedMethods[field + "Pressed"] = new[] { setting.Split('/')[1] };
            }
            // the settings menu's page tabs, each opening its page
            foreach (string page in new[] { "Privacy", "General", "Input", "Language", "Audio", "Help", "About" })
            {
                // "Privacy" gives the key "PDSGlobalSettingsMenuController.privacySettingsButton"
                // with the handler "OnPrivacySettingPressed".
                PressedMethods["PDSGlobalSettingsMenuController." + page.ToLower() + "SettingsButton"] = new[] { "On" + page + "SettingPressed" };
            }
            // a flat window shows its buttons and manipulator as a hand enters it or one of its buttons, and hides them a while after the last leaves
            foreach (string part in new[] { "hoverCollider/", "unflatBtn/OnBtn", "lockBtn/OnBtn", "removeBtn/OnBtn", "unlockBtn/OnBtn" })
                HoveredMethods["PdsFlatUiContentWindowBaseView." + part.Split('/')[0]] = new[] { "firstHandHoverEnterEvents", "OnFirstHandHover" + part.Split('/')[1] + "Enter",
                    "lastHandHoverExitEvents", "OnLastHandHover" + part.Split('/')[1] + "Exit" };
            // the viewer's room canvases: their avatar move controller's joystick background is off until a phone's joystick moves
            foreach (string canvas in new[] { "OnlineRoomStateCanvas", "MobileOnlineRoomStateCanvas" })
                AssetValues["UIPrefab." + canvas] = template => ((UnityEngine.UI.Image)typeof(NoneVR.NoneVRAvatarMoveController).GetField("joyStickBackgroundImage",
                    BindingFlags.Instance | BindingFlags.NonPublic).GetValue(template.GetComponentInChildren<NoneVR.NoneVRAvatarMoveController>(true))).enabled = false;
        }

        // The GameObject fields named without "prefab" that hold a prefab asset of their own, not an object inside the prefab.
        private static readonly HashSet<string> PrefabAssetFields = new HashSet<string>
        {
            "AssistantManager.inworldAssistant", "AssistantUIController.voiceCommandChatUIViewerPC", "InworldAssistantController.voiceCommandCharacterObj",
        };

        // The values that a prefab asset's components hold, by prefab key: the voice command's Inworld character holds its greeting
        // trigger (InworldAssistantController's GREETING_TRIGGER), which the assistant sends it first; the roles panel's user row
        // holds its host buttons (the more button and its menu) inside btnRoot, which the row hides from a participant, and its menu's
        // buttons inside controlDialogRoot, which the more button shows and hides; the placed objects panel's rows sit inside their
        // list's group (panelListGroup_Public, _Private), which the panel hides when the list is empty; the sync menu's wedges that the language tables
        // name no key for hold their labels' text; the space signage takes pictures and videos, and holds the ID that its editor gave
        // it (which names it to the backend); a transform manipulator's move planes sit off its centre, each on its own side (the
        // side its normal points to); the virtual desktop window's screen holds a second hit target, of the grip, which right-clicks
        // on the PC. By a component's type (in each prefab holding it, set after its buttons): the
        // viewer lobby's options menu holds a label in each button, which names its option (OptionsMenuButtons) by a text of the
        // language tables; the small month calendar holds its own month title (the calendar device's root holds the calendar's).
        private static readonly Dictionary<string, Action<GameObject>> AssetValues = new Dictionary<string, Action<GameObject>>
        {
            { "InworldAssistantController.voiceCommandCharacterObj", character => character.GetComponent<Inworld.InworldCharacter>().Data.triggers.Add("request_greet") },
            { "RolesAndPermissionsPanelController.userItemPrefab", row =>
                {
                    // Every transform, inactive ones included, is gathered once before any move,
                    // and each name is looked up in that list. First throws when a name is
                    // missing, so the filled row must hold every object named here. The first two
                    // entries move the more button and the menu's root into btnRoot; the rest move
                    // the menu's buttons into that root.
                    Transform[] parts = row.GetComponentsInChildren<Transform>(true);
                    foreach (string button in new[] { "btnRoot/moreBtn", "btnRoot/controlDialogRoot", "controlDialogRoot/openDialogBtn",
                        "controlDialogRoot/assignCoOwnerBtn", "controlDialogRoot/removeCoOwnerBtn", "controlDialogRoot/kickUserBtn" })
                        parts.First(part => part.name == button.Split('/')[1]).SetParent(parts.First(part => part.name == button.Split('/')[0]), false);
                } },
            { "PlacedObjectsPanelDevice.placedObjectsPanelPrefab", panel =>
                {
                    // Find returns null for a missing list or group, and SetParent then throws, so
                    // both must be direct children of the root after filling. false keeps local
                    // values.
                    foreach (string list in new[] { "Public", "Private" })
                        panel.transform.Find("placedObjectPanelListUnits_" + list).SetParent(panel.transform.Find("panelListGroup_" + list), false);
                } },
            { "PDSSyncMenuPocDevice.syncMenuPrefab", menu =>
                {
                    // Only the first "panelLabel" or "toolLabel" text under the wedge's child,
                    // inactive ones included, is set, and it takes that child's own name ("Web").
                    foreach (string wedge in new[] { "Web", "Whiteboard", "Comment" })
                        menu.transform.Find(wedge).GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).First(label => label.name == "panelLabel" || label.name == "toolLabel").text = wedge;
                } },
            { "DevicePrefabs.spaceSignageDevice", device =>
                {
                    // Set by reflection, replacing whatever the filling left in the private field.
                    typeof(SpaceSignage.SpaceSignageController).GetField("listFileCategory", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(
                        device.GetComponent<SpaceSignage.SpaceSignageController>(), new List<SpaceSignage.FileCategory> { SpaceSignage.FileCategory.Image, SpaceSignage.FileCategory.Video });
                    // The ID goes on the first PeresistentUniqueID under the device, inactive ones
                    // included.
                    typeof(SpaceSignage.PeresistentUniqueID).GetField("id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(
                        device.GetComponentInChildren<SpaceSignage.PeresistentUniqueID>(true), "spaceSignage");
                } },
            { "PDSStackUiPrefabs.pdsTransformManipulater", manipulator =>
                {
                    // Indexed by the enum's integer values, so MovePlane must run from 0 to 5 in
                    // this side order; a value past 5 throws. The plane of value 2 sits at
                    // Vector3.right * 0.1 = (0.1, 0, 0), on its child named after the value.
                    Vector3[] sides = { Vector3.forward, Vector3.back, Vector3.right, Vector3.left, Vector3.up, Vector3.down };
                    foreach (PDS.UI.MovePlane plane in Enum.GetValues(typeof(PDS.UI.MovePlane)))
                        manipulator.transform.Find(plane.ToString()).localPosition = sides[(int)plane] * 0.1f;
                } },
            { "PDSStackUiPrefabs.pdsStackUiCntWinVirtualDesktopTemplate", window =>
                {
                    // The screen is the object of the private targetCollider, read from the filled
                    // template.
                    var mouse = window.GetComponentInChildren<VirtualDesktopMouseControl>(true);
                    var screen = (Collider)typeof(VirtualDesktopMouseControl).GetField("targetCollider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mouse);
                    // A second interactable is added and passed to HitTarget as onto. Without
                    // onto, HitTarget would reuse the object's first interactable, which already
                    // carries the hover and trigger listeners.
                    var grip = screen.gameObject.AddComponent<CommonComponent.HoverInteractable>();
                    grip.leftInfo.useGrip = grip.rightInfo.useGrip = true;
                    // The grip's press down and press up call the mouse's grip handlers.
                    HitTarget(screen.gameObject, nameof(grip.buttonPressDownEvents), mouse, nameof(mouse.OnGripPressDown), grip);
                    HitTarget(screen.gameObject, nameof(grip.buttonPressUpEvents), mouse, nameof(mouse.OnGripPresseUp), grip);
                } },
            // (the viewer settings' audio page: its microphone drop-down's change picks the microphone)
            { "ViewerSettingsAudioPageController", page => UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(page.GetComponentInChildren<TMPro.TMP_Dropdown>(true).onValueChanged,
                page.GetComponent<NoneVR.UICanvas.ViewerSettingsAudioPageController>().OnMicDropDownChange) },
            { "LoginOptionsMenuController", menu =>
                {
                    var options = menu.GetComponent<NoneVR.LoginOptionsMenuController>();
                    // Five keys, as many as the buttons of the "OnButtonClick/5" entry.
                    string[] keys = { "STRING_MessageMenu_Btn_Close", "STRING_SettingsMenu_General_Avatar", "STRING_SettingsMenu_Title",
                        "STRING_MessageMenu_Btn_SignOut", "STRING_Viewer_SettingMenu_Btn_SendLog" };
                    typeof(NoneVR.LoginOptionsMenuController).GetField("buttonTextKeys", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(options, keys);
                    // Every direct child of the parts holder gets a "label" child with a text. Any
                    // other child there would get one too and lengthen the array.
                    typeof(NoneVR.LoginOptionsMenuController).GetField("buttonTexts", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(options,
                        PartsHolder(options).Cast<Transform>().Select(button => Child(button, "label").AddComponent<TMPro.TextMeshProUGUI>()).ToArray());
                    // Called once, so the labels hold their texts without waiting for a language
                    // change.
                    options.OnLanguageChange();
                } },
            { "AltatroCalendarMonthlySmallController", small => Child(small.transform, "yearMonth").AddComponent<TMPro.TextMeshProUGUI>() },
            // the private talk menu's accept, hold and resume buttons, each inside the root of the status that offers it (statusRoots)
            { "ViewerPrivateTalkMenuController", menu =>
                {
                    // Each button was made as a direct child named after its handler minus "On"
                    // ("OnConfirmButtonClicked" gives "ConfirmButtonClicked"). Find throws through
                    // a null if it is not there. It moves into the status root of the same name
                    // that statusRoots uses: whichever comes first makes that root, and the other
                    // reuses it.
                    foreach (string button in new[] { "ReceivedInvite/ConfirmButtonClicked", "StartPrivateTalk/HoldButtonClicked", "HoldPrivateTalk/ResumeButtonClicked" })
                        menu.transform.Find(button.Split('/')[1]).SetParent(Child(menu.transform, button.Split('/')[0]).transform, false);
                } },
        };

        // The root objects of dialogs, by "ComponentType.fieldName" (the type declaring the field): the object that the component's
        // code shows and hides as a whole, which holds the component's other parts and its buttons (PressedMethods, ClickedMethods,
        // ValueUnits; of a list of dialogs, its dialog holds them). Only these: an object of such a name is often shared by several
        // components of a template (the lobby canvas's, the agenda's and the room canvas's uiRoot), whose parts it would hide with any
        // one of them; the viewer lobby's options menu sits on its own object.
        private static readonly HashSet<string> RootObjectFields = new HashSet<string>
        {
            "CommonMessageDlgCanvasController.UIRoot", "ViewerVfbTutorialPanelGeneralController.uiRoot", "CommonDialogCtrl.dialogRoot",
            "LoginOptionsMenuController.uiRoot", "IndividualLockStateCtrl.dialogRoot", "PDSContentWindowWhiteboardDialogController.dialogs",
        };

        // The objects inside a prefab that it holds hidden until the code shows them (by the type declaring the field or the component's own;
        // a list field: each of its objects; a component field: its object).
        private static readonly HashSet<string> HiddenObjectFields = new HashSet<string>
        {
            "PDSUiStackObjView.blocker", "PDSContentWindowWhiteboardDialogController.blocker", "PDSContentWindowWhiteboardDialogController.dialogs",
            "PDSDesktopViewerMultiDevicesController.remoteDesktopScreensPanel", "PDSDesktopViewerMultiDevicesController.pinCodeDlgObj",
            "OnlineRoomStateCanvasController.SendLogUI", "OnlineRoomStateCanvasController.actionTutorialUI",
            "PDSContentWindowVirtualDesktopMenuController.remoteDesktopDisconnectDialog",
            "VersionCheckCavnasController.uiRootObject",
            "LoadPersonalResourceStateCanvasView.altatroBusinessLegalUiRoot", "LoadPersonalResourceStateCanvasView.appUsageUiRoot",
            "ViewerVfbTutorialPanelGeneralController.uiRoot", "CommonMessageDlgCanvasController.UIRoot",
            // the calendar's small month calendar, which its month button opens
            "AltatroCalendarController.smallMonthlyCalendarController",
            // the sync menu's wedges: a panel's or a tool's selected board and prohibited mark
            "PDSIPanelButtonMenuView.selectedBoard", "PDSIPanelButtonMenuView.prohibitedMark",
            "PDSIToolButtonMenuView.selectedBoard", "PDSIToolButtonMenuView.prohibitedMark",
            // the sync menu's expansion areas, shown as their wedge opens, and its user status menu, which the status wedge's button opens
            "PDSWedgeHandler.leftExpansionHitTarget", "PDSWedgeHandler.rightExpansionHitTarget", "PDSUserStatusFunction.statusMenuRoot",
            // the viewer's mute lock, shown as a lock arrives, and the lobby's options menu, which the selfie's button opens
            "ViewerInRoomControlBarView.lockMicIconObject", "LoginOptionsMenuController.uiRoot",
            // the address book contact list's sort menu, which its options button opens, and the address book's dialogs
            "AddressBookContactListView.statusOptionsMenu", "AddressBookDialogManager.addressBookWaitDialogController",
            "AddressBookDialogManager.addressBookWaitDialogControllerNoButton", "AddressBookDialogManager.addressBookEditChatNameDialogController",
            "AddressBookDialogManager.addressBookChatPrivateTalkDialogController",
            // the create-session ui's calendar, shown by its date bars
            "VfbDynamicSessionUiView.calendarRoot",
            // its space list's item, which the view clones for each space
            "VfbChooseDynamicSpaceUiView.spaceItemTemplate",
            // the viewer settings panel, which the room canvas's settings button opens, and its dialog, shown as a page asks (a reset)
            "ViewerSettingsPanelController.uiRoot", "ViewerSettingsPanelView.commonDialogObject",
            // the viewer's message dialog for a phone held upright, which the code shows in place of the other only there
            "DesktopViewer2DMenuController.mobilePortraitCommonMsgDlgController",
        };

        /// <summary>
        /// A cached template is returned as it is, so the component list of a later call with the
        /// same key is ignored. A destroyed template (null by Unity's equality) is rebuilt.
        /// </summary>
        public static GameObject Get(string prefabKey, params string[] componentTypeNames)
        {
            GameObject template;
            if (templates.TryGetValue(prefabKey, out template) && template != null)
            {
                return template;
            }

            template = Create(prefabKey, componentTypeNames);
            // Cached only after Create returns. Nested templates built while filling are cached
            // first.
            templates[prefabKey] = template;
            return template;
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, but the cache is emptied at once, so the
        /// next Get builds afresh. The templates root and the type table stay.
        /// </summary>
        public static void Clear()
        {
            foreach (KeyValuePair<string, GameObject> pair in templates)
            {
                if (pair.Value != null)
                {
                    UnityEngine.Object.Destroy(pair.Value);
                }
            }
            templates.Clear();
        }

        private static GameObject Create(string prefabKey, string[] componentTypeNames)
        {
            // A destroyed root is remade. Its inactive state keeps every template's components
            // from running (no Awake or OnEnable). A template's own active flag stays on, so an
            // instance made outside the root is active.
            if (templatesRoot == null)
            {
                templatesRoot = new GameObject("PrefabTemplates");
                templatesRoot.SetActive(false);
                // Keeps the templates across scene loads.
                UnityEngine.Object.DontDestroyOnLoad(templatesRoot);
            }

            // The object takes the part after the last dot: "PDSSyncMenuPocDevice.syncMenuPrefab"
            // gives "syncMenuPrefab". A key without a dot names it in full.
            string prefabName = prefabKey;
            int dot = prefabKey.LastIndexOf('.');
            if (dot >= 0)
            {
                prefabName = prefabKey.Substring(dot + 1);
            }

            GameObject template = new GameObject(prefabName);
            template.transform.SetParent(templatesRoot.transform, false);

            if (componentTypeNames != null)
            {
                for (int i = 0; i < componentTypeNames.Length; i++)
                {
                    // "Child/Type" puts the component on the template's child of that name, "Child/Grandchild/Type" deeper.
                    string[] path = componentTypeNames[i].Split('/');
                    // Only the last segment is the type. Type names contain dots, not slashes, so
                    // "UnityEngine.RectTransform" stays whole.
                    Type componentType = FindComponentType(path[path.Length - 1]);
                    if (componentType == null)
                    {
                        // An unknown type is logged and skipped; the rest of the list still
                        // builds.
                        Debug.LogWarning("[PrefabTemplates] " + prefabName + ": no component type " + componentTypeNames[i]);
                        continue;
                    }
                    GameObject holder = template;
                    for (int level = 0; level < path.Length - 1; level++)
                    {
                        // Intermediate children are found or made, so several entries under one
                        // child share it.
                        holder = Child(holder.transform, path[level]);
                    }
                    // One component of each type per object. Listing "RectTransform" first turns
                    // the template root into a UI object before its children are made, so Child
                    // makes them RectTransforms too and IsUI treats the template as 2D.
                    if (holder.GetComponent(componentType) == null && holder.AddComponent(componentType) is Renderer renderer)
                    {
                        // a renderer shows a blank material in place of the art
                        renderer.sharedMaterial = new Material(Shader.Find("Standard"));
                    }
                }
                // Filled only after every listed component is added, so their references find each
                // other through Own. A null list leaves a bare, unfilled object.
                FillSerializedReferences(template);
            }
            // Per-key values run last, on the filled template, since they move or read parts the
            // filling made. They run for a null list too.
            if (AssetValues.TryGetValue(prefabKey, out Action<GameObject> values))
            {
                values(template);
            }
            return template;
        }

        // Fills the unset serialized references of the object's components, as a prefab or scene holds them.
        public static void FillSerializedReferences(GameObject root)
        {
            // Own is filled for every component before any is filled, so a reference resolves to
            // the template's component whatever the order they were added in. Only the first
            // component of each exact type is registered; subclasses are matched later by
            // IsInstanceOfType.
            var made = new Parts();
            Component[] components = root.GetComponentsInChildren<Component>(true);
            foreach (Component component in components)
            {
                if (!made.Own.ContainsKey(component.GetType()))
                {
                    made.Own[component.GetType()] = component;
                }
            }
            // The component array is a snapshot. Parts made while filling are filled by Made,
            // WiredButton or Keys themselves, not by this loop.
            foreach (Component component in components)
            {
                Fill(component, root.transform, made);
            }
        }

        private static void Fill(Component component, Transform root, Parts made)
        {
            // A Transform has no app fields to fill, and returning here also keeps it out of
            // Filling.
            if (component is Transform)
            {
                return;
            }
            // While its fields are filled, the component sits in Filling, so a part that refers
            // back to its type gets this component rather than a new one. Without this, two
            // components referring to each other would make parts without end.
            made.Filling.Add(component);
            Transform parts = PartsHolder(component);
            // The view is added before any field is read, so the controller's references to its
            // view, and the view's own fields, resolve to it.
            if (component is Menu.MenuController && component.GetComponent<Menu.MenuView>() == null)
            {
                AddMenuView(component, root, made);
            }
            // the press handlers of ClickedMethods (its own and those beside it, each of the component listing it) whose button one of its fields holds
            string[] besideClicked = component.GetComponents<Component>().SelectMany(c => ClickedOf(c).Select(method => c.GetType().GetMethods().Any(m => m.Name == method) ? c.GetType().Name + "." + method : method))
                .Where(method => !method.Contains("Hover") && !method.Contains("/")).Distinct().ToArray();
            // The walk starts at the runtime type and moves to its bases, stopping at engine
            // types. Each level fills only the fields it declares and looks tables up by its own
            // name, so a table key names the declaring type
            // ("PDSIPanelButtonMenuView.selectedBoard"). A subclass's fields are filled before its
            // base's, which Inherited relies on.
            for (Type type = component.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
            {
                if (ClickedMethods.TryGetValue(type.Name, out string[] clicked))
                {
                    foreach (string method in clicked)
                    {
                        // "Method/N": one button an item, with its index; a method named "...Changed" is a toggle's; a button that a
                        // field holds is wired as the field is filled, a hover on its object
                        if (method.Contains("/")) { MenuButtons.Wire(component.gameObject, parts, method); continue; }
                        // A press handler whose button a field holds is not wired here. The field
                        // loop below wires it as it fills that field (through besideClicked).
                        FieldInfo buttonField = ButtonFields(component).FirstOrDefault(field => Holds(field, method));
                        // A hover goes on even when a field holds its button, so it lands on that
                        // field's object.
                        if (buttonField != null && !method.Contains("Hover")) continue;
                        // With no field, the button is a child named after the handler minus "On"
                        // and any hover word. "OnSendLogButtonHoverEnter" and
                        // "OnSendLogButtonHoverExit" both land on "SendLogButton", so both entries
                        // share one object. "OnConfirmButtonClicked" lands on
                        // "ConfirmButtonClicked".
                        string name = buttonField?.Name ?? Regex.Replace(method.Substring(2), "Hover(Enter|Exit|In|Out)$", "");
                        // (a hover: on the object that the field holds already, where a view beside was filled first)
                        var held = buttonField?.GetValue(component.GetComponent(buttonField.DeclaringType)) as UnityEngine.Object;
                        // The field is read from the component of its declaring type, possibly a
                        // view beside. A field not yet set falls back to the named child in the
                        // part holder.
                        GameObject holder = (held as Component)?.gameObject ?? held as GameObject ?? Child(PartHolder(component, parts, name), name);
                        // Dispatch order: a hover first; then a name ending in "Changed", which is
                        // a toggle's change (a Toggle is added if missing); then a handler taking
                        // (Hand, InputInfo), which becomes a hit target's laser press; otherwise a
                        // button through ClickButton.
                        if (method.Contains("Hover")) Hovered(holder, component, method, root);
                        else if (method.EndsWith("Changed")) Toggled(holder.GetComponent<UnityEngine.UI.Toggle>() ?? holder.AddComponent<UnityEngine.UI.Toggle>(), component, method);
                        else if (Target(component, method, root) is Component pressed && TakesHand(pressed, method))
                            HandTarget(holder, nameof(CommonComponent.HoverInteractable.buttonPressDownEvents), pressed, method);
                        else ClickButton(holder, component, method, root);
                    }
                }
                // A per-type AssetValues entry runs after this level's handlers are wired and
                // before its fields are filled. The options menu's entry reads the buttons that
                // its "/5" entry produced. The arrays it sets are not empty, so the array branch
                // below leaves them as they are.
                if (AssetValues.TryGetValue(type.Name, out Action<GameObject> values)) values(component.gameObject);
                // Keys are made at each listed level of the type chain, after its handlers and
                // before its fields.
                if (KeyboardKeys.TryGetValue(type.Name, out string[] keys)) Keys(component, keys, root, made);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A field is skipped when it is readonly, [NonSerialized], private without
                    // [SerializeField], or already holds a live object. The test goes through
                    // UnityEngine.Object's equality, so a destroyed object counts as empty. Values
                    // that are not UnityEngine.Objects (arrays, lists) always pass here, and the
                    // branches below decide.
                    if (field.IsInitOnly || field.IsNotSerialized || !field.IsPublic && !field.IsDefined(typeof(SerializeField), true)
                        || field.GetValue(component) as UnityEngine.Object != null)
                    {
                        continue;
                    }
                    // Only a button-typed field takes handlers from besideClicked. besideClicked
                    // holds each press handler listed for any component on this object, written as
                    // "Type.Method" when that type has a public method of that name. A view's
                    // button therefore wires to the controller beside it that owns the handler.
                    string[] pressedMethods = IsButtonField(field) ? besideClicked.Where(method => Holds(field, method)).ToArray() : new string[0];
                    // This reads as (a PressedMethods entry and no PrefabFields entry) or a
                    // besideClicked handler it holds. A field in both tables (a list's unit) skips
                    // this but keeps fieldMethods, which the list branch uses to wire the unit's
                    // own button.
                    if (PressedMethods.TryGetValue(type.Name + "." + field.Name, out string[] fieldMethods) && !PrefabFields.ContainsKey(type.Name + "." + field.Name)
                        || pressedMethods.Length > 0)
                    {
                        // When both apply, the table entry wins over besideClicked.
                        field.SetValue(component, WiredButtons(component, field, fieldMethods ?? pressedMethods, root, made));
                        continue;
                    }
                    string[] prefabComponents;
                    if (ValueUnits.TryGetValue(type.Name + "." + field.Name, out prefabComponents))
                    {
                        field.SetValue(component, AddValueUnits(field, component, root, prefabComponents));
                        continue;
                    }
                    bool named = PrefabFields.TryGetValue(type.Name + "." + field.Name, out prefabComponents);
                    // A PrefabFields key mapped to null stays unassigned.
                    if (named && prefabComponents == null)
                    {
                        // left empty in the prefab: the code sets it
                        continue;
                    }
                    // A GameObject field named in PrefabFields without "prefab" in its name, and
                    // not in PrefabAssetFields, is an object inside the prefab, not a separate
                    // asset. For example, "VfbDropDownItemListController.dropDownMenuGo" becomes
                    // an inactive child of the root. "...Prefab" fields and PrefabAssetFields get
                    // a cached template of their own in the next branch.
                    if (field.FieldType == typeof(GameObject) && named && field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0
                        && !PrefabAssetFields.Contains(type.Name + "." + field.Name))
                    {
                        // a template object inside the prefab, inactive, that the code clones beside it
                        GameObject inner = Child(root, field.Name);
                        // Inactive, so it does not run inside the instance; the code's clones of
                        // it are what run.
                        inner.SetActive(false);
                        foreach (string name in prefabComponents)
                        {
                            // a renderer with a blank material in place of the art
                            if (inner.AddComponent(FindComponentType(name)) is Renderer renderer) renderer.sharedMaterial = new Material(Shader.Find("Standard"));
                        }
                        // Filled with a fresh Parts, so its references stay inside it and never
                        // share the outer template's parts.
                        FillSerializedReferences(inner);
                        field.SetValue(component, inner);
                    }
                    else if (field.FieldType == typeof(GameObject) && named)
                    {
                        // Keyed by "Type.field", so every template whose component has this field
                        // refers to the same cached template. Building it may recurse through
                        // Create into further templates.
                        field.SetValue(component, Get(type.Name + "." + field.Name, prefabComponents));
                    }
                    else if (field.FieldType == typeof(GameObject) && field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        // An existing child of that name is reused, searched in the parts holder,
                        // then the component's object, then the root. Fields of the same name
                        // therefore share one object. Otherwise a new child goes into the parts
                        // holder.
                        GameObject child = (parts.Find(field.Name) ?? component.transform.Find(field.Name) ?? root.Find(field.Name))?.gameObject ?? Child(parts, field.Name);
                        // The active state is set from HiddenObjectFields for this field, on a
                        // reused child too.
                        child.SetActive(!Hidden(type, component, field));
                        field.SetValue(component, child);
                    }
                    else if (named && field.FieldType.IsArray)
                    {
                        // a list of objects inside the prefab (its icons, a menu's overlays, a window's dialogs): a blank child of each name (its
                        // part of the list's type), hidden where the prefab holds them hidden; a list of sprites (icons): a blank one of each name
                        Type elementType = field.FieldType.GetElementType();
                        // One element per PrefabFields name, in that order.
                        // "PDSUserStatusFunction.statusIndicatorIcons" gives five elements,
                        // "onlineIcon" through "offlineIcon". An empty name list gives an empty
                        // array.
                        Array list = Array.CreateInstance(elementType, prefabComponents.Length);
                        for (int i = 0; i < list.Length; i++)
                        {
                            // A Sprite element is a 1x1 texture carrying the entry's name, with
                            // the sprite covering the whole texture. Nothing is added to the
                            // hierarchy for it.
                            if (elementType == typeof(Sprite)) { list.SetValue(Sprite.Create(new Texture2D(1, 1) { name = prefabComponents[i] }, new Rect(0, 0, 1, 1), Vector2.zero), i); continue; }
                            // The component's own child of that name comes first, else the root's
                            // (made if missing).
                            GameObject child = (component.transform.Find(prefabComponents[i]) ?? Child(root, prefabComponents[i]).transform).gameObject;
                            if (Hidden(type, component, field)) child.SetActive(false);
                            // A GameObject list holds the child itself. Any other list holds the
                            // child's component of the element type, added if missing.
                            list.SetValue(elementType == typeof(GameObject) ? child : child.GetComponent(elementType) ?? child.AddComponent(elementType), i);
                        }
                        field.SetValue(component, list);
                    }
                    else if (named && field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        // a list of units inside the prefab that the code clones beside the first: its first unit on a child (among the component's parts)
                        var units = (System.Collections.IList)Activator.CreateInstance(field.FieldType);
                        // The first unit sits in the parts holder under the field's name, with the
                        // components PrefabFields names and references filled within it.
                        GameObject unit = Unit(parts, field.Name, prefabComponents);
                        units.Add(unit.GetComponent(field.FieldType.GetGenericArguments()[0]));
                        // A PressedMethods entry on a list field wires only its first method, to
                        // the unit's InteractButton (searched among its children, inactive ones
                        // included), with the unit as the pressed object. The filled unit must
                        // hold one.
                        if (fieldMethods != null) Listen(unit.GetComponentInChildren<Menu.InteractionMenu.InteractButton>(true).pressedEvent, component, fieldMethods[0], root, unit);
                        // Without a ListUnitCounts entry, count stays 0 and the list holds only
                        // the first unit.
                        ListUnitCounts.TryGetValue(type.Name + "." + field.Name, out int count);
                        // Clones are taken from the already wired first unit and go under the same
                        // parent. A count of 42 gives the first unit plus 41 clones, 42 entries in
                        // all.
                        for (int i = 1; i < count; i++)
                        {
                            units.Add(UnityEngine.Object.Instantiate(unit, unit.transform.parent).GetComponent(field.FieldType.GetGenericArguments()[0]));
                        }
                        field.SetValue(component, units);
                    }
                    else if (named && typeof(Component).IsAssignableFrom(field.FieldType))
                    {
                        // a unit inside the prefab that the code clones (a list's item), with parts of its own (a dialog: hidden until shown)
                        field.SetValue(component, Unit(root, field.Name, prefabComponents).GetComponent(field.FieldType));
                        // Read back from the field after SetValue. The unit sits on the root's
                        // child named after the field, made once, so another field of that name in
                        // the template gets the same unit.
                        if (Hidden(type, component, field)) ((Component)field.GetValue(component)).gameObject.SetActive(false);
                    }
                    else if (field.FieldType.IsArray && ((field.GetValue(component) as Array)?.Length ?? 0) == 0 && (IsFillable(field.FieldType.GetElementType())
                        || typeof(MonoBehaviour).IsAssignableFrom(field.FieldType.GetElementType()) && component.GetComponents(field.FieldType.GetElementType()).Length > 0))
                    {
                        // a list of components: the template's own of the app's type beside the component (of an abstract type: those
                        // there), or under it, else one blank element; a list of plain MonoBehaviours names no part: empty, as unassigned
                        Type elementType = field.FieldType.GetElementType();
                        // Elements of an app type come from the object itself first. Engine types
                        // never do, so they get one made element.
                        Component[] own = elementType.Assembly != typeof(Component).Assembly ? component.GetComponents(elementType) : new Component[0];
                        // Failing that, they come from the object's children, inactive ones
                        // included, so a list finds components made below it.
                        if (own.Length == 0 && elementType.Assembly != typeof(Component).Assembly) own = component.GetComponentsInChildren(elementType, true);
                        // A MonoBehaviour list gets length 0; any other list at least 1. Three
                        // components found give three elements; none found gives one element, made
                        // below.
                        Array list = Array.CreateInstance(elementType, elementType == typeof(MonoBehaviour) ? 0 : Math.Max(1, own.Length));
                        // If nothing was found, Made places the single element with the parts
                        // holder as its holder, or with none when the parts are the root itself.
                        if (own.Length > 0) Array.Copy(own, list, own.Length);
                        else if (list.Length > 0) list.SetValue(Made(elementType, field.Name, root, parts == root ? null : parts.gameObject, made), 0);
                        field.SetValue(component, list);
                    }
                    else if (field.FieldType == typeof(Material))
                    {
                        // a material asset: a blank one in place of the art
                        field.SetValue(component, new Material(Shader.Find("Standard")));
                    }
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType.Assembly != typeof(Component).Assembly
                        && !IsSceneSingleton(field.FieldType))
                    {
                        // A part that a subclass's field already holds is taken before any is
                        // made, so a base's general field (uiView) and the subclass's specific one
                        // refer to the same part. The holder is the component's own object, or
                        // none when the component sits on the root.
                        var part = Inherited(component, type, field.FieldType) ?? Made(field.FieldType, field.Name, root, component.transform == root ? null : component.gameObject, made);
                        // Hidden applies to a reused part as well, deactivating its whole object.
                        if (Hidden(type, component, field)) part.gameObject.SetActive(false);
                        field.SetValue(component, part);
                    }
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && (!field.FieldType.IsAbstract || EnginePart(field.FieldType) != null)
                        && field.FieldType != typeof(Component) && field.FieldType != typeof(Behaviour) && field.FieldType != typeof(MonoBehaviour))
                    {
                        // An engine part (a transform, a text, a button): one of its own for each field; an abstract one (a
                        // TMP_Text) is the UI's kind of it.
                        // A part named after an object of the prefab and its type (moviePlaneRenderer) is that object's own.
                        string owner = field.Name.EndsWith(field.FieldType.Name) ? field.Name.Substring(0, field.Name.Length - field.FieldType.Name.Length) : "";
                        // Search order: the parts holder, the component's object, the root, then
                        // the owner name at the root. "iconImage" of type Image gives the owner
                        // "icon", so a root child named "icon" takes the Image when no object is
                        // named "iconImage".
                        Transform namedChild = parts.Find(field.Name) ?? component.transform.Find(field.Name) ?? root.Find(field.Name) ?? (owner.Length > 0 ? root.Find(owner) : null);
                        // Otherwise a new child named after the field, in the part holder (inside
                        // its owner object for a dialog).
                        GameObject child = namedChild != null ? namedChild.gameObject : Child(PartHolder(component, parts, field.Name), field.Name);
                        Type partType = field.FieldType.IsAbstract ? EnginePart(field.FieldType) : field.FieldType;
                        // A Transform field takes the child's own transform. Any other engine type
                        // is reused if the child already has it.
                        Component part = field.FieldType == typeof(Transform) ? child.transform : child.GetComponent(partType) ?? child.AddComponent(partType);
                        if (part is Renderer renderer && renderer.sharedMaterial == null)
                        {
                            // a renderer shows a blank material in place of the art
                            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
                        }
                        field.SetValue(component, part);
                    }
                    else if (field.FieldType == typeof(TextAsset))
                    {
                        // a text asset of the scene in its plainest form: empty
                        field.SetValue(component, new TextAsset(""));
                    }
                }
                // Hover wiring runs after the field loop, so each listed field already holds its
                // object. Entries come in pairs: the even index is the event, the odd index the
                // method ("Type.Method" allowed). A method whose component the template lacks is
                // skipped. An event name that parses as EventTriggerType ("PointerEnter",
                // "PointerUp") is a 2D pointer event. Any other name ("firstHandHoverEnterEvents")
                // is a HoverInteractable event field.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    for (int i = 0; HoveredMethods.TryGetValue(type.Name + "." + field.Name, out string[] hovered) && i < hovered.Length; i += 2)
                        if (Target(component, hovered[i + 1], root) is Component target) // (where the template holds the method's component)
                            if (Enum.TryParse(hovered[i], out UnityEngine.EventSystems.EventTriggerType pointer)) // (a 2D view's pointer event, with its data)
                                Pointed(((Component)field.GetValue(component)).gameObject, pointer, target, hovered[i + 1]);
                            else
                                HandTarget((field.GetValue(component) as Component)?.gameObject ?? (GameObject)field.GetValue(component), hovered[i], target, hovered[i + 1]);
            }
            // Taken out once done. Fill may run again on the same component (WiredButton, Keys)
            // because fields already set are skipped.
            made.Filling.Remove(component);
        }

        // A keyboard's character keys (KeyboardKeys): in the roots of its lower and upper case keys, which its view shows and hides,
        // a key for each character (in the upper case root, in upper case), named after it, whose press calls the handler with it.
        private static void Keys(Component keyboard, string[] keys, Transform root, Parts made)
        {
            // Each pair of entries is a handler and its characters, and every character gets a key
            // in both roots. ENKeyboardController's 36 characters make 72 keys, 36 per root. In
            // the upper root "a" becomes "A"; digits stay as they are.
            foreach (string keysRoot in new[] { "lowerCaseKeysRoot", "upperCaseKeysRoot" })
                for (int i = 0; i < keys.Length; i += 2)
                    foreach (char character in keys[i + 1])
                    {
                        // The key's name is its character and is also the string the listener
                        // passes, so an upper-case key types its upper-case character.
                        var key = new GameObject((keysRoot == "upperCaseKeysRoot" ? char.ToUpper(character) : character).ToString());
                        key.transform.SetParent(Child(keyboard.transform, keysRoot).transform, false);
                        var button = key.AddComponent<Menu.InteractionMenu.InteractButton>();
                        // Filled before wiring, so the button's own references are set.
                        Fill(button, root, made);
                        // The handler must take a single string; CreateDelegate throws when the
                        // method does not fit UnityAction<string>.
                        UnityEditor.Events.UnityEventTools.AddStringPersistentListener(button.pressedEvent, (UnityEngine.Events.UnityAction<string>)
                            Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<string>), keyboard, keys[i]), key.name);
                    }
        }

        // The ClickedMethods handlers of the component's type and its bases.
        private static IEnumerable<string> ClickedOf(Component component)
        {
            // Yields the derived type's handlers first, then each base's, so a type inherits its
            // bases' handlers.
            for (Type type = component?.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
                if (ClickedMethods.TryGetValue(type.Name, out string[] clicked)) foreach (string method in clicked) yield return method;
        }

        // The button fields, set or not (an object, a button, a toggle, an interact button), of the component and of those beside it (a view's, its controller's).
        private static IEnumerable<FieldInfo> ButtonFields(Component component)
        {
            // Covers every component on the object and all their app-side levels, set fields
            // included, since Holds compares names only.
            foreach (Component beside in component.GetComponents<Component>())
                for (Type type = beside?.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsButtonField(field))
                            yield return field;
        }

        /// <summary>
        /// Button fields are GameObject, UI Button, UI Toggle, or any type an InteractButton can be
        /// assigned to, except MonoBehaviour itself.
        /// </summary>
        private static bool IsButtonField(FieldInfo field)
        {
            return field.FieldType == typeof(GameObject) || field.FieldType == typeof(UnityEngine.UI.Button) || field.FieldType == typeof(UnityEngine.UI.Toggle)
                || field.FieldType.IsAssignableFrom(typeof(Menu.InteractionMenu.InteractButton)) && field.FieldType != typeof(MonoBehaviour);
        }

        // Whether the field holds the handler's button: named after the handler without "On" and its press or hover word (or its
        // plural), with or without "Btn", "Button" or "ButtonObject" (any case; a button's pressed twin with "Pressed"; a toggle's
        // "...ValueChanged": the toggle).
        private static bool Holds(FieldInfo field, string method)
        {
            // Holds expects the handler to start with "On", after an optional "Type." prefix. With
            // no dot, IndexOf gives -1, so +3 lands on index 2 and skips just "On". With
            // "Type.OnX" it skips the type, the dot and "On". The trailing press, change or hover
            // word is then dropped as a whole. "OnAddFriendButtonPress" gives "AddFriendButton",
            // "OnSendLogButtonHoverEnter" gives "SendLogButton", and "OnAgreeToggleValueChanged"
            // gives "AgreeToggle".
            string button = Regex.Replace(method.Substring(method.IndexOf('.') + 3), "(ValueChanged|Clicked|Click|Pressed|Press|Changed|HoverEnter|HoverExit|HoverIn|HoverOut)$", "");
            // The optional "s" goes before a trailing "Button" or "Btn", so a field named in the
            // plural still matches. "AddFriendButton" becomes "AddFriends?Button" and "CloseBtn"
            // becomes "Closes?Btn". Regex.Escape keeps any regex character of the name literal.
            string plural = Regex.Escape(Regex.Replace(button, "(Button|Btn)$", "")) + "s?" + Regex.Match(button, "(Button|Btn)$").Value;
            // A trailing "Pressed" is taken off the field name first, so a pressed twin matches
            // like its button. The lookbehind needs a letter before it, so a field named just
            // "Pressed" keeps its name. The name must then match whole and case-blind, with an
            // optional "Btn", "Button" or "ButtonObject". "OnNotificationPressed" holds
            // "notificationButton", "notificationButtonPressed" and "notificationsBtn", but not
            // "notificationIcon".
            return Regex.IsMatch(Regex.Replace(field.Name, "(?<=.)Pressed$", ""), "^" + plural + "(Btn|Button|ButtonObject)?$", RegexOptions.IgnoreCase);
        }

        // A hover handler on the object: its pointer's enter or exit on a 2D canvas, else the first hand's enter or the last's exit.
        private static void Hovered(GameObject holder, Component component, string method, Transform root)
        {
            // On a 2D template the target needs a parameterless method of that name (UnityAction).
            Component target = Target(component, method, root);
            // Names ending in "Enter" or "In" are enters; everything else is an exit.
            bool enter = Regex.IsMatch(method, "(Enter|In)$");
            if (IsUI(root, component))
            {
                var trigger = holder.GetComponent<UnityEngine.EventSystems.EventTrigger>() ?? holder.AddComponent<UnityEngine.EventSystems.EventTrigger>();
                var entry = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = enter ? UnityEngine.EventSystems.EventTriggerType.PointerEnter : UnityEngine.EventSystems.EventTriggerType.PointerExit };
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(entry.callback,
                    (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), target, method));
                // Several hovers on one object add entries to one EventTrigger.
                trigger.triggers.Add(entry);
                return;
            }
            // Off a canvas, an enter maps to the first hand's enter and an exit to the last hand's
            // exit, so a second hand does not fire it again.
            HandTarget(holder, enter ? "firstHandHoverEnterEvents" : "lastHandHoverExitEvents", target, method);
        }

        // A pointer's event on the 2D object: its event trigger's entry calling the target's method with the event's data.
        private static void Pointed(GameObject holder, UnityEngine.EventSystems.EventTriggerType pointer, Component target, string method)
        {
            var trigger = holder.GetComponent<UnityEngine.EventSystems.EventTrigger>() ?? holder.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            var entry = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = pointer };
            // A parameterless method gets a void listener. Otherwise the method must accept a
            // BaseEventData, or CreateDelegate throws.
            if (target.GetType().GetMethod(method, Type.EmptyTypes) != null) // (a method that takes no data: a slider's release)
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(entry.callback, (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), target, method));
            else UnityEditor.Events.UnityEventTools.AddPersistentListener(entry.callback, (UnityEngine.Events.UnityAction<UnityEngine.EventSystems.BaseEventData>)
                Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<UnityEngine.EventSystems.BaseEventData>), target, method));
            trigger.triggers.Add(entry);
        }

        // A hand's hit target on the object: its collider, and its interactable's event of that name calling the target's method.
        private static void HandTarget(GameObject holder, string hitEvent, Component target, string method)
        {
            HitTarget(holder, hitEvent, target, method);
            // A BoxCollider is added only when the object has none, so an existing collider stays
            // the hit shape.
            if (holder.GetComponent<Collider>() == null) holder.AddComponent<BoxCollider>();
        }

        // Whether the target's method takes the hand's input: the laser's press on a hit target calls it.
        private static bool TakesHand(Component target, string method)
        {
            // The parameter types must be exactly (Hand, InputInfo). A null target gives false.
            return target?.GetType().GetMethod(method, new[] { typeof(CommonComponent.Hand), typeof(CommonComponent.InputInfo) }) != null;
        }

        // Whether the template is a 2D UI (a canvas, a UI object, a viewer's canvas), whose buttons are UI buttons and hovers the pointer's.
        private static bool IsUI(Transform root, Component component)
        {
            // True when the root is a RectTransform (a template whose list starts with
            // RectTransform), has a Canvas, or the component has a ViewerModeCanvasController
            // beside it.
            return root is RectTransform || root.GetComponent<Canvas>() != null || component.GetComponent<NoneVR.UICanvas.ViewerModeCanvasController>() != null;
        }

        // Whether the prefab holds the field's object (or objects) hidden until the code shows it (HiddenObjectFields).
        private static bool Hidden(Type declaring, Component component, FieldInfo field)
        {
            // The HiddenObjectFields entry may name either the declaring type or the runtime type.
            return HiddenObjectFields.Contains(declaring.Name + "." + field.Name) || HiddenObjectFields.Contains(component.GetType().Name + "." + field.Name);
        }

        // Where a component's parts sit (a view's: its controller's): inside its root object (RootObjectFields), its own child of that
        // name (of a list of dialogs: its dialog, which PrefabFields names); else on its own object.
        private static Transform PartsHolder(Component component)
        {
            // A MenuView's parts go with its controller's, so view and controller share one root
            // object. A view with no controller beside it uses its own.
            Component owner = component is Menu.MenuView ? component.GetComponent<Menu.MenuController>() ?? component : component;
            for (Type type = owner.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
            {
                string field = RootObjectFields.FirstOrDefault(name => name.StartsWith(type.Name + "."));
                if (field != null)
                {
                    // The root object is the component's child named after the field ("uiRoot"). A
                    // list of dialogs instead uses the first name PrefabFields gives it, so
                    // PDSContentWindowWhiteboardDialogController's parts go inside
                    // "ClearWhiteboardCanvasDialog". Base types are searched too, so a subclass
                    // uses its base's root object.
                    return Child(component.transform, PrefabFields.TryGetValue(field, out string[] dialogs) ? dialogs[0] : field.Substring(type.Name.Length + 1)).transform;
                }
            }
            return component.transform;
        }

        // Where a dialog's part (a text, a toggle, a button) sits: inside the object of its component or of the one beside it that the
        // code shows and hides with it, the one whose name begins with the part's first word (confirmBtnText in confirmBtn,
        // extendCheckToggle in extendFieldRoot); else in the dialog's root.
        private static Transform PartHolder(Component component, Transform parts, string part)
        {
            // The part's first word is its first letter plus the lower-case letters after it.
            // "confirmBtnText" gives "confirm"; "extendCheckToggle" gives "extend".
            string word = new string(part.TakeWhile((letter, i) => i == 0 || char.IsLower(letter)).ToArray());
            // Only a dialog with a root object, whose parts do not sit on the component's own
            // transform, looks for an owner. The owner is the first GameObject field of any
            // component on the object whose name starts with that word, case-blind, other than the
            // part itself and the parts holder.
            string owner = parts == component.transform ? null : component.GetComponents<Component>().SelectMany(c => c.GetType().GetFields(BindingFlags.Instance
                | BindingFlags.Public | BindingFlags.NonPublic)).Select(f => f.FieldType == typeof(GameObject) ? f.Name : null)
                .FirstOrDefault(name => name != null && name != part && name != parts.name && name.StartsWith(word, StringComparison.OrdinalIgnoreCase));
            // The owner object is found or made as a child of parts under the owner field's name.
            // This is the object that field itself gets when it is filled, so the part and its
            // owner end up together.
            return owner == null ? parts : Child(parts, owner).transform;
        }

        // A unit of the prefab that the code clones: a child with the components named (one of a kind: the lists of a template that
        // name the same unit share it), its references filled within it.
        private static GameObject Unit(Transform root, string name, string[] componentTypeNames)
        {
            // Child reuses a same-named child, so two fields naming the same unit share it, and a
            // component already on it is not added twice.
            GameObject unit = Child(root, name);
            foreach (string typeName in componentTypeNames)
            {
                if (unit.GetComponent(FindComponentType(typeName)) == null) unit.AddComponent(FindComponentType(typeName));
            }
            // Filled with its own Parts, so its references stay within the unit.
            FillSerializedReferences(unit);
            return unit;
        }

        // The units of a ValueUnits field, each with its value and its own references: beside the component that lists them, or under
        // the transform that holds them; an array's or a list's plain items (not components) each hold their unit's engine parts (its button).
        private static object AddValueUnits(FieldInfo field, Component owner, Transform root, string[] units)
        {
            // The first entry is "UnitType.valueField", for example "ColorButton.color". The
            // remaining entries are values, one unit each.
            string[] valueField = units[0].Split('.');
            // When the name is not a component type, the field's element type (array) or generic
            // argument (list) is used.
            Type unitType = FindComponentType(valueField[0]) ?? field.FieldType.GetElementType() ?? field.FieldType.GetGenericArguments()[0];
            FieldInfo value = unitType.GetField(valueField[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A Transform field's units go under a new root child named after the field, and that
            // transform is returned. Other units go into the owner's parts holder.
            Transform holder = field.FieldType == typeof(Transform) ? Child(root, field.Name).transform : PartsHolder(owner);
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(unitType));
            for (int i = 1; i < units.Length; i++)
            {
                GameObject unit = Child(holder, units[i]);
                object item = typeof(Component).IsAssignableFrom(unitType) ? unit.AddComponent(unitType) : Activator.CreateInstance(unitType);
                // An enum value is parsed by name. Anything else is a static property of the
                // value's type: "red" gives Color.red through GetProperty("red").
                value.SetValue(item, value.FieldType.IsEnum ? Enum.Parse(value.FieldType, units[i]) : value.FieldType.GetProperty(units[i]).GetValue(null));
                // A component unit is filled. A plain item instead gets each public component or
                // GameObject field set to a new part on the unit (a GameObject field gets the
                // unit's child of that name).
                if (item is Component) FillSerializedReferences(unit);
                else foreach (FieldInfo part in unitType.GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject)))
                    part.SetValue(item, part.FieldType == typeof(GameObject) ? Child(unit.transform, part.Name) : unit.AddComponent(part.FieldType));
                list.Add(item);
            }
            // An array field receives a copy of the list.
            if (field.FieldType.IsArray)
            {
                Array array = Array.CreateInstance(unitType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            return field.FieldType == typeof(Transform) ? holder : list;
        }

        // The field's button (or its object holding a button for each method) on the component's child named after the field (a
        // dialog's: where its parts sit, PartHolder).
        private static object WiredButtons(Component component, FieldInfo field, string[] methods, Transform root, Parts made)
        {
            // The button object is the field's child in the dialog's part holder.
            GameObject holder = Child(PartHolder(component, PartsHolder(component), field.Name), field.Name);
            Component target = Target(component, methods[0], root);
            // Drops any "Type." prefix; the target was found with it.
            string first = methods[0].Substring(methods[0].IndexOf('.') + 1);
            // A handler taking (Hand, InputInfo) makes the object a hit target rather than a
            // button.
            if (TakesHand(target, first))
            {
                // a hit target: the collider that the laser pointer hits, whose interactable's press calls the method
                var hit = HitTarget(holder, nameof(CommonComponent.HoverInteractable.buttonPressDownEvents), target, first);
                // the field's part on it: its collider, its interactable, or a button that it is (filled as the prefab's)
                Component collider = holder.GetComponent<Collider>() ?? holder.AddComponent(field.FieldType == typeof(GameObject) || field.FieldType == hit.GetType() ? typeof(BoxCollider) : field.FieldType);
                // The field's own part here is either an existing collider, or a BoxCollider when
                // the field is a GameObject or the interactable itself, or else the field's own
                // type. Only that last kind is filled as the prefab's part.
                if (!(collider is Collider)) Fill(collider, root, made);
                // Returns what the field's type asks for: the object, the interactable, or the
                // added part.
                return field.FieldType == typeof(GameObject) ? holder : field.FieldType == hit.GetType() ? hit : collider;
            }
            if (field.FieldType == typeof(UnityEngine.UI.Toggle))
            {
                var toggle = holder.GetComponent<UnityEngine.UI.Toggle>() ?? holder.AddComponent<UnityEngine.UI.Toggle>();
                Toggled(toggle, target, first);
                return toggle;
            }
            // On a 2D template a GameObject field gets a UI button too. Every method goes onto the
            // same object, so they share one Button.
            if (field.FieldType == typeof(UnityEngine.UI.Button) || field.FieldType == typeof(GameObject)
                && IsUI(root, component))
            {
                // a button of a viewer's 2D canvas (of a UI object) is a UI button
                UnityEngine.UI.Button button = methods.Select(method => ClickButton(holder, component, method, root)).Last();
                return field.FieldType == typeof(GameObject) ? holder : button;
            }
            // One InteractButton, with extra methods as further listeners on the same press.
            // publishBtn calls its own handler, then PDSStatusBarBaseController's.
            if (methods.Length == 1 || field.FieldType != typeof(GameObject))
            {
                // a button field's press calls each of its methods
                Menu.InteractionMenu.InteractButton button = WiredButton(holder, component, methods[0], root, made);
                foreach (string method in methods.Skip(1)) Listen(button.pressedEvent, component, method, root);
                return field.FieldType == typeof(GameObject) ? holder : button;
            }
            // With several methods, a GameObject field holds one child button per method.
            foreach (string method in methods)
            {
                string name = method.StartsWith("On") ? method.Substring(2) : method;
                // The name drops "On" and only a trailing "Press". "OnRejectButtonPress" gives
                // "RejectButton", but "OnXClick" gives "XClick".
                WiredButton(Child(holder.transform, name.EndsWith("Press") ? name.Substring(0, name.Length - 5) : name), component, method, root, made);
            }
            return holder;
        }

        private static Menu.InteractionMenu.InteractButton WiredButton(GameObject holder, Component component, string method, Transform root, Parts made)
        {
            // An existing InteractButton is reused, so a second method adds a listener instead of
            // a second button.
            var button = holder.GetComponent<Menu.InteractionMenu.InteractButton>() ?? holder.AddComponent<Menu.InteractionMenu.InteractButton>();
            Fill(button, root, made);
            // The holder is passed as the pressed object for a handler that takes one.
            Listen(button.pressedEvent, component, method, root, holder);
            return button;
        }

        // A UI button on the object (once) whose click calls the method (a method that takes a bool: with the inspector's false).
        private static UnityEngine.UI.Button ClickButton(GameObject holder, Component component, string method, Transform root)
        {
            Component target = Target(component, method, root);
            string name = method.Substring(method.IndexOf('.') + 1);
            // When the target has no parameterless overload and the object has no Button yet, a
            // new Button listens through Listen (an object or bool argument). Otherwise the wiring
            // is handed to MenuButtons.Press. A Button already on the object is not given a second
            // listener here.
            if (target != null && target.GetType().GetMethod(name, Type.EmptyTypes) == null && holder.GetComponent<UnityEngine.UI.Button>() == null)
            {
                Listen(holder.AddComponent<UnityEngine.UI.Button>().onClick, component, method, root, holder);
            }
            else if (target != null)
            {
                MenuButtons.Press(holder, target, name);
            }
            // A Button is always returned, added if missing.
            return holder.GetComponent<UnityEngine.UI.Button>() ?? holder.AddComponent<UnityEngine.UI.Button>();
        }

        // The object's hit target (its interactable) whose event of that name (its press, a hand's hover) calls the target's method.
        private static CommonComponent.HoverInteractable HitTarget(GameObject holder, string hitEvent, Component target, string method, CommonComponent.HoverInteractable onto = null)
        {
            // onto picks a given interactable, such as a second one on the same object. Otherwise
            // the object's first interactable is used, added if missing.
            var hit = onto ?? holder.GetComponent<CommonComponent.HoverInteractable>() ?? holder.AddComponent<CommonComponent.HoverInteractable>();
            method = method.Substring(method.IndexOf('.') + 1);
            FieldInfo field = typeof(CommonComponent.HoverInteractable).GetField(hitEvent);
            // An event field that is still null gets a new instance before a listener is added.
            var listeners = (UnityEngine.Events.UnityEvent<CommonComponent.Hand, CommonComponent.InputInfo>)(field.GetValue(hit) ?? Activator.CreateInstance(field.FieldType));
            field.SetValue(hit, listeners);
            // A parameterless method gets a void listener. Otherwise the method must take (Hand,
            // InputInfo), or CreateDelegate throws.
            if (target.GetType().GetMethod(method, Type.EmptyTypes) != null)
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(listeners, (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), target, method));
            else
                UnityEditor.Events.UnityEventTools.AddPersistentListener(listeners, (UnityEngine.Events.UnityAction<CommonComponent.Hand, CommonComponent.InputInfo>)
                    Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<CommonComponent.Hand, CommonComponent.InputInfo>), target, method));
            return hit;
        }

        // The toggle's change calls the method of the target: with the toggle's value, or a method without it.
        private static void Toggled(UnityEngine.UI.Toggle toggle, Component target, string method)
        {
            // A bool overload receives the toggle's value; otherwise the value is dropped.
            if (target.GetType().GetMethod(method, new[] { typeof(bool) }) != null)
                UnityEditor.Events.UnityEventTools.AddPersistentListener(toggle.onValueChanged,
                    (UnityEngine.Events.UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<bool>), target, method));
            else
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(toggle.onValueChanged,
                    (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), target, method));
        }

        // The event's persistent listener: the method of the component, or else of the template's component that has it; a
        // method that takes a bool gets the inspector's default argument, false; one that takes an object, the pressed object.
        private static void Listen(UnityEngine.Events.UnityEventBase pressed, Component component, string method, Transform root, GameObject pressedObject = null)
        {
            Component target = Target(component, method, root);
            method = method.Substring(method.IndexOf('.') + 1);
            // item is the parameter type of the first public overload with one parameter, or null
            // when there is none.
            Type item = target?.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == 1)?.GetParameters()[0].ParameterType;
            // Priority: a parameterless method first; then an object parameter when a pressed
            // object is given; then a bool listener with false. A null target adds nothing. The
            // bool branch needs a one-bool overload, or CreateDelegate throws.
            if (target != null && target.GetType().GetMethod(method, Type.EmptyTypes) != null)
            {
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(pressed,
                    (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), target, method));
            }
            else if (pressedObject != null && item != null && typeof(UnityEngine.Object).IsAssignableFrom(item))
            {
                // an item's press: the method gets the pressed object itself (or its component of the method's type)
                typeof(UnityEditor.Events.UnityEventTools).GetMethod(nameof(UnityEditor.Events.UnityEventTools.AddObjectPersistentListener)).MakeGenericMethod(item).Invoke(null, new object[] { pressed,
                    Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<>).MakeGenericType(item), target, method), item == typeof(GameObject) ? pressedObject : pressedObject.GetComponent(item) });
            }
            else if (target != null)
            {
                UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(pressed,
                    (UnityEngine.Events.UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<bool>), target, method), false);
            }
        }

        // The component that has the method: the component itself, else the one beside it (a view's controller), else the template's;
        // of a method named with its type ("PDSStatusBarBaseController.OnPublishBtnClick"), the component of that type beside it, else the template's.
        private static Component Target(Component component, string method, Transform root)
        {
            string[] typed = method.Split('.');
            if (typed.Length == 2)
            {
                Func<Component, bool> ofType = c =>
                {
                    // Names are compared along the base chain, so a base type's name selects a
                    // subclass.
                    for (Type type = c?.GetType(); type != null; type = type.BaseType) if (type.Name == typed[0]) return true;
                    return false;
                };
                // A component beside comes first, then any in the template (inactive included).
                // The result is null when none has the type.
                return component.GetComponents<Component>().FirstOrDefault(ofType) ?? root.GetComponentsInChildren<Component>(true).FirstOrDefault(ofType);
            }
            // Without a type, the component itself wins if it has a public method of that name
            // with any signature, then the first component beside. The template-wide fallback
            // accepts only a parameterless or one-bool overload.
            Predicate<Component> has = c => c != null && c.GetType().GetMethods().Any(m => m.Name == method);
            return has(component) ? component : Array.Find(component.GetComponents<Component>(), has) ?? Array.Find(root.GetComponentsInChildren<Component>(true),
                c => c.GetType().GetMethod(method, Type.EmptyTypes) != null || c.GetType().GetMethod(method, new[] { typeof(bool) }) != null);
        }

        /// <summary>
        /// Concrete component types other than Transform and the plain base types, and not scene
        /// singletons.
        /// </summary>
        private static bool IsFillable(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) && type != typeof(Behaviour)
                && type != typeof(MonoBehaviour) && type != typeof(Transform) && !IsSceneSingleton(type);
        }

        // The parts of a template as it is filled: its own components (those it was given and a menu's view), which every field of
        // their type refers to; the part made for each field, which a field of that name elsewhere in the template shares; and the
        // components being filled now, which their parts refer back to.
        private sealed class Parts
        {
            public readonly Dictionary<Type, Component> Own = new Dictionary<Type, Component>();
            public readonly List<(string Name, Component Part)> Named = new List<(string, Component)>();
            public readonly List<Component> Filling = new List<Component>();
        }

        // The template's component for a field: its own of that type (or of a subclass), the component whose part this is, or the
        // part made for a field of that name; else a part of its own: on the referencing child (a controller's view beside it)
        // unless that holds one of the type already or the part is a widget (a button), else on its child of the field's name (for
        // the root's references, and a widget that the template holds by that name, on the root's).
        private static Component Made(Type fieldType, string name, Transform root, GameObject holder, Parts made)
        {
            // An abstract field type is resolved by the field's name (Concrete). type is null when
            // no concrete type fits, and then only an existing component of the field's type can
            // fill the field.
            Type type = fieldType.IsAbstract ? Concrete(fieldType, name) : fieldType;
            // A plain widget behind an I-named base, a button and an engine part (a list's text) is a part of its own for each field.
            bool ownPart = type != null && (fieldType.IsAbstract && fieldType.Name == "I" + type.Name || typeof(CommonComponent.IVRButton).IsAssignableFrom(type)
                || type.Assembly == typeof(Component).Assembly);
            Component component;
            if (!ownPart)
            {
                // Own holds one component per exact type, the template's own, so every field of
                // that type refers to it.
                if (type != null && made.Own.TryGetValue(type, out component))
                {
                    return component;
                }
                // A concrete field type, or an abstract one that found no concrete type, may reuse
                // any of the template's own or currently filling components that fits, a subclass
                // included. An abstract field resolved by name may not; otherwise every field of
                // an abstract base would collapse onto the first instance of any subtype. It can
                // only share a part made earlier for a field of the same name.
                var shared = type == null || !fieldType.IsAbstract ? made.Own.Values.Concat(made.Filling) : Enumerable.Empty<Component>();
                foreach (Component existing in shared.Concat(made.Named.Where(n => n.Name == name).Select(n => n.Part)))
                {
                    if (fieldType.IsInstanceOfType(existing))
                    {
                        return existing;
                    }
                }
            }
            if (type == null)
            {
                return null;
            }
            // Where a new part goes. With no holder (a reference from the root), it goes on the
            // root's child named after the field. An own part whose name the root already holds
            // goes on that root child. A shared part goes on the referencing object itself when
            // that object has none of its type (a controller's view beside it). Otherwise it goes
            // on a child of the holder named after the field.
            GameObject child = holder == null || ownPart && root.Find(name) != null ? Child(root, name)
                : !ownPart && holder.GetComponent(type) == null ? holder : Child(holder.transform, name);
            component = child.GetComponent(type) ?? child.AddComponent(type);
            if (component is Renderer renderer && renderer.sharedMaterial == null) renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            if (!ownPart)
            {
                // Recorded under the field's name before filling, so a field of the same name
                // elsewhere in the template shares this part instead of making a second one.
                made.Named.Add((name, component));
            }
            // Filled last, so its own references can resolve back to the components now in
            // Filling.
            Fill(component, root, made);
            return component;
        }

        // The part that a field of a derived class holds, which a base class's field names under its more general type (a panel
        // controller's view, as its base controller's uiView).
        private static Component Inherited(Component component, Type declaring, Type fieldType)
        {
            // Walks from the runtime type down to the declaring level, not including it. Those
            // levels were filled earlier, so their fields are already set.
            for (Type type = component.GetType(); type != declaring; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only a strictly more specific field type counts, and only a live component.
                    if (fieldType != field.FieldType && fieldType.IsAssignableFrom(field.FieldType) && field.GetValue(component) is Component part && part != null)
                    {
                        return part;
                    }
                }
            }
            return null;
        }

        // A menu controller takes the view beside it (MenuController.Awake, the first in its children): the MenuView named after the controller or one of its bases.
        private static void AddMenuView(Component controller, Transform root, Parts made)
        {
            // Tries the controller's name and then each base's, stopping before MenuController.
            // Every "Controller" in the name becomes "View" ("ViewerPrivateTalkMenuController"
            // gives "ViewerPrivateTalkMenuView"). The view type must derive from MenuView; if no
            // name fits, no view is added.
            for (Type type = controller.GetType(); type != typeof(Menu.MenuController); type = type.BaseType)
            {
                Type viewType = FindComponentType(type.Name.Replace("Controller", "View"));
                if (viewType != null && typeof(Menu.MenuView).IsAssignableFrom(viewType))
                {
                    Component view = controller.gameObject.AddComponent(viewType);
                    // Registered in Own before filling, so the controller's view field and any
                    // other reference resolve to this view.
                    made.Own[viewType] = view;
                    Fill(view, root, made);
                    return;
                }
            }
        }

        // The one concrete type of an abstract field type, or among several the one whose own part of the name the field's name holds
        // (a PDSIToolButtonMenuController drawingPenToolButtonMenuController is a PDSDrawingPenButtonMenuController).
        private static Type Concrete(Type abstractType, string fieldName)
        {
            // Called only to build componentTypes, which the loop below reads. Its result is
            // ignored, and an abstract name is never in the table anyway, since AddComponentTypes
            // leaves abstract types out.
            FindComponentType(abstractType.Name);
            Type found = null;
            int foundLength = 0, count = 0;
            // Each type is stored under both its short and its full name, so the values are
            // deduplicated before counting. Otherwise a single subtype would count twice and never
            // take the count == 1 path.
            foreach (Type type in new HashSet<Type>(componentTypes.Values))
            {
                if (!abstractType.IsAssignableFrom(type))
                {
                    continue;
                }
                count++;
                string name = type.Name, baseName = abstractType.Name;
                int prefix = 0, suffix = 0;
                while (prefix < name.Length && prefix < baseName.Length && name[prefix] == baseName[prefix]) prefix++;
                while (suffix < name.Length - prefix && suffix < baseName.Length && name[name.Length - 1 - suffix] == baseName[baseName.Length - 1 - suffix]) suffix++;
                // own is what is left of the subtype's name after the prefix and suffix it shares
                // with the abstract name. "PDSDrawingPenButtonMenuController" (33 letters) shares
                // the prefix "PDS" (3) and the suffix "ButtonMenuController" (20) with
                // "PDSIToolButtonMenuController". That leaves Substring(3, 10) = "DrawingPen",
                // which "drawingPenToolButtonMenuController" contains. The suffix loop stops at
                // name.Length - prefix, so the prefix and suffix never overlap.
                string own = name.Substring(prefix, name.Length - prefix - suffix);
                // A longer own part that the field name contains replaces a shorter one, so the
                // most specific subtype wins.
                if (own.Length > foundLength && fieldName.IndexOf(own, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    found = type;
                    foundLength = own.Length;
                }
                else if (count == 1 && found == null)
                {
                    // The first subtype is held as a fallback while it is the only one seen. It is
                    // returned only if no second subtype turns up.
                    found = type;
                }
            }
            // With several subtypes and no name match, none is picked here. The I-name rule below
            // decides, else null.
            if (count == 1 || foundLength > 0)
            {
                return found;
            }
            // Else the plain one that an I-named base stands for (an IVRButton field is a VRButton).
            return abstractType.Name.StartsWith("I") ? FindComponentType(abstractType.Name.Substring(1)) : null;
        }

        // The UI component of an abstract engine part: its derived type whose name ends in "UGUI" (TMP_Text: TextMeshProUGUI).
        private static Type EnginePart(Type abstractType)
        {
            // The first match in the assembly's type order wins. With none, the abstract field is
            // left empty by the engine-part branch.
            foreach (Type type in abstractType.Assembly.GetTypes())
            {
                if (!type.IsAbstract && abstractType.IsAssignableFrom(type) && type.Name.EndsWith("UGUI"))
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Find takes a path, so a name containing "/" is looked up as a path. An existing child of
        /// the name is always reused, which is how same-named fields share one object.
        /// </summary>
        internal static GameObject Child(Transform root, string name)
        {
            Transform existing = root.Find(name);
            if (existing != null)
            {
                return existing.gameObject;
            }
            var child = new GameObject(name);
            // Added before parenting, so the RectTransform replaces the Transform and a UI parent
            // passes UI-ness down.
            if (root is RectTransform)
            {
                // a child of a UI object is a UI object
                child.AddComponent<RectTransform>();
            }
            // false keeps the new child's local values.
            child.transform.SetParent(root, false);
            return child;
        }

        /// <summary>
        /// Any static field or property on the type or its bases, up to MonoBehaviour, whose name
        /// ends in "instance" in any case ("Instance", "s_instance") marks a scene singleton.
        /// Fields of such a type are left unset.
        /// </summary>
        private static bool IsSceneSingleton(Type type)
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MemberInfo member in type.GetMembers(statics))
                {
                    if ((member is PropertyInfo || member is FieldInfo) && member.Name.EndsWith("instance", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // Finds a component type by its name (with or without namespace), the app's own types first.
        public static Type FindComponentType(string typeName)
        {
            // A null or empty name gives null.
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            // Built once; assemblies loaded after the first call are not seen.
            if (componentTypes == null)
            {
                componentTypes = new Dictionary<string, Type>();
                Assembly appAssembly = typeof(PrefabTemplates).Assembly;
                // The app's assembly goes first, so it takes the short names. Another assembly's
                // type with the same short name is reachable only by its full name.
                AddComponentTypes(appAssembly);
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly != appAssembly)
                    {
                        AddComponentTypes(assembly);
                    }
                }
            }

            Type type;
            componentTypes.TryGetValue(typeName, out type);
            return type;
        }

        /// <summary>
        /// Adds each concrete, non-generic component type under its short name and its full name,
        /// keeping the first type to claim a name.
        /// </summary>
        private static void AddComponentTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // On a partial load, Types holds null for each type that failed, hence the null
                // check below.
                types = ex.Types;
            }

            for (int i = 0; i < types.Length; i++)
            {
                Type type = types[i];
                // Abstract types and generic definitions cannot be added as components, so their
                // names never resolve.
                if (type == null || type.IsAbstract || type.IsGenericTypeDefinition || !typeof(Component).IsAssignableFrom(type))
                {
                    continue;
                }
                if (!componentTypes.ContainsKey(type.Name))
                {
                    componentTypes.Add(type.Name, type);
                }
                if (!string.IsNullOrEmpty(type.FullName) && !componentTypes.ContainsKey(type.FullName))
                {
                    componentTypes.Add(type.FullName, type);
                }
            }
        }
    }
}
