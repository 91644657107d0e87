/*
 * Shows modal confirmation dialogs in the VR scene one at a time. Requests are ranked by priority,
 * and the ones that must wait sit in per-priority queues until the visible dialog closes. The
 * public OpenDialog overloads all funnel into one core overload, which honors saved
 * don't-show-again choices, drops a repeat of the visible id, queues or displaces dialogs, records
 * the request in currentDialogData, and starts a coroutine that builds or reuses one cached layout
 * instance per DialogType. Button presses come back through OnDialogConfirmed or OnDialogCanceled,
 * which run the caller's action, close the dialog by id and open the next queued request. A
 * separate path keeps standalone home dialogs created from a serialized prefab and tracked by
 * GameObject, and the class also places a performance HUD under the camera head object.
 */
using CommonComponent.Caress.Unity;
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VerseHomeUI;
using VRMeeting.Menu;
using VRMeeting.PlacedObjects;
using VRMeeting.UI;

namespace VRMeeting.Dialog
{
    /// <summary>
    /// Dialog ids are plain strings compared with ==. The same id suppresses a repeat of the
    /// visible dialog, deduplicates a priority queue, keys the saved don't-show-again entry and
    /// selects what CloseDialog(string) closes. Two features sharing one id therefore act on each
    /// other's dialogs.
    /// </summary>
    public class VRMeetingDialogManager : MonoBehaviour
    {
        /// <summary>
        /// Dialog id for quit app and do sign out
        /// </summary>
        public const string DialogIdQuitAppAndSignOut = "QuitAppAndSignOutDialog";

        /// <summary>
        /// Dialog id for leave meeting
        /// </summary>
        public const string DialogIdLeaveMeeting = "LeaveMeetingDialog";

        /// <summary>
        /// Dialog id for clear note
        /// </summary>
        public const string DialogIdClearNote = "ClearNoteDialog";

        /// <summary>
        /// Dialog id for upload and clear note
        /// </summary>
        public const string DialogIdUploadAndClearNote = "UploadAndClearNoteDialog";

        /// <summary>
        /// Dialog id for clean room
        /// </summary>
        public const string DialogIdCleanRoom = "ClearRoom";

        /// <summary>
        /// Dialog id for switch camera
        /// </summary>
        public const string DialogIdSwitchCamera = "SwitchCameraDialog";

        /// <summary>
        /// Dialog id for reset settings
        /// </summary>
        public const string DialogIdResetSettings = "ResetSettingsDialog";

        /// <summary>
        /// Dialog id for reset later settings, when enter room, but not accept enter by call.
        /// </summary>
        public const string DialogIdLaterResetSettings = "ResetLaterSettingsDialog";

        /// <summary>
        /// Dialog id for location permission
        /// </summary>
        public const string DialogIdLocationPermission = "LocationPermissionDialog";

        /// <summary>
        /// Dialog id for detect different height
        /// </summary>
        public const string DialogIdDetectDifferentHeight = "DetectDifferentHeightDialog";

        /// <summary>
        /// Dialog id for version check
        /// </summary>
        public const string DialogIdVersionCheck = "VersionCheckDialog";

        /// <summary>
        /// Dialog id for clear whiteboard canvas
        /// </summary>
        public const string DialogIdClearWhiteboardCanvas = "ClearWhiteboardCanvasDialog";

        /// <summary>
        /// Dialog id for delete whiteboard
        /// </summary>
        public const string DialogIdDeleteWhiteboard = "DeleteWhiteboardDialog";

        /// <summary>
        /// Dialog id for enable hand tracking
        /// </summary>
        public const string DialogIdEnableHandTracking = "EnableHandTrackingDialog";

        /// <summary>
        /// Dialog id for enter 360 mode when private talk
        /// </summary>
        public const string DialogIdStopPrivateTalkWhenEnter360Mode = "StopPrivateTalkDialogWhenEnter360Mode";

        /// <summary>
        /// Dialog id for enter 360 mode
        /// </summary>
        public const string DialogIdEnter360Mode = "Enter360ModeDialog";

        /// <summary>
        /// Dialog id for enter 360 mode can rejoin
        /// </summary>
        public const string DialogIdEnter360ModeCanRejoin = "Enter360ModeCanRejoinDialog";

        /// <summary>
        /// Dialog id for chair disclaimer
        /// </summary>
        public const string DialogIdChairDisclaimer = "ChairDisclaimerDialog";

        /// <summary>
        /// value of dialog option : ok
        /// </summary>
        public const string DialogOptionOk = "DialogOptionOk";

        /// <summary>
        /// value of dialog option : cancel
        /// </summary>
        public const string DialogOptionCancel = "DialogOptionCancel";

        /// <summary>
        /// Dialog id for Upgrade
        /// </summary>
        public const string DialogIdUpgrade = "DialogUpgrade";

        public const string DialogIdRoomInfoForHostCode = "RoomInfoForHostCodeDialogue";

        public const string DialogIdRoomInfoForGuestCode = "RoomInfoForGuestCodeDialogue";

        /// <summary>
        /// for the case that owner is in a private office and MPC turns to suspended
        /// </summary>
        public const string DialogIdPersonalOfficeOwnerSuspendTimeout = "PersonalOfficeOwnerSuspendTimeoutDialog";


        /// <summary>
        /// Dialog id for 3dmodel's auto rotate
        /// </summary>
        public const string DialogId3dModelDisableAutoRotate = "3dModelDisableAutoRotateDialog";

        public const string DialogIdInternetNotReachable = "InternetNotReachableDialog";

        /// <summary>
        /// Dialog id for Reconnect
        /// </summary>
        public const string DialogIdReconnect = "ReconnectDialog";

        /// <summary>
        /// Dialog id for FailedToConnect
        /// </summary>
        public const string DialogIdFailedToConnect = "FailedToConnectDialog";

        /// <summary>
        /// Dialog id for FailedRefreshToken
        /// </summary>
        public const string DialogIdFailedRefreshToken = "FailedRefreshTokenDialog";

        /// <summary>
        /// Dialog id for FileRequestError
        /// </summary>
        public const string DialogIdFileRequestError = "FileRequestErrorDialog";

        /// <summary>
        /// Dialog id for cloud storage not access(not an owner).
        /// </summary>
        public const string DialogIdCloudStorageAccessFalse = "CloudStorageAccessFalseDialog";

        /// <summary>
        /// Dialog id for Multiple device login
        /// </summary>
        public const string DialogIdMultipleDeviceLogin = "MultipleDeviceLoginDialog";

        /// <summary>
        /// Dialog id for resume to join last room
        /// </summary>
        public const string DialogIdResumeToJoinLastRoom = "ResumeToJoinLastRoomDialog";

        /// <summary>
        /// Dialog id for enter private office with error
        /// </summary>
        public const string DialogIdGetRemainingTimeError = "GetRemainingTimeErrorDialog";

        /// <summary>
        /// Dialog id for enter vfb account but has no access right
        /// </summary>
        public const string DialogIdVfbAccountHasNoAccessRight = "VfbAccountHasNoAccessRightDialog";

        public const string DialogIdAskOpenViveBrowser = "OpenViveBrowser";

        public const string DialogIdModel3DConfirmDialogBox = "Model3DConfirmDialogBox";

        /// <summary>
        /// Dialog id for host remove single user
        /// </summary>
        public const string DialogIdHostRemoveSingleUser = "HostRemoveSingleUserDialog";
        /// <summary>
        /// Dialog id for host remove all users
        /// </summary>
        public const string DialogIdHostRemoveAllUsers = "HostRemoveAllUsersDialog";
        /// <summary>
        /// Dialog id for host start private talk
        /// </summary>
        public const string DialogIdHostStartPrivateTalk = "HostStartPrivateTalkDialog";

        /// <summary>
        /// Dialog id for 通訊器-快速切換-檢視在線行程-「加入Space」切換至下班
        /// </summary>
        public const string DialogIdSetToOnline = "SetToOnlineDialog";

        /// <summary>
        /// Dialog id for 通訊器-從「加入Space」進入VFB Space Dashboard
        /// </summary>
        public const string DialogIdJoinSpaceVFB = "VfbJoinSpaceDashboard";

        /// <summary>
        /// Dialog id for 通訊器-從「加入Space」進入VFB Space Dashboard-記憶牆NO FILE
        /// </summary>
        public const string DialogIdNoFileMemoryWall = "NoFileMemoryWall";

        /// <summary>
        /// Dialog id for 通訊器-從「加入Space」進入VFB Space Dashboard-公佈欄、議程
        /// </summary>
        public const string DialogIdJoinSpaceBulletinVFB = "VfbJoinSpaceBulletinAgenda";

        /// <summary>
        /// Dialog id for 登入官網，在tpc選擇有專案時會有此dialog詢問是否要在登入的瀏覽器繼續執行登入，若使用者按No會使用無登入狀態的官網
        /// </summary>
        public const string DialogIdStaySignin = "StaySignin";

        /// <summary>
        /// Dialog id for 進入獨立的VFB住宅，沒有在TPC指定要進入的container id或project id，需由使用者從 container routing 進入(可能也需要輸入密碼)
        /// </summary>
        public const string DialogIdSelectAndEnterContainerVFB = "SelectAndEnterContainerVFB";

        /// <summary>
        /// Dialog id for 切換 Org 或 建築物。
        /// </summary>
        public const string DialogIdCheckSwitchOrg = "CheckSwitchOrgDialog";

        /// <summary>
        /// Dialog id for 進入別的建築物會黑屏。
        /// </summary>
        public const string DialogIdCheckEnterBuilding = "CheckEnterBuildingDialog";

        /// <summary>
        /// 當 Owner 離開時會顯示此通知
        /// </summary>
        public const string DialogIdRoomOwnerLeft = "RoomOwnerLeftDialog";

        /// <summary>
        /// 當 Owner 將 Guest 解除為朋友並踢走時會顯示此通知
        /// </summary>
        public const string DialogIdOwnerUnfriendGuestAndKick = "OwnerUnfriendGuestAndKickDialog";

        /// <summary>
        /// 當 Guest 解除後會顯示此通知，確認後由任一Guest 擔任 Owner
        /// </summary>
        public const string DialogIdGuestUnfriendOwnerAndLeave = "GuestUnfriendOwnerAndLeaveDialog";

        public const string DialogId3DModelRemove = "Remove3DModelDialog";

        /// <summary>
        /// 當使用者按下開始聽打的按鈕時顯示此通知
        /// </summary>
        public const string DialogIdStartTranscribe = "StartTranscribeDialog";

        /// <summary>
        /// Dialog id for VIVERSE for Home Captions Setting will be turned off when entering an Open Space
        /// </summary>
        public const string DialogIdCaptionOpenSpaceTurnOff = "CaptionOpenSpaceTurnOffDialog";

        public const string DialogIdEnterImage360Mode = "EnterImage360ModeDialog";

        /// <summary>
        /// Dialog id for 299 'The Public Space is close in 1 minute'
        /// </summary>
        public const string DialogIdPublicSpaceIsClosingSoon = "PublicSpaceIsClosingSoonDialog";

        /// <summary>
        /// Dialog id for VIVERSE for Home Low memory
        /// </summary>
        public const string DialogIdLowMemory = "LowMemoryDialog";

        /// <summary>
        /// The icon type matters only to OpenViverseDialogCoroutine; the menu-controller coroutine
        /// never receives it.
        /// </summary>
        public enum DialogIconType
        {
            None,
            Ok,
            Error,
            Warning,
            ViveBrowser
        }

        /// <summary>
        /// Priorities are compared by numeric order, from Info 0 up to Boundary 4, so declaration
        /// order is the ranking. For example, a visible Error (3) makes a new Warning (1) wait in
        /// the queue, while a new Error arriving over a visible Warning displaces it.
        /// </summary>
        public enum DialogPriority
        {
            Info,
            Warning,
            Confirm,
            Error,
            Boundary
        }

        /// <summary>
        /// Members 0 to 4 are built by OpenDialogCoroutine from the menu-controller prefabs, and 5
        /// to 9 by OpenViverseDialogCoroutine. The Altatro aliases share the values of their
        /// counterparts, so they select the same cached instances and dictionary keys.
        /// </summary>
        public enum DialogType
        {
            Confirm,
            ConfirmCancel,
            ConfirmWithCheckBox,
            ConfirmCancelWithCheckBox,
            ConfirmCancelWithCheckBoxOption,
            /// <summary>
            /// This member opens the range that OpenDialog tests with &lt;=, and ViverseNoButton
            /// closes it. A member declared outside those two bounds would be routed to
            /// OpenDialogCoroutine instead.
            /// </summary>
            ViverseConfirm,
            ViverseConfirmCancel,
            ViverseConfirmCancelWithCheckBoxOption,
            ViverseConfirmWithCheckBox,
            ViverseNoButton,

            // Altatro names of the Viverse layouts
            AltatroConfirm = ViverseConfirm,
            AltatroConfirmCancel = ViverseConfirmCancel,
            AltatroConfirmCancelWithCheckBoxOption = ViverseConfirmCancelWithCheckBoxOption,
            AltatroConfirmWithCheckBox = ViverseConfirmWithCheckBox,
            AltatroNoButton = ViverseNoButton,
        }

        /// <summary>
        /// Dialog option names, also used as dialog ids
        /// </summary>
        public static class DialogOption
        {
            /// <summary>
            /// These mirror the outer constants so callers can write DialogOption.DialogOptionOk.
            /// OpenDialog compares the option saved with a don't-show-again choice against exactly
            /// these strings.
            /// </summary>
            public const string DialogOptionOk = VRMeetingDialogManager.DialogOptionOk;
            public const string DialogOptionCancel = VRMeetingDialogManager.DialogOptionCancel;
        }

        /// <summary>
        /// VIVERSE Dialog
        /// </summary>
        public class CommonMessageVariable
        {
            /// <summary>
            /// If or not to apply localization on the value.
            /// </summary>
            public bool IsSupportLocalization { get; }

            /// <summary>
            /// The target value (before output translation process) of the variable.
            /// </summary>
            public string TheTextValue { get; }

            public CommonMessageVariable(string theTextValue, bool isSupportLocalization = false)
            {
                TheTextValue = theTextValue;
                IsSupportLocalization = isSupportLocalization;
            }

            public string OutputString()
            {
                // Localizes only when the flag is set and a LanguageManager instance exists.
                // Otherwise the stored text is returned unchanged, including when localization was
                // requested but no instance is loaded, so a key can then surface as raw text.
                if (IsSupportLocalization && LanguageManager.Instance != null)
                {
                    return LanguageManager.Instance.GetTextValue(TheTextValue);
                }
                else
                {
                    return TheTextValue;
                }
            }
        }

        /// <summary>
        /// VIVERSE Dialog
        /// </summary>
        public class CommonMessageAdditionString
        {
            /// <summary>
            /// Target value before receiving any wildcard value replacement.
            /// </summary>
            public string ThePatternText { get; }

            /// <summary>
            /// A collection of CommonVariable contains to-be-inserted wildcard values.
            /// </summary>
            public CommonMessageVariable[] Variables { get; }

            public CommonMessageAdditionString(string patternText, CommonMessageVariable[] variables)
            {
                ThePatternText = patternText;
                Variables = variables;
            }

            /// <summary>
            /// Each variable is resolved through its own OutputString, in array order, and the
            /// results fill the pattern's placeholders. Example: pattern "{0} / {1}" with
            /// unlocalized variables "3" and "5" gives "3 / 5".
            /// </summary>
            public string OutputString()
            {
                // The result is an empty string, not the pattern, when the pattern is null or
                // empty or there are no variables. A pattern without placeholders therefore still
                // needs at least one variable to appear.
                if (string.IsNullOrEmpty(ThePatternText) || Variables == null || Variables.Length == 0)
                {
                    return "";
                }

                List<string> param_list = new List<string>();

                // Every element must be non-null. The pattern's highest placeholder index must
                // also be below Variables.Length, or string.Format throws a FormatException; for
                // example, "{2}" with two variables fails.
                foreach (CommonMessageVariable var in Variables)
                {
                    param_list.Add(var.OutputString());
                }

                return string.Format(ThePatternText, param_list.ToArray());
            }
        }

        /// <summary>
        /// Extra world-space offset, used only when a menu-controller dialog opens without
        /// alwaysMoveInFrontOfPlayer. It is added on top of the head position and MenuUtil's
        /// front-relative position at the 2.5f argument.
        /// </summary>
        [SerializeField]
        private Vector3 confirmMessageMenuPosOffset = Vector3.zero;

        /// <summary>
        /// Prefab instantiated by OpenViverseHomeDialogue; it must carry a ViverseHomeDialog
        /// component. When it is unset, that method logs an error and hands back null.
        /// </summary>
        [SerializeField]
        private GameObject viverseHomeDialoguePrefab;

        // for Singleton
        private static VRMeetingDialogManager dialogManager;

        /// <summary>
        /// Standalone dialogs created by OpenViverseHomeDialogue, keyed by their GameObject.
        /// IsViverseHomeDialogueOpen searches only this map, so dialogs shown through OpenDialog
        /// are never found here.
        /// </summary>
        private Dictionary<GameObject, ViverseHomeDialog> dicDialog =
            new Dictionary<GameObject, ViverseHomeDialog>();

        // for dialog queue
        private Dictionary<DialogPriority, List<DialogData>> waitForPopupDialogs =
            new Dictionary<DialogPriority, List<DialogData>>();

        /// <summary>
        /// The request currently shown or being built; null means nothing is active. OpenDialog
        /// mutates this object in place for each new request, which is why a displaced request is
        /// copied before its fields are overwritten. waitForPopupDialogs holds the waiting
        /// requests, one first-in-first-out list per priority.
        /// </summary>
        private DialogData currentDialogData = null;
        /// <summary>
        /// One cached instance per menu-controller DialogType, created on first use and reused
        /// afterwards. The keys are seeded with null so that indexer reads in the coroutine and in
        /// CloseDialog find these five types present.
        /// </summary>
        private Dictionary<DialogType, CommonConfirmMessageMenuController> dialogMenuControllers =
            new Dictionary<DialogType, CommonConfirmMessageMenuController>()
            {
                { DialogType.Confirm, null },
                { DialogType.ConfirmCancel, null },
                { DialogType.ConfirmWithCheckBox, null },
                { DialogType.ConfirmCancelWithCheckBox, null },
                { DialogType.ConfirmCancelWithCheckBoxOption, null }
            };

        /// <summary>
        /// Same caching for the five home-dialog layouts. Three of them share one prefab, but each
        /// type still gets its own instance under its own key.
        /// </summary>
        private Dictionary<DialogType, ViverseHomeDialog> viverseDialogControllers =
            new Dictionary<DialogType, ViverseHomeDialog>()
            {
                { DialogType.ViverseConfirm, null },
                { DialogType.ViverseConfirmCancel, null },
                { DialogType.ViverseConfirmCancelWithCheckBoxOption, null },
                { DialogType.ViverseConfirmWithCheckBox, null },
                { DialogType.ViverseNoButton, null }
            };

        /// <summary>
        /// Created once by ShowPerformanceInfoHud in VR mode and kept for later calls.
        /// </summary>
        private GameObject performanceHud = null;

        //
        // Singleton
        // get instance
        //
        public static VRMeetingDialogManager instance
        {
            get
            {
                // The lookup runs only when the cached reference is missing or points at a
                // destroyed object, because Unity's bool conversion treats destroyed objects as
                // false.
                if (!dialogManager)
                {
                    dialogManager = FindObjectOfType(typeof(VRMeetingDialogManager)) as VRMeetingDialogManager;
                    // When no manager is found, an error is logged and null is returned; the next
                    // call of the getter searches again.
                    if (!dialogManager)
                    {
                        Debug.LogError("There need to be one active VRMeetingDialogManager script on a GameObject in your scene.");
                    }
                }

                return dialogManager;
            }
        }

        /// <summary>
        /// Replaces whatever dialog the caller's reference points at. The old dialog is destroyed
        /// first, then a fresh prefab instance is registered in dicDialog and written back through
        /// the ref. An empty id leaves the prefab's own id as it is.
        /// </summary>
        public void OpenViverseHomeDialogue(ref ViverseHomeDialog controller, string dialogueID = "")
        {
            if (viverseHomeDialoguePrefab != null)
            {
                DestroyViverseHomeDialogue(ref controller);

                GameObject dialogue = Object.Instantiate(viverseHomeDialoguePrefab);
                ViverseHomeDialog comp = dialogue.GetComponent<ViverseHomeDialog>();
                if (string.IsNullOrEmpty(dialogueID) == false)
                {
                    comp.SetDialogId(dialogueID);
                }

                // Each Instantiate returns a new GameObject, so this key is never already present
                // and Add cannot meet a duplicate.
                dicDialog.Add(dialogue, comp);
                controller = comp;
            }
            else
            {
                Debug.LogError("[VRMeetingDialogManager]: OpenViverseHomeDialogue : Error : viverseHomeDialoguePrefab is null");
                // In this branch the caller's reference is set to null without destroying the
                // instance it pointed at before.
                controller = null;
            }
        }

        public void DestroyViverseHomeDialogue(ref ViverseHomeDialog controller)
        {
            // A null reference makes this a no-op, so calling it twice on the same variable is
            // harmless because the first call nulls it through the ref.
            if (controller != null)
            {
                if (dicDialog.ContainsKey(controller.gameObject) == true)
                {
                    dicDialog.Remove(controller.gameObject);
                }

                // The dialog is notified before its GameObject is scheduled for destruction;
                // Unity's Destroy takes effect at the end of the frame, not immediately.
                controller.NotifyViewerCloseUi();

                Destroy(controller.gameObject);

                controller = null;
            }
        }

        public bool IsViverseHomeDialogueOpen(string inDialogueId)
        {
            Debug.Log("[VRMeetingDialogManager][IsViverseHomeDialogueOpen] Try to find dialogue id : " + inDialogueId);

            // A null or empty id always reports false, without scanning.
            if (string.IsNullOrEmpty(inDialogueId) == false)
            {
                foreach (var data in dicDialog)
                {
                    // This is a linear scan comparing ids, and the first match ends it.
                    if (data.Value.GetDialogId() == inDialogueId)
                    {
                        Debug.Log("[VRMeetingDialogManager][IsViverseHomeDialogueOpen] Dialogue id : " + inDialogueId + " exist");
                        return true;
                    }
                }
            }

            Debug.Log("[VRMeetingDialogManager][IsViverseHomeDialogueOpen] Dialogue id : " + inDialogueId + " not found");
            return false;
        }

        public bool IsAltatroHomeDialogueOpen(string inDialogueId)
        {
            // Gives the same answer as IsViverseHomeDialogueOpen.
            return IsViverseHomeDialogueOpen(inDialogueId);
        }

        public bool IsAnyDialogOpened()
        {
            // Counts only the cached layouts in the two maps, and only when they are active in the
            // hierarchy. Standalone dialogs from OpenViverseHomeDialogue or InstantiateDialog
            // never make this true.
            if (dialogMenuControllers != null)
            {
                foreach (var controller in dialogMenuControllers)
                {
                    if (controller.Value != null && controller.Value.gameObject.activeInHierarchy == true)
                    {
                        return true;
                    }
                }
            }

            if (viverseDialogControllers != null)
            {
                foreach (var controller in viverseDialogControllers)
                {
                    if (controller.Value != null && controller.Value.gameObject.activeInHierarchy == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Display dialog
        /// </summary>
        /// <param name="priority">dialog priority</param>
        /// <param name="dialogType">dialog layout type</param>
        /// <param name="messageBoxTitleLocalizationKey">language key for title content</param>
        /// <param name="messageBoxContentLocalizationKey">language key for message content</param>
        /// <param name="confirmButtonCallback">request callback for Confirm button callback</param>
        /// <param name="cancelButtonCallback">request callback for Cancel button callback</param>
        /// <param name="alwaysMoveInFrontOfPlayer">always move message box in front of player</param>
        /// <param name="useStringFormatInMsg">use string format to add parameter string in message</param>
        /// <param name="msgParms">msg parameters in string</param>
        public void OpenDialog(string dialogId, DialogPriority priority, DialogType dialogType,
            string messageBoxTitleLocalizationKey, string messageBoxContentLocalizationKey,
            System.Action confirmButtonCallback = null, System.Action cancelButtonCallback = null,
            bool alwaysMoveInFrontOfPlayer = true, bool useStringFormatInMsg = false, string[] msgParms = null,
            CommonMessageAdditionString[] additionStrings = null)
        {
            // A button label key is supplied only for buttons that have a callback. An empty key
            // leaves the layout's existing button text in place in both coroutines.
            var confirmBtnKey = (confirmButtonCallback != null) ? "STRING_MessageMenu_Btn_OK" : "";
            var cancelBtnKey = (cancelButtonCallback != null) ? "STRING_MessageMenu_Btn_Cancel" : "";

            // Forwards to the core overload with no icon and no title parameters.
            OpenDialog(dialogId, priority, dialogType, messageBoxTitleLocalizationKey,
                messageBoxContentLocalizationKey, confirmBtnKey, cancelBtnKey,
                confirmButtonCallback, cancelButtonCallback,
                alwaysMoveInFrontOfPlayer, useStringFormatInMsg, msgParms,
                DialogIconType.None, null, additionStrings);
        }

        /// <summary>
        /// Open dialog, lower-left / lower-right button form (lower left: cancel, lower right: confirm).
        /// </summary>
        public void OpenDialog(string inDialogId, DialogPriority inPriority, DialogType inType,
            string inTitle, string inTitleLanKey, string inMessageLanKey, string inLowerLeftButtonLanKey,
            System.Action inLowerLeftCallback, System.Action inLowerRightCallback,
            bool isAnchoredRoomDialog, bool isDisplayInViverse, string[] inMsgParams,
            DialogIconType inIconType)
        {
            // A non-empty language key wins over the literal title text; otherwise the literal is
            // passed where a key is expected.
            var titleKey = string.IsNullOrEmpty(inTitleLanKey) ? inTitle : inTitleLanKey;
            // Lower-right is the confirm button and lower-left the cancel button, so the two
            // callbacks are swapped into confirm/cancel order below. The lower-left label key is
            // forwarded as given even when its callback is null.
            var confirmBtnKey = (inLowerRightCallback != null) ? "STRING_MessageMenu_Btn_OK" : "";

            // An anchored room dialog is passed as one that does not move in front of the player.
            // Message formatting is switched on exactly when parameters are supplied.
            OpenDialog(inDialogId, inPriority, inType, titleKey, inMessageLanKey,
                confirmBtnKey, inLowerLeftButtonLanKey,
                inLowerRightCallback, inLowerLeftCallback,
                !isAnchoredRoomDialog, inMsgParams != null, inMsgParams,
                inIconType, null, null);
        }

        /// <summary>
        /// Open dialog with the callbacks named as the context menus name them. This manager keeps its dialogs across
        /// scenes and draws no background dimmer, so isDestroyOnSceneChange and enableBackgroundDimmer change nothing here.
        /// </summary>
        public void OpenDialog(string dialogId, DialogPriority priority, DialogType dialogType,
            string titleLocaleKey, string messageLocaleKey, string confirmButtonLocaleKey, string cancelButtonLocaleKey,
            System.Action onConfirm, System.Action onCancel, bool isDestroyOnSceneChange, bool enableBackgroundDimmer,
            string[] msgParams, DialogIconType iconType, string[] titleParams)
        {
            // Formatting is switched on exactly when msgParams is non-null, and the dialog always
            // opens in front of the player.
            OpenDialog(dialogId, priority, dialogType, titleLocaleKey, messageLocaleKey, confirmButtonLocaleKey,
                cancelButtonLocaleKey, onConfirm, onCancel, true, msgParams != null, msgParams, iconType, titleParams, null);
        }

        /// <summary>
        /// Open an information dialog with one (confirm) button that only closes it.
        /// </summary>
        public void OpenDialog(string dialogId, DialogPriority priority, DialogType dialogType,
            string messageBoxTitleLocalizationKey, string messageBoxContentLocalizationKey,
            string messageBoxConfirmButtonLocalizationKey)
        {
            // No callbacks are attached, so the confirm button only closes the dialog through
            // OnDialogConfirmed, after which any queued dialog pops up.
            OpenDialog(dialogId, priority, dialogType, messageBoxTitleLocalizationKey, messageBoxContentLocalizationKey,
                messageBoxConfirmButtonLocalizationKey, "", null, null, true, false, null, DialogIconType.None, null, null);
        }

        /// <summary>
        /// Open dialog with its locale keys and actions named as the login flow names them.
        /// </summary>
        public void OpenDialog(string dialogId, DialogPriority priority, DialogType dialogType,
            string titleLocaleKey, string messageLocaleKey, string confirmButtonLocaleKey, string cancelButtonLocaleKey,
            System.Action confirmedAction, System.Action canceledAction)
        {
            // Uses the defaults: follows the player, no message formatting, no icon, no title
            // parameters.
            OpenDialog(dialogId, priority, dialogType, titleLocaleKey, messageLocaleKey, confirmButtonLocaleKey,
                cancelButtonLocaleKey, confirmedAction, canceledAction, true, false, null, DialogIconType.None, null, null);
        }

        public void OpenDialog(string dialogId, DialogPriority priority, DialogType dialogType,
            string messageBoxTitleLocalizationKey, string messageBoxContentLocalizationKey,
            string messageBoxConfirmButtonLocalizationKey, string messageBoxCancelButtonLocalizationKey,
            System.Action confirmButtonCallback, System.Action cancelButtonCallback = null,
            bool alwaysMoveInFrontOfPlayer = true, bool useStringFormatInMsg = false,
            string[] msgParms = null, DialogIconType dialogIconType = DialogIconType.None, string[] titleParms = null,
            CommonMessageAdditionString[] additionStrings = null)
        {
            // Checks run in a fixed order. A saved don't-show-again choice answers the request
            // without showing it, and a repeat of the visible id is dropped. A visible dialog of
            // strictly higher priority makes the request wait; one of equal or lower priority is
            // copied back into the queue and closed. Only then does the request become
            // currentDialogData, and one coroutine builds it a frame later.
            Debug.Log("[VRMeetingDialogManager][OpenDialog] " + dialogId);

            // If don't show again has been set, do not pop up this message box.
            if (IsCheckBoxDialog(dialogType))
            {
                // Only the five checkbox layouts consult saved settings; every other type skips
                // this block entirely.
                var option = "";
                if (GetDontShowAgain(dialogId, out option))
                {
                    // Layouts without a stored option always answer with the confirm action.
                    if (dialogType == DialogType.ConfirmWithCheckBox ||
                        dialogType == DialogType.ConfirmCancelWithCheckBox ||
                        dialogType == DialogType.ViverseConfirmWithCheckBox)
                    {
                        Debug.Log("[VRMeetingDialogManager][OpenDialog] Don't Show Again is set. Do not open dialog and call confirmButtonCallback");

                        if (confirmButtonCallback != null)
                        {
                            confirmButtonCallback();
                        }
                    }
                    else if (dialogType == DialogType.ConfirmCancelWithCheckBoxOption ||
                             dialogType == DialogType.ViverseConfirmCancelWithCheckBoxOption)
                    {
                        // Layouts with an option replay the saved choice: DialogOptionOk runs
                        // confirm, DialogOptionCancel runs cancel, and any other saved string runs
                        // neither.
                        if (option == DialogOptionOk)
                        {
                            Debug.Log("[VRMeetingDialogManager][OpenDialog] Don't Show Again is set. Do not open dialog and call confirmButtonCallback");

                            if (confirmButtonCallback != null)
                            {
                                confirmButtonCallback();
                            }
                        }
                        else if (option == DialogOptionCancel)
                        {
                            Debug.Log("[VRMeetingDialogManager][OpenDialog] Don't Show Again is set. Do not open dialog and call cancelButtonCallback");

                            if (cancelButtonCallback != null)
                            {
                                cancelButtonCallback();
                            }
                        }
                    }

                    // Returns in every don't-show-again case, leaving currentDialogData and the
                    // queue untouched and showing nothing.
                    return;
                }
            }


            // A null or empty id never counts as a repeat, so id-less requests displace one
            // another as ordinary requests. The same id sitting in the queue but not visible is
            // not caught here.
            if (currentDialogData != null && !string.IsNullOrEmpty(dialogId) && currentDialogData.dialogId == dialogId)
            {
                Debug.Log("[VRMeetingDialogManager][OpenDialog] Dialog has been showed: " + dialogId);
                return;
            }

            // 判斷當前是否存在優先度更高的訊息盒
            if (IsHighPriorityDialogAppeared(priority))
            {
                Debug.Log("[VRMeetingDialogManager][OpenDialog] High priority dialog showed. Queue the new dialog: " + dialogId);
                // QueueDialog ignores a request whose id is already waiting at the same priority,
                // so a caller that repeats a blocked request does not pile up copies.
                QueueDialog(dialogId, priority, dialogType,
                    messageBoxTitleLocalizationKey, messageBoxContentLocalizationKey,
                    messageBoxConfirmButtonLocalizationKey, messageBoxCancelButtonLocalizationKey,
                    confirmButtonCallback, cancelButtonCallback,
                    alwaysMoveInFrontOfPlayer, useStringFormatInMsg, msgParms,
                    dialogIconType, titleParms, additionStrings);

                return;
            }

            // show new diglog if priority of the new one == priority of the old one
            // or higher than the old one
            if (currentDialogData != null && currentDialogData.dialogPriority <= priority)
            {
                // The displaced request is queued as a copy because currentDialogData itself is
                // reused and overwritten just below. It goes to the back of its priority list
                // without an id check. Example: visible Warning A, new Warning B; A is copied into
                // the Warning queue, its layout is closed and B is shown, and when B closes A pops
                // up again.
                Debug.Log("[VRMeetingDialogManager][OpenDialog] Previous dialog is low or same priority. Close previous dialog and add to queue: " + currentDialogData.dialogId);
                QueueDialog(new DialogData(currentDialogData));
                // This closes the layout of the displaced type. If the new request uses the same
                // DialogType, the coroutine reuses that same instance next frame.
                CloseDialog(currentDialogData.dialogType);
            }

            // Null here means nothing was showing or the previous request was cleared; otherwise
            // the existing object is filled in place.
            if (currentDialogData == null)
            {
                currentDialogData = new DialogData();
            }

            currentDialogData.dialogId = dialogId;
            currentDialogData.dialogPriority = priority;
            currentDialogData.dialogType = dialogType;
            currentDialogData.dialogTitleLocalizationKey = messageBoxTitleLocalizationKey;
            currentDialogData.dialogContentLocalizationKey = messageBoxContentLocalizationKey;

            currentDialogData.confirmButtonCallback = confirmButtonCallback;
            currentDialogData.cancelButtonCallback = cancelButtonCallback;

            currentDialogData.confirmButtonLocalizationKey = messageBoxConfirmButtonLocalizationKey;
            currentDialogData.cancelButtonLocalizationKey = messageBoxCancelButtonLocalizationKey;

            currentDialogData.alwaysMoveInFrontOfPlayer = alwaysMoveInFrontOfPlayer;
            currentDialogData.useStringFormatInMsg = useStringFormatInMsg;
            currentDialogData.msgParms = msgParms;

            currentDialogData.dialogIconType = dialogIconType;
            currentDialogData.titleParms = titleParms;
            currentDialogData.additionStrings = additionStrings;

            Debug.Log("[VRMeetingDialogManager][OpenDialog] Call open dialog coroutine.");

            // 判斷呼叫的對話視窗類型，決定由原生對話視窗或是Viverse對話視窗來顯示
            if (DialogType.ViverseConfirm <= dialogType && dialogType <= DialogType.ViverseNoButton)
            {
                // Types ViverseConfirm (5) through ViverseNoButton (9) take this path. For
                // example, ViverseConfirmCancel (6) lies in the range, while
                // ConfirmCancelWithCheckBoxOption (4) goes to OpenDialogCoroutine.
                Debug.Log("[VRMeetingDialogManager][OpenDialog] Viverse omni style.");
                StartCoroutine(OpenViverseDialogCoroutine(dialogId, dialogType,
                messageBoxTitleLocalizationKey, messageBoxContentLocalizationKey,
                messageBoxConfirmButtonLocalizationKey, messageBoxCancelButtonLocalizationKey,
                confirmButtonCallback, cancelButtonCallback,
                alwaysMoveInFrontOfPlayer, dialogIconType, msgParms, titleParms, additionStrings));
            }
            else
            {
                // This path receives no icon, title parameters or addition strings; only the other
                // coroutine applies those.
                StartCoroutine(OpenDialogCoroutine(dialogId, dialogType,
                messageBoxTitleLocalizationKey, messageBoxContentLocalizationKey,
                messageBoxConfirmButtonLocalizationKey, messageBoxCancelButtonLocalizationKey,
                confirmButtonCallback, cancelButtonCallback,
                alwaysMoveInFrontOfPlayer, useStringFormatInMsg, msgParms));
            }
        }

        private IEnumerator OpenDialogCoroutine(string dialogId, DialogType dialogType,
            string messageBoxTitleLocalizationKey, string messageBoxContentLocalizationKey,
            string messageBoxConfirmButtonLocalizationKey, string messageBoxCancelButtonLocalizationKey,
            System.Action confirmButtonCallback,
            System.Action cancelButtonCallback = null, bool alwaysMoveInFrontOfPlayer = false,
            bool useStringFormatInMsg = false, string[] msgParms = null)
        {
            // The one-frame wait comes before any object is touched. Until the layout exists,
            // IsHighPriorityDialogAppeared treats the current request as having no object, so it
            // cannot block a newcomer.
            yield return null;

            Debug.Log("[VRMeetingDialogManager][OpenDialogCoroutine] Open dialog: " + dialogId);

            // if no instance of dialog, Instantiate it on run time
            if (dialogMenuControllers[dialogType] == null)
            {
                // The prefab is chosen per type. The two checkbox cancel variants share a prefab
                // but are cached under separate keys, so each gets its own instance.
                GameObject dialogPrefab = null;
                switch (dialogType)
                {
                    case DialogType.Confirm:
                        dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                            .MenuPrefabsCategory.confirmMessageMenuPrefab;
                        break;

                    case DialogType.ConfirmCancel:
                        dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                            .MenuPrefabsCategory.confirmOrCancelMessageMenuPrefab;
                        break;

                    case DialogType.ConfirmWithCheckBox:
                        dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                            .MenuPrefabsCategory.confirmMessageMenuWithCheckBoxPrefab;
                        break;

                    case DialogType.ConfirmCancelWithCheckBox:
                    case DialogType.ConfirmCancelWithCheckBoxOption:
                        dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                            .MenuPrefabsCategory.confirmOrCancelMessageMenuWithCheckBoxPrefab;
                        break;

                    default:
                        Debug.LogError("[VRMeetingDialogManager][DisplayDialogCoroutine] Invalid dialog type.");
                        yield break;
                }

                // This is the first placement only: in front of the player at the 2.5f argument
                // when following, otherwise the fixed world point (0, 1.6, 2.0). The 180 degree
                // yaw given to Instantiate is replaced by the LookAt that follows.
                Vector3 initPos = alwaysMoveInFrontOfPlayer ?
                    VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(2.5f) :
                    new Vector3(0, 1.6f, 2.0f);

                GameObject goDialog =
                    Object.Instantiate(dialogPrefab, initPos, Quaternion.Euler(0, 180, 0));
                // The prefab must carry CommonConfirmMessageMenuController; this cached reference
                // is what later requests reuse and what CloseDialog(DialogType) closes.
                dialogMenuControllers[dialogType] = goDialog.GetComponent<CommonConfirmMessageMenuController>();
                dialogMenuControllers[dialogType].transform.LookAt(
                    VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerLookAtPosition(
                        dialogMenuControllers[dialogType].transform));
            }
            else if (alwaysMoveInFrontOfPlayer)
            {
                // A reused instance is moved only when it should follow the player; otherwise it
                // reopens where it last stood.
                dialogMenuControllers[dialogType].transform.position =
                    VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(2.5f);
                dialogMenuControllers[dialogType].transform.LookAt(
                    VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerLookAtPosition(
                        dialogMenuControllers[dialogType].transform));
            }

            // Id and type are set on every open because one instance serves consecutive requests
            // of the same type.
            dialogMenuControllers[dialogType].SetDialogId(dialogId);

            dialogMenuControllers[dialogType].SetDialogType(dialogType);

            dialogMenuControllers[dialogType].SetTitle(messageBoxTitleLocalizationKey);

            // Parameters are applied only when useStringFormatInMsg is set; msgParms is ignored
            // otherwise, even when non-null.
            if (!useStringFormatInMsg)
            {
                dialogMenuControllers[dialogType].SetMessage(messageBoxContentLocalizationKey);
            }
            else
            {
                dialogMenuControllers[dialogType].SetMessage(messageBoxContentLocalizationKey, msgParms);
            }

            // Buttons report to OnDialogConfirmed and OnDialogCanceled, never directly to the
            // caller's actions, which stay in currentDialogData. Single-button layouts get their
            // cancel hook set to null explicitly.
            if (dialogType == DialogType.Confirm || dialogType == DialogType.ConfirmWithCheckBox)
            {
                dialogMenuControllers[dialogType].SetConfirmedCallback(OnDialogConfirmed);
                dialogMenuControllers[dialogType].SetCanceledCallback(null);
            }
            else
            {
                dialogMenuControllers[dialogType].SetConfirmedCallback(OnDialogConfirmed);
                dialogMenuControllers[dialogType].SetCanceledCallback(OnDialogCanceled);
            }

            // Empty keys leave whatever label the instance already shows, which may be the one set
            // for an earlier request of this type.
            if (!string.IsNullOrEmpty(messageBoxConfirmButtonLocalizationKey))
            {
                dialogMenuControllers[dialogType].SetConfirmButtonText(messageBoxConfirmButtonLocalizationKey);
            }

            if (!string.IsNullOrEmpty(messageBoxCancelButtonLocalizationKey))
            {
                dialogMenuControllers[dialogType].SetCancelButtonText(messageBoxCancelButtonLocalizationKey);
            }

            // always follow to player
            dialogMenuControllers[dialogType].SetAlwaysMoveInFrontOfPlayer(alwaysMoveInFrontOfPlayer);
            // Following dialogs pass false with a zero target. Fixed dialogs pass true with a
            // target of head position plus the 2.5f front-relative offset plus
            // confirmMessageMenuPosOffset.
            if (alwaysMoveInFrontOfPlayer)
            {
                dialogMenuControllers[dialogType].AlwaysFollowUser(false, Vector3.zero);
            }
            else
            {
                Vector3 offset =
                    MenuUtil.GetPlayerFrontRelativePosition(2.5f) +
                    confirmMessageMenuPosOffset;
                Vector3 headPosition = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                dialogMenuControllers[dialogType].AlwaysFollowUser(true, headPosition + offset);
            }

            // show dialog
            dialogMenuControllers[dialogType].Open();
            // Only this path shows the backdrop; CloseDialog(string) hides it when the current
            // request is one of these five types.
            BackdropUiManager.instance.ShowBackdropUi(BackdropUiManager.UiLayer.VeryFront);
        }

        /// <summary>
        /// Counterpart of OpenDialogCoroutine for the home-dialog layouts, with the same one-frame
        /// delay and per-type cache. It also applies title parameters, addition strings and an
        /// icon, and it shows no backdrop. A missing prefab, unknown type or missing component ends
        /// the coroutine after logging, before anything opens.
        /// </summary>
        private IEnumerator OpenViverseDialogCoroutine(string dialogId, DialogType dialogType,
            string messageBoxTitleLocalizationKey, string messageBoxContentLocalizationKey,
            string messageBoxConfirmButtonLocalizationKey, string messageBoxCancelButtonLocalizationKey,
            System.Action confirmButtonCallback,
            System.Action cancelButtonCallback = null, bool alwaysMoveInFrontOfPlayer = false,
            DialogIconType dialogIconType = DialogIconType.None,
            string[] msgParms = null, string[] titleParms = null,
            CommonMessageAdditionString[] additionStrings = null)
        {
            yield return null;

            Debug.Log("[VRMeetingDialogManager][OpenViverseDialogCoroutine] Open dialog: " + dialogId);

            // 判斷當前使用的訊息盒類型
            if (viverseDialogControllers[dialogType] == null)
            {
                GameObject dialogPrefab = null;
                switch (dialogType)
                {
                    // Three layouts share one prefab; their buttons are switched on or off per
                    // type further down.
                    case DialogType.ViverseConfirm:
                    case DialogType.ViverseConfirmCancel:
                    case DialogType.ViverseNoButton:
                        dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                            .MenuPrefabsCategory.confirmViverseDialogPrefab;
                        break;

                    case DialogType.ViverseConfirmCancelWithCheckBoxOption:
                        dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                            .MenuPrefabsCategory.confirmOrCancelWithCheckBoxViverseDialogPrefab;
                        break;

                    case DialogType.ViverseConfirmWithCheckBox:
                        dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                            .MenuPrefabsCategory.confirmWithCheckBoxViverseDialogPrefab;
                        break;

                    default:
                        Debug.LogError("[VRMeetingDialogManager][OpenViverseDialogCoroutine] Invalid dialog type.");
                        yield break;
                }

                //確認是否有正確的物件佈署於物件池中
                if (dialogPrefab == null)
                {
                    Debug.LogError("[VRMeetingDialogManager][OpenViverseDialogCoroutine] No dialog prefab.");
                    yield break;
                }

                //根據當前的設定參數，使其顯示於玩家前方或是於指定的位置
                Vector3 initPos = alwaysMoveInFrontOfPlayer ?
                    VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(2.5f) :
                    new Vector3(0, 1.6f, 2.0f);

                // The 180 degree yaw here is overridden by the LookAt below, as in the other
                // coroutine.
                GameObject goDialog = Object.Instantiate(dialogPrefab, initPos, Quaternion.Euler(0, 180, 0));

                //判斷生成之物件是否有對應的MonoBehaviour可被使用
                viverseDialogControllers[dialogType] = goDialog.GetComponent<ViverseHomeDialog>();
                // A missing component leaves this cache entry null, so the next request of this
                // type instantiates the prefab again.
                if (viverseDialogControllers[dialogType] == null)
                {
                    Debug.LogError("[VRMeetingDialogManager][OpenViverseDialogCoroutine] ViverseHomeDialog script not found.");
                    yield break;
                }

                viverseDialogControllers[dialogType].transform.LookAt(
                    VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerLookAtPosition(
                        viverseDialogControllers[dialogType].transform));
            }
            else if (alwaysMoveInFrontOfPlayer)
            {
                viverseDialogControllers[dialogType].transform.position =
                    VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(2.5f);
                viverseDialogControllers[dialogType].transform.LookAt(
                    VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerLookAtPosition(
                        viverseDialogControllers[dialogType].transform));
            }

            viverseDialogControllers[dialogType].SetDialogId(dialogId);

            viverseDialogControllers[dialogType].SetDialogType(dialogType);

            // Title and content are passed as keys together with their parameter arrays. Unlike
            // the other path there is no formatting flag, so parameters are handed on whenever
            // they are given.
            viverseDialogControllers[dialogType].SetTitleKey(messageBoxTitleLocalizationKey, titleParms);
            viverseDialogControllers[dialogType].SetContentKey(messageBoxContentLocalizationKey, msgParms);
            viverseDialogControllers[dialogType].SetAdditionString(additionStrings);

            //設定訊息盒之回呼類型
            if (dialogType == DialogType.ViverseConfirm)
            {
                // ViverseConfirm gets only the confirm hook. ViverseNoButton gets neither, so it
                // goes away only through CloseDialog(string), CloseAllDialog or displacement by a
                // request of equal or higher priority.
                viverseDialogControllers[dialogType].SetConfirmCallback(OnDialogConfirmed);
                viverseDialogControllers[dialogType].SetCancelCallback(null);
            }
            else if (dialogType == DialogType.ViverseNoButton)
            {
                viverseDialogControllers[dialogType].SetConfirmCallback(null);
                viverseDialogControllers[dialogType].SetCancelCallback(null);
            }
            else
            {
                viverseDialogControllers[dialogType].SetConfirmCallback(OnDialogConfirmed);
                viverseDialogControllers[dialogType].SetCancelCallback(OnDialogCanceled);
            }

            //因上方設定IU之訊息盒是否含有執行動作之按鈕(部分訊息盒僅為單純的UI顯示，不包含操作按鈕)
            //於此設定顯示與否
            if (dialogType == DialogType.ViverseConfirm || dialogType == DialogType.ViverseConfirmWithCheckBox)
            {
                // ViverseConfirm and ViverseConfirmWithCheckBox show only the next button,
                // ViverseNoButton shows neither, and the cancel-capable layouts show both.
                viverseDialogControllers[dialogType].ActiveNextBtn(true);
                viverseDialogControllers[dialogType].ActiveSkipBtn(false);
            }
            else if (dialogType == DialogType.ViverseNoButton)
            {
                viverseDialogControllers[dialogType].ActiveNextBtn(false);
                viverseDialogControllers[dialogType].ActiveSkipBtn(false);
            }
            else
            {
                viverseDialogControllers[dialogType].ActiveNextBtn(true);
                viverseDialogControllers[dialogType].ActiveSkipBtn(true);
            }


            // As in the other coroutine, empty keys keep the label already on the reused instance.
            if (!string.IsNullOrEmpty(messageBoxConfirmButtonLocalizationKey))
            {
                viverseDialogControllers[dialogType].SetConfirmBtnKey(messageBoxConfirmButtonLocalizationKey);
            }

            if (!string.IsNullOrEmpty(messageBoxCancelButtonLocalizationKey))
            {
                viverseDialogControllers[dialogType].SetCancelBtnKey(messageBoxCancelButtonLocalizationKey);
            }

            //設定是否進入Follow Play(訊息盒會自動計算玩家朝向而飄浮於玩家面前)模式
            viverseDialogControllers[dialogType].SetAlwaysMoveInFrontOfPlayer(alwaysMoveInFrontOfPlayer);

            //特殊對話視窗用於啟動功能時會顯示Vive Browser Icon，而非VHomeErrorIcon之Icon物件
            if (dialogIconType == DialogIconType.None || dialogIconType == DialogIconType.ViveBrowser)
            {
                // None and ViveBrowser keep the title visible, while Ok, Error and Warning hide
                // it; ActiveIcon receives the type in both branches.
                viverseDialogControllers[dialogType].ActiveTtile(true);
                viverseDialogControllers[dialogType].ActiveIcon(dialogIconType);
            }
            else
            {
                viverseDialogControllers[dialogType].ActiveTtile(false);
                viverseDialogControllers[dialogType].ActiveIcon(dialogIconType);
            }

            viverseDialogControllers[dialogType].Open();
        }

        // Find the dialog that is using to show to the user and close it.
        public void CloseDialog(string dialogId)
        {
            // Closing by id first withdraws one queued copy of that id, so a request still waiting
            // behind a higher-priority dialog can be cancelled this way.
            Debug.Log("[VRMeetingDialogManager][CloseDialog] Close dialog: " + dialogId);

            RemoveQueuedDialog(dialogId);

            if (currentDialogData == null)
            {
                return;
            }

            // The backdrop is hidden whenever the current request is a menu-controller type,
            // before the id comparison below is made.
            if (currentDialogData.dialogType == DialogType.Confirm ||
                currentDialogData.dialogType == DialogType.ConfirmCancel ||
                currentDialogData.dialogType == DialogType.ConfirmCancelWithCheckBox ||
                currentDialogData.dialogType == DialogType.ConfirmCancelWithCheckBoxOption ||
                currentDialogData.dialogType == DialogType.ConfirmWithCheckBox)
            {
                // Hide backdrup ui if needed
                BackdropUiManager.instance.HideBackdropUi();
            }

            // Only a match with the current request closes its layout, clears currentDialogData
            // and opens the next queued request. A non-matching id changes nothing else here.
            if (currentDialogData.dialogId == dialogId)
            {
                CloseDialog(currentDialogData.dialogType);
                // currentDialogData is cleared before PopupNextDialog, so the reopened request
                // sees no current dialog and neither queues behind nor displaces anything.
                CleanCurrentDialogData();

                PopupNextDialog();
                return;
            }

            // 要關閉的dialog不存在，已經被關閉了
        }

        // this is to easy use in VT
        public CommonConfirmMessageMenuController InstantiateDialog(string dialogId, DialogPriority priority,
            DialogType dialogType, string messageBoxTitleLocalizationKey, string messageBoxContentLocalizationKey,
            System.Action confirmButtonCallback, System.Action cancelButtonCallback = null)
        {
            // Builds a fresh, uncached menu-controller dialog outside the priority system. It is
            // not stored in the maps or in currentDialogData, is neither queued nor opened, and
            // its buttons call the given actions directly instead of OnDialogConfirmed. Opening,
            // closing and destroying it therefore fall to the caller holding the returned
            // reference. Other types log and return null.
            GameObject dialogPrefab = null;
            switch (dialogType)
            {
                case DialogType.Confirm:
                    dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                        .MenuPrefabsCategory.confirmMessageMenuPrefab;
                    break;

                case DialogType.ConfirmCancel:
                    dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                        .MenuPrefabsCategory.confirmOrCancelMessageMenuPrefab;
                    break;

                case DialogType.ConfirmWithCheckBox:
                    dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                        .MenuPrefabsCategory.confirmMessageMenuWithCheckBoxPrefab;
                    break;

                case DialogType.ConfirmCancelWithCheckBox:
                case DialogType.ConfirmCancelWithCheckBoxOption:
                    dialogPrefab = VRMeetingPrefabManager.instance.CommonPrefab
                        .MenuPrefabsCategory.confirmOrCancelMessageMenuWithCheckBoxPrefab;
                    break;

                default:
                    Debug.LogError("[VRMeetingDialogManager][DisplayDialogCoroutine] Invalid dialog type.");
                    return null;
            }

            // No position or rotation is passed, so the instance starts at the prefab's own
            // transform.
            GameObject goDialog = Object.Instantiate(dialogPrefab);
            // The prefab must carry a CameraRigTracker component; it is switched off for this
            // instance only.
            goDialog.GetComponent<CameraRigTracker>().enabled = false; //關閉前方飄浮功能，不跟丟訊息盒。
            var dialogController = goDialog.GetComponent<CommonConfirmMessageMenuController>();
            dialogController.SetDialogId(dialogId);
            dialogController.SetDialogType(dialogType);
            dialogController.SetTitle(messageBoxTitleLocalizationKey);
            dialogController.SetMessage(messageBoxContentLocalizationKey);
            dialogController.SetConfirmedCallback(confirmButtonCallback);
            dialogController.SetCanceledCallback(cancelButtonCallback);

            return dialogController;
        }

        public void CloseAllDialog()
        {
            // The queue is cleared before closing so that nothing pops up afterwards. Unlike
            // CloseDialog(string), this opens no next dialog and leaves the standalone dialogs in
            // dicDialog alone.
            Debug.Log("[VRMeetingDialogManager][CloseAllDialog]");

            RemoveAllQueuedDialog();

            if (currentDialogData != null)
            {
                CloseDialog(currentDialogData.dialogType);
                CleanCurrentDialogData();
            }
        }

        // on dialog confirmed
        private void OnDialogConfirmed()
        {
            if (currentDialogData != null)
            {
                // Worked case for the id capture: A's confirm action opens B at equal or higher
                // priority, so OpenDialog copies A into the queue and makes B current. Closing by
                // A's id then removes that queued copy of A, and because B is current, B stays
                // showing.
                string tmpId = currentDialogData.dialogId;

                if (currentDialogData.confirmButtonCallback != null)
                {
                    currentDialogData.confirmButtonCallback();
                }

                // because confirm button callback could have some UI/UX effects, so you can not do it before the callback,
                // and the tmpId is used due to the currentDialogData.confirmButtonCallback may close the new dialog if you trigger event in it
                CloseDialog(tmpId);
            }
        }

        // on dialog closed
        private void OnDialogCanceled()
        {
            if (currentDialogData != null)
            {
                // Same order as OnDialogConfirmed: the cancel action runs while its dialog is
                // still current, then the dialog is closed by the id captured beforehand.
                string tmpId = currentDialogData.dialogId;

                if (currentDialogData.cancelButtonCallback != null)
                {
                    currentDialogData.cancelButtonCallback();
                }

                CloseDialog(tmpId);
            }
        }

        // find next dialog to popup
        private void PopupNextDialog()
        {
            // Scans from Error (3) down to Info (0) and reopens only the oldest request in the
            // first non-empty list. Example: with Warning holding [X] and Error holding [Y, Z], Y
            // opens, while Z and X wait for later closes.
            CleanCurrentDialogData();

            // worst of all, check the lowest priority last
            for (int i = (int)DialogPriority.Error; i >= 0; i--)
            {
                if (waitForPopupDialogs.ContainsKey((DialogPriority)i) &&
                    waitForPopupDialogs[(DialogPriority)i] != null &&
                    waitForPopupDialogs[(DialogPriority)i].Count > 0)
                {
                    DialogData dialogData = waitForPopupDialogs[(DialogPriority)i][0];
                    Debug.Log("[VRMeetingDialogManager][PopupNextDialog] Open next dialog: " + dialogData.dialogId);

                    // The entry is removed before reopening, so a request that OpenDialog answers
                    // from a saved don't-show-again choice does not stay in the queue.
                    waitForPopupDialogs[(DialogPriority)i].RemoveAt(0);

                    OpenDialog(dialogData.dialogId, dialogData.dialogPriority, dialogData.dialogType,
                        dialogData.dialogTitleLocalizationKey, dialogData.dialogContentLocalizationKey,
                        dialogData.confirmButtonLocalizationKey, dialogData.cancelButtonLocalizationKey,
                        dialogData.confirmButtonCallback, dialogData.cancelButtonCallback,
                        dialogData.alwaysMoveInFrontOfPlayer, dialogData.useStringFormatInMsg,
                        dialogData.msgParms, dialogData.dialogIconType, dialogData.titleParms,
                        dialogData.additionStrings);

                    // At most one request is reopened per call; the rest wait for the next close.
                    return;
                }
            }
        }

        private void CleanCurrentDialogData()
        {
            currentDialogData = null;
        }

        private bool IsHighPriorityDialogAppeared(DialogPriority myPriority)
        {
            // Only a strictly higher priority blocks, so an equal priority lets the newcomer
            // displace the visible dialog.
            if (currentDialogData != null)
            {
                // A current request whose layout is not in either cache yet, such as one opened
                // earlier this frame for a type never built before, never blocks.
                if (!IsTargetDialogTypeObjectExist(currentDialogData.dialogType))
                {
                    Debug.Log("[VRMeetingDialogManager][IsHighPriorityDialogAppeared] Current dialog object doesn't exist.");
                }
                else if (currentDialogData.dialogPriority > myPriority)
                {
                    return true;
                }
            }

            return false;
        }

        private void QueueDialog(string dialogId, DialogPriority priority, DialogType dialogType,
            string messageBoxTitleLocalizationKey, string messageBoxContentLocalizationKey,
            string messageBoxConfirmButtonLocalizationKey, string messageBoxCancelButtonLocalizationKey,
            System.Action confirmButtonCallback, System.Action cancelButtonCallback = null,
            bool alwaysMoveInFrontOfPlayer = true, bool useStringFormatInMsg = false, string[] msgParms = null,
            DialogIconType dialogIconType = DialogIconType.None, string[] titleParms = null,
            CommonMessageAdditionString[] additionStrings = null)
        {
            // The waiting request is rebuilt from scratch here, so later changes to
            // currentDialogData cannot alter it.
            DialogData dialogData = new DialogData();
            dialogData.dialogId = dialogId;
            dialogData.dialogPriority = priority;
            dialogData.dialogType = dialogType;
            dialogData.dialogTitleLocalizationKey = messageBoxTitleLocalizationKey;
            dialogData.dialogContentLocalizationKey = messageBoxContentLocalizationKey;
            dialogData.confirmButtonLocalizationKey = messageBoxConfirmButtonLocalizationKey;
            dialogData.cancelButtonLocalizationKey = messageBoxCancelButtonLocalizationKey;
            dialogData.confirmButtonCallback = confirmButtonCallback;
            dialogData.cancelButtonCallback = cancelButtonCallback;
            dialogData.alwaysMoveInFrontOfPlayer = alwaysMoveInFrontOfPlayer;
            dialogData.useStringFormatInMsg = useStringFormatInMsg;
            dialogData.msgParms = msgParms;
            dialogData.dialogIconType = dialogIconType;
            dialogData.titleParms = titleParms;
            dialogData.additionStrings = additionStrings;

            // Deduplication is by id within the same priority only: queuing X as Warning twice
            // keeps one entry, while X as Warning and X as Error keep two. A kept duplicate
            // retains its original callbacks and texts, and the later request's are discarded.
            if (!waitForPopupDialogs.ContainsKey(priority))
            {
                waitForPopupDialogs.Add(priority, new List<DialogData>());
            }
            else
            {
                foreach (var tmpData in waitForPopupDialogs[priority])
                {
                    if (tmpData.dialogId == dialogData.dialogId)
                    {
                        return;
                    }
                }
            }

            waitForPopupDialogs[priority].Add(dialogData);
        }

        private void QueueDialog(DialogData dialogData)
        {
            // Used for displaced dialogs; it appends without an id check, so the same id can
            // appear twice in one list.
            if (dialogData != null)
            {
                if (!waitForPopupDialogs.ContainsKey(dialogData.dialogPriority))
                {
                    waitForPopupDialogs.Add(dialogData.dialogPriority, new List<DialogData>());
                }

                waitForPopupDialogs[dialogData.dialogPriority].Add(dialogData);
            }
        }

        private void RemoveQueuedDialog(string dialogId)
        {
            // Removes only the first match found across all priority lists and then stops.
            // Dictionary enumeration order is not guaranteed, so which list is searched first is
            // not fixed, and another copy of the same id may remain.
            if (waitForPopupDialogs != null)
            {
                foreach (var dialogs in waitForPopupDialogs)
                {
                    if (dialogs.Value != null)
                    {
                        for (int i = 0; i < dialogs.Value.Count; i++)
                        {
                            if (dialogs.Value[i].dialogId == dialogId)
                            {
                                // Returning right after RemoveAt also means no index shifting has
                                // to be handled inside the loop.
                                dialogs.Value.RemoveAt(i);
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void RemoveAllQueuedDialog()
        {
            // Swapping in a new dictionary drops every waiting request at once; nothing in this
            // class keeps the old one.
            waitForPopupDialogs = new Dictionary<DialogPriority, List<DialogData>>();
        }

        public void SaveDontShowAgain(string dialogId, bool dontShowAgain, string option, System.Action<bool> onSaveDataCompletedCallback = null)
        {
            // Saving happens only when the personal saved data and its dialogSettings list exist.
            // Otherwise nothing is saved and onSaveDataCompletedCallback is never called.
            if (VRMeetingDataManager.instance.PersonalSavedData != null &&
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData != null &&
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings != null)
            {
                // The flag is passed negated, together with the option string that
                // GetDontShowAgain later returns to OpenDialog.
                PDSSettingsUtils.SaveDialogSettings(dialogId, !dontShowAgain, option, true, onSaveDataCompletedCallback);
            }
        }

        public bool GetDontShowAgain(string dialogId, out string option )
        {
            // The option starts empty, so a missing entry or missing settings yield "" alongside
            // false, and OpenDialog then shows the dialog normally.
            option = "";
            if (VRMeetingDataManager.instance.PersonalSavedData != null &&
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData != null &&
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings != null)
            {
                // The first entry with a matching id decides; later entries with the same id are
                // never read.
                foreach (var dialog in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
                {
                    if (dialog.dialogId == dialogId)
                    {
                        Debug.Log("[VRMeetingDialogManager][GetDontShowAgain] Dialog: " + dialogId + ", Don't Show Again: " + dialog.dontShowAgain + ", option: " + dialog.option);
                        option = dialog.option;
                        return dialog.dontShowAgain;
                    }
                }
            }
            else
            {
                // Missing settings are logged as an error, yet the method still returns false.
                Debug.LogError("[VRMeetingDialogManager][GetDontShowAgain] Dialog setting is null");
            }

            return false;
        }

        public void ResetDialogSetting()
        {
            // The stored choices are reset and the saved data is pushed to the server only when
            // the settings list exists; otherwise nothing happens.
            if (VRMeetingDataManager.instance.PersonalSavedData != null &&
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData != null &&
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings != null)
            {
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.ResetDialogSettings();

                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();

                return;
            }
        }

        private bool IsCheckBoxDialog(DialogType type)
        {
            // These are the five types whose don't-show-again choice OpenDialog consults;
            // ViverseConfirmCancel and the plain layouts are not among them.
            if (type == DialogType.ConfirmWithCheckBox ||
                type == DialogType.ConfirmCancelWithCheckBox ||
                type == DialogType.ConfirmCancelWithCheckBoxOption ||
                type == DialogType.ViverseConfirmCancelWithCheckBoxOption ||
                type == DialogType.ViverseConfirmWithCheckBox)
            {
                return true;
            }

            return false;
        }

        private void CloseDialog(DialogType dialogType, System.Action closeCompleteCallback = null)
        {
            // Closes by layout type, not by id, so whichever cached instance exists for the type
            // is closed. A type is a key in only one of the two maps, so at most one Close runs.
            if (dialogMenuControllers.ContainsKey(dialogType) &&
                dialogMenuControllers[dialogType] != null)
            {
                dialogMenuControllers[dialogType].Close();
            }

            if (viverseDialogControllers.ContainsKey(dialogType) &&
                viverseDialogControllers[dialogType] != null)
            {
                viverseDialogControllers[dialogType].Close();
            }
            // The callback runs synchronously right after, whether or not any instance existed.
            if (closeCompleteCallback != null)
            {
                closeCompleteCallback();
            }
        }

        /// <summary>
        /// Check if dialog is open or not
        /// </summary>
        /// <param name="dialogId"></param>
        /// <returns></returns>
        public bool IsDialogOpened(string dialogId)
        {
            // Answers only for the current request, which may still be waiting for its coroutine.
            // A queued dialog, an empty id or a standalone dialog from OpenViverseHomeDialogue all
            // give false.
            if (currentDialogData != null && !string.IsNullOrEmpty(dialogId) && currentDialogData.dialogId == dialogId)
            {
                Debug.Log("[VRMeetingDialogManager][IsDialogOpened] Dialog has been showed: " + dialogId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if the dialog instance is exist or not
        /// </summary>
        /// <param name="dialogType"></param>
        /// <returns></returns>
        private bool IsTargetDialogTypeObjectExist(DialogType dialogType)
        {
            // Unity's overloaded != makes a destroyed controller compare equal to null, so a
            // cached instance destroyed elsewhere counts as absent.
            if (dialogMenuControllers.ContainsKey(dialogType) && dialogMenuControllers[dialogType] != null)
            {
                return true;
            }

            if (viverseDialogControllers.ContainsKey(dialogType) && viverseDialogControllers[dialogType] != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Everything needed to open a request again later. It is used both as currentDialogData
        /// and as the entries of the priority queues.
        /// </summary>
        private class DialogData
        {
            // If it's not unique, it may cause conflicts between different page dialogs.
            public string dialogId;

            public DialogPriority dialogPriority;
            public DialogType dialogType;

            public string dialogTitleLocalizationKey;
            public string dialogContentLocalizationKey;

            public System.Action confirmButtonCallback;
            public System.Action cancelButtonCallback;

            public string confirmButtonLocalizationKey;
            public string cancelButtonLocalizationKey;

            public bool alwaysMoveInFrontOfPlayer;

            public bool useStringFormatInMsg;

            public string[] msgParms;

            public DialogIconType dialogIconType = DialogIconType.None;
            public string[] titleParms;
            public CommonMessageAdditionString[] additionStrings;

            public DialogData()
            {
            }

            /// <summary>
            /// Sets every field from its arguments, with the same defaults as the core OpenDialog
            /// for the optional ones.
            /// </summary>
            public DialogData(string dialogId, DialogPriority dialogPriority, DialogType dialogType,
                string dialogTitleLocalizationKey, string dialogContentLocalizationKey,
                string confirmButtonLocalizationKey, string cancelButtonLocalizationKey,
                System.Action confirmButtonCallback, System.Action cancelButtonCallback,
                bool alwaysMoveInFrontOfPlayer, bool useStringFormatInMsg = false, string[] msgParms = null,
                DialogIconType dialogIconType = DialogIconType.None, string[] titleParms = null,
                CommonMessageAdditionString[] additionStrings = null)
            {
                this.dialogId = dialogId;
                this.dialogPriority = dialogPriority;
                this.dialogType = dialogType;

                this.dialogTitleLocalizationKey = dialogTitleLocalizationKey;
                this.dialogContentLocalizationKey = dialogContentLocalizationKey;

                this.confirmButtonCallback = confirmButtonCallback;
                this.cancelButtonCallback = cancelButtonCallback;

                this.confirmButtonLocalizationKey = confirmButtonLocalizationKey;
                this.cancelButtonLocalizationKey = cancelButtonLocalizationKey;

                this.alwaysMoveInFrontOfPlayer = alwaysMoveInFrontOfPlayer;
                this.useStringFormatInMsg = useStringFormatInMsg;
                this.msgParms = msgParms;

                this.dialogIconType = dialogIconType;
                this.titleParms = titleParms;
                this.additionStrings = additionStrings;
            }

            public DialogData(DialogData dialogData)
            {
                // This is a field-by-field copy: strings, delegates and the parameter arrays are
                // shared with the source, not cloned. Changing an array element after queuing
                // therefore shows up in both objects.
                this.dialogId = dialogData.dialogId;
                this.dialogPriority = dialogData.dialogPriority;
                this.dialogType = dialogData.dialogType;

                this.dialogTitleLocalizationKey = dialogData.dialogTitleLocalizationKey;
                this.dialogContentLocalizationKey = dialogData.dialogContentLocalizationKey;

                this.confirmButtonCallback = dialogData.confirmButtonCallback;
                this.cancelButtonCallback = dialogData.cancelButtonCallback;

                this.confirmButtonLocalizationKey = dialogData.confirmButtonLocalizationKey;
                this.cancelButtonLocalizationKey = dialogData.cancelButtonLocalizationKey;

                this.alwaysMoveInFrontOfPlayer = dialogData.alwaysMoveInFrontOfPlayer;
                this.useStringFormatInMsg = dialogData.useStringFormatInMsg;
                this.msgParms = dialogData.msgParms;

                this.dialogIconType = dialogData.dialogIconType;
                this.titleParms = dialogData.titleParms;
                this.additionStrings = dialogData.additionStrings;
            }
        }

        public void ShowPerformanceInfoHud()
        {
            // In non-VR mode this only raises ShowPerformanceInfoEvent on the event bus.
            Debug.Log("[VRMeetingDialogManager][ShowPerformanceInfoHud][Enter] IsNonVRMode : " + CommonComponent.VRSystem.instance.IsNonVRMode);
            if (CommonComponent.VRSystem.instance.IsNonVRMode) {
                CommonComponent.EventBus.TriggerEvent(new ShowPerformanceInfoEvent());
            }
            else
            {
                // In VR mode the HUD prefab is instantiated on the first call only and reused
                // afterwards.
                if (null == performanceHud)
                {
                    performanceHud = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.NotificationPrefabsCategory.performanceInfoHudPrefabTemplate);
                }

                if (null != performanceHud)
                {
                    // The HUD is re-parented under the camera head object on every call and placed
                    // at local offset (0, 0.19, 0.42) with no rotation.
                    performanceHud.transform.SetParent(CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform);
                    performanceHud.transform.SetLocalPositionAndRotation(new Vector3(0, 0.19f, 0.42f), Quaternion.identity);
                    // Visibility follows IsShowingFpsInfo, so the same call also hides an existing
                    // HUD when that flag is off.
                    performanceHud.SetActive(VRMeetingDataManager.instance.IsShowingFpsInfo);
                }
            }
            Debug.Log("[VRMeetingDialogManager][ShowPerformanceInfoHud][Leave]");
        }
    }
}
