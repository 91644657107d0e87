/*
 * Registers a set of indexed big screen slots and acts as the scene's active big screen device for
 * the manager. It asks the multiplayer manager for presenter state on start, on join, on rejoin
 * and on reload requests. When published windows finish being created for a new cast, it asks over
 * the EventBus for the published windows, then reads the answer from a field that the return
 * handler fills. It picks windows owned by other users whose transform sits on a slot, then runs a
 * coroutine that shows one mirror or view notification per window. Windows already notified, or
 * already mirrored, are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.PDSBigScreen;
using VRMeeting.Multiplayer;
using VRMeeting.Events.Multiplayer;
using CommonComponent;
using VRMeeting.Events.PDS.UI;
using SmartLocalization;
using VRMeeting.Events.PDS.UI.FloatingUi;
using VRMeeting.PDS.UI.FloatingUi;
using VRMeeting.PDS.UI;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.TimeUtils;
using VRMeeting.Events.ViewerMode;

namespace VRMeeting.PDSBigScreen
{
    public class PDSBigScreenDevice : MonoBehaviour
    {
        /// <summary>
        /// Instance IDs of windows already notified. Entries are only added, so each window is
        /// notified at most once while this device lives.
        /// </summary>
        private List<int> notificationHistoryList = new List<int>();

        /// <summary>
        /// Created lazily by RegisterBigScreen, so it stays null until the first slot is
        /// registered. The getters treat null as having no screens.
        /// </summary>
        private Dictionary<int, GameObject> bigScreenObjectDict;

        /// <summary>
        /// Handle to the running notification sequence. It lets a new finish event, or destruction,
        /// stop the previous sequence so only one runs at a time.
        /// </summary>
        private Coroutine showMirrowNotificationForBigScreenWindowsCoroutine;

        /// <summary>
        /// Fires its registration events in Awake. The manager only records this device if its
        /// listener is already active at that moment.
        /// </summary>
        void Awake()
        {
            //Inform VRMeetingPDSBigScreenManager that I am online.
            EventBus.TriggerEvent<RequestRegisterBigScreenEvent>(new RequestRegisterBigScreenEvent(this));
            EventBus.TriggerEvent<RegisterBigScreenDeviceEvent>(new RegisterBigScreenDeviceEvent(this));

            //sync my current presenter state.
            GetCurrentPresenterStateForAllScreens();
        }

        void OnEnable()
        {
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerRejoinedRoom);
            EventBus.StartListeningEvent<PDSCreatePublishedWindowsFinishedEvent>(OnPDSCreatePublishedWindowsFinishedEvent);
            EventBus.StartListeningEvent<PDSReturnPublishedWindowEvent>(OnPDSReturnPublishedWindowEvent);
            EventBus.StartListeningEvent<PDSReturnFloatingWindowsEvent>(OnPDSReturnFloatingWindowsEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerRequestReloadBigScreenEvent>(OnVRMeetingMultiplayerRequestReloadBigScreenEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerRejoinedRoom);
            EventBus.StopListeningEvent<PDSCreatePublishedWindowsFinishedEvent>(OnPDSCreatePublishedWindowsFinishedEvent);
            EventBus.StopListeningEvent<PDSReturnPublishedWindowEvent>(OnPDSReturnPublishedWindowEvent);
            EventBus.StopListeningEvent<PDSReturnFloatingWindowsEvent>(OnPDSReturnFloatingWindowsEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerRequestReloadBigScreenEvent>(OnVRMeetingMultiplayerRequestReloadBigScreenEvent);
        }

        void OnDestroy()
        {
            // Stops a notification sequence that is still waiting, so no further notifications are
            // raised after destruction.
            if (!ReferenceEquals(null, showMirrowNotificationForBigScreenWindowsCoroutine))
            {
                StopCoroutine(showMirrowNotificationForBigScreenWindowsCoroutine);
                showMirrowNotificationForBigScreenWindowsCoroutine = null;
            }
        }

        //ask remote users to tell me their current presenter state.
        void GetCurrentPresenterStateForAllScreens()
        {
            Debug.Log("[PDSBigScreenDevice::GetCurrentPresenterStateForAllScreens]");
            VRMeetingMultiplayerManager.instance.GetCurrentPresenterStateScreens(0);
        }

        /// <summary>
        /// Every join re-requests presenter state, so newcomers' state is pulled again.
        /// </summary>
        void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("[PDSBigScreenDevice::OnPlayerJoinedRoom]");
            VRMeetingMultiplayerManager.instance.GetCurrentPresenterStateScreens(0);
        }

        void OnPlayerRejoinedRoom(PlayerReJoinedRoomEvent theEvent)
        {
            Debug.Log("[PDSBigScreenDevice::OnPlayerRejoinedRoom]");
            VRMeetingMultiplayerManager.instance.GetCurrentPresenterStateScreens(0);
        }

        /// <summary>
        /// Register a big screen for PDS to show others' window on.
        /// </summary>
        public void RegisterBigScreen(int bigScreenIndex, GameObject bigScreenObject)
        {
            // A duplicate index is rejected with an error and the first object registered under it
            // is kept.
            if (bigScreenObjectDict == null)
            {
                bigScreenObjectDict = new Dictionary<int, GameObject>();
            }

            if (bigScreenObjectDict.ContainsKey(bigScreenIndex))
            {
                Debug.LogError("[PDSBigScreenDevice::RegisterBigScreen] The big screen with index " + bigScreenIndex + " already registered. Please check the index.");
                return;
            }

            bigScreenObjectDict.Add(bigScreenIndex, bigScreenObject);
        }

        /// <summary>
        /// Returns 0 before any registration. Callers use this count as the upper bound for slot
        /// indexes 0 to count-1.
        /// </summary>
        public int GetBigScreenNumber()
        {
            if (bigScreenObjectDict == null)
            {
                return 0;
            }

            return bigScreenObjectDict.Count;
        }

        /// <summary>
        /// Returns null both when nothing is registered and when the index is missing.
        /// </summary>
        public GameObject GetBigScreenObject(int screenIndex)
        {
            if (bigScreenObjectDict == null)
            {
                return null;
            }

            GameObject tempObj = null;

            bigScreenObjectDict.TryGetValue(screenIndex, out tempObj);

            return tempObj;
        }

        /// <summary>
        /// Same lookup as GetBigScreenObject, but returns the slot's transform, or null.
        /// </summary>
        public Transform GetBigScreenTransform(int screenIndex)
        {
            if (bigScreenObjectDict == null)
            {
                return null;
            }

            GameObject tempObj = null;

            bigScreenObjectDict.TryGetValue(screenIndex, out tempObj);

            if (null != tempObj)
            {
                return tempObj.transform;
            }

            return null;
        }

        void OnPDSCreatePublishedWindowsFinishedEvent(PDSCreatePublishedWindowsFinishedEvent inEvent)
        {
            Debug.Log("[PDSBigScreenDevice][OnPDSCreatePublishedWindowsFinishedEvent][Enter]");

            // An empty cast GUID means nothing new went to a big screen, so no notification is
            // raised.
            if (string.IsNullOrEmpty(inEvent.NewCastToBigScreenWinGuid))
            {
                Debug.Log("[PDSBigScreenDevice][OnPDSCreatePublishedWindowsFinishedEvent] NewCastToBigScreenWinGuid is empty, no need to show notification");
                return;
            }

            // Request for published windows. The field tempPublishedUis is read right after this
            // call, so the code uses whatever OnPDSReturnPublishedWindowEvent has stored by then.
            EventBus.TriggerEvent<PDSRetrievePublishedWindowEvent>(new PDSRetrievePublishedWindowEvent());

            int tempWinAsBigScreenNum = 0;
            List<PDSUiStackObj> tempWindows = new List<PDSUiStackObj>();

            // With no stored answer nothing is matched, and a running notification sequence is
            // left untouched.
            if (null != tempPublishedUis)
            {
                // Slot count and transforms come from the manager, which forwards them to
                // whichever device registered last.
                int tempBigScreenNum = VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();

                foreach (KeyValuePair<string, PDSUiStackObj> tempPair in tempPublishedUis)
                {
                    Debug.Log("[PDSBigScreenDevice][OnPDSCreatePublishedWindowsFinishedEvent] check window : " + tempPair.Key);

                    if (null == tempPair.Value || tempPair.Value.MyPublishedContentWindowData == null)
                    {
                        Debug.LogError("[PDSBigScreenDevice][OnPDSCreatePublishedWindowsFinishedEvent] The window has no data");
                        continue;
                    }

                    // Windows owned by the local user are skipped, since the user does not need to
                    // be told about their own share.
                    if (tempPair.Value.MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        Debug.Log("[PDSBigScreenDevice][OnPDSCreatePublishedWindowsFinishedEvent] The window is owned by self");
                        continue;
                    }

                    // Slots are checked by index from 0 to count-1. A slot registered under an
                    // index outside that range is never matched.
                    for (int i = 0; i < tempBigScreenNum; i++)
                    {
                        Transform tempBigScreenTrans = VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(i);

                        //if the window is casted to this screen
                        if (IsWindowOnBigScreen(tempPair.Value.transform, tempBigScreenTrans))
                        {
                            // A window matching two slots is added twice. In the coroutine, the
                            // second copy is then skipped through the history check once the first
                            // has been notified.
                            tempWinAsBigScreenNum++;
                            tempWindows.Add(tempPair.Value);

                            Debug.Log("[PDSBigScreenDevice][OnPDSCreatePublishedWindowsFinishedEvent] Window : " + tempPair.Key + " on big screen : " + i);
                        }
                    }
                }

                Debug.Log("[PDSBigScreenDevice][OnPDSCreatePublishedWindowsFinishedEvent] tempWinAsBigScreenNum : " + tempWinAsBigScreenNum);

                // Restarting drops any windows still queued in the older sequence unless they also
                // appear in this new list.
                if (!ReferenceEquals(null, showMirrowNotificationForBigScreenWindowsCoroutine))
                {
                    StopCoroutine(showMirrowNotificationForBigScreenWindowsCoroutine);
                    showMirrowNotificationForBigScreenWindowsCoroutine = null;
                }

                showMirrowNotificationForBigScreenWindowsCoroutine = StartCoroutine(ShowMirrowNotificationForBigScreenWindows(tempWindows));
            }

            Debug.Log("[PDSBigScreenDevice][OnPDSCreatePublishedWindowsFinishedEvent][Leave]");
        }

        /// <summary>
        /// Shows notifications one window at a time, waiting after each one actually shown. Null
        /// entries, windows already in the history, and windows that already have a mirror window
        /// are skipped without waiting.
        /// </summary>
        System.Collections.IEnumerator ShowMirrowNotificationForBigScreenWindows(List<PDSUiStackObj> inWindows)
        {
            Debug.Log("[PDSBigScreenDevice][ShowMirrowNotificationForBigScreenWindows][Enter]");

            if (null == inWindows)
            {
                Debug.LogError("[PDSBigScreenDevice][ShowMirrowNotificationForBigScreenWindows][Leave] inWindows is null");
                yield break;
            }

            for (int i = 0; i < inWindows.Count; i++)
            {
                PDSUiStackObj tempWindow = inWindows[i];

                if (null == tempWindow)
                {
                    Debug.LogError("[PDSBigScreenDevice][ShowMirrowNotificationForBigScreenWindows] tempWindow is null, i : " + i);
                    continue;
                }

                if (null != notificationHistoryList && notificationHistoryList.Contains(tempWindow.gameObject.GetInstanceID()))
                {
                    continue;
                }

                bool tempParsedWindowIsFound = true;

                //Query tempFloatingUis
                EventBus.TriggerEvent<PDSQueryFloatingWindowsEvent>(new PDSQueryFloatingWindowsEvent());

                if (null != tempFloatingUis && tempFloatingUis.Count > 0)
                {
                    for (int j = 0; j < tempFloatingUis.Count; j++)
                    {
                        // Only mirror window controllers count. They are matched to this window by
                        // the parent GameObject instance ID they report.
                        var tempMirroWindow = tempFloatingUis[j] as PDSFloatingUiMirrorWindowController;

                        if (null != tempMirroWindow && tempMirroWindow.GetParentWindowGoId() == tempWindow.gameObject.GetInstanceID())
                        {
                            Debug.Log("[PDSBigScreenDevice][ShowMirrowNotificationForBigScreenWindows] Found a window has opened a mirror window before, no need to show notification again");
                            tempParsedWindowIsFound = false;
                            break;
                        }
                    }
                }

                if (tempParsedWindowIsFound)
                {
                    Debug.Log("[PDSBigScreenDevice][ShowMirrowNotificationForBigScreenWindows] Show notification with mirroring button");

                    // The ID is recorded before the notification is raised, so the window is not
                    // notified again even if the user cancels or ignores it.
                    notificationHistoryList.Add(tempWindow.gameObject.GetInstanceID());

                    // The localized text is used as a format string with the window owner's name
                    // as its single argument.
                    string tempNotifyDesc = string.Format(LanguageManager.Instance.GetTextValue("STRING_Notification_NotifyShareToBigScreen"), tempWindow.MyPublishedContentWindowData.ownerName);

                    // Non-VR mode gets the view-shared-item label, and VR mode gets the mirror
                    // button label. The same check chooses the action taken on confirm.
                    string tempConfirmLabel = VRSystem.instance.IsNonVRMode ? "STRING_Notification_NotifyShareToBigScreen_ViewSharedItem" : "STRING_Notification_NotifyShareToBigScreen_MirrorBtn";

                    string tempConfirmBtnText = LanguageManager.Instance.GetTextValue(tempConfirmLabel);

                    // Confirm either sets the viewer mode content to this window or opens a mirror
                    // window and switches the status bar button right away. Cancel does nothing.
                    EventBus.TriggerEvent<CreateOmniCommonButtonNotificationEvent>(new CreateOmniCommonButtonNotificationEvent(
                            tempNotifyDesc,
                            tempConfirmBtnText,
                            (inData) => //onConfirmClick
                            {
                                Debug.Log("[PDSBigScreenDevice][ShowMirrowNotificationForBigScreenWindows] Confirm click.");

                                if (VRSystem.instance.IsNonVRMode)
                                {
                                    EventBus.TriggerEvent<ViewerModeSetContentViewEvent>(new ViewerModeSetContentViewEvent(tempWindow));
                                }
                                else
                                {
                                    tempWindow.StatusBar.OnOpenMirrorWindowBtnClick();

                                    //Directly update UI to make it more fluent.
                                    tempWindow.StatusBar.StatusBarView.SwitchToCloseMirrowWindowBtn();
                                }
                            },
                            () => //onCancelCallback
                            {
                            },
                            null, //onDefaultCallback
                            TimeUtility.GetCurTimeStamp() + 10, false, false
                        ));

                    // The 10-second wait happens only after a notification is shown, so skipped
                    // windows cause no delay.
                    yield return new WaitForSeconds(10f);
                }
            }
        }

        /// <summary>
        /// All three differences are compared as squared magnitudes below 0.1, which means a
        /// distance below about 0.316. For example, a position offset of (0.3, 0, 0) gives 0.09 and
        /// passes, while (0.4, 0, 0) gives 0.16 and fails. Rotation is compared through Euler
        /// angles componentwise.
        /// </summary>
        bool IsWindowOnBigScreen(Transform inWinTrans, Transform inBigScreenTrans)
        {
            return Vector3.SqrMagnitude(inWinTrans.position - inBigScreenTrans.position) < 0.1f
            && Vector3.SqrMagnitude(inWinTrans.eulerAngles - inBigScreenTrans.eulerAngles) < 0.1f
            && Vector3.SqrMagnitude(inWinTrans.lossyScale - inBigScreenTrans.lossyScale) < 0.1f;
        }

        /// <summary>
        /// Filled by OnPDSReturnPublishedWindowEvent and kept until the next answer, so it can hold
        /// an earlier result.
        /// </summary>
        private Dictionary<string, PDSUiStackObj> tempPublishedUis;

        void OnPDSReturnPublishedWindowEvent(PDSReturnPublishedWindowEvent inEvent)
        {
            tempPublishedUis = inEvent.publishedUis;
        }


        /// <summary>
        /// Filled by OnPDSReturnFloatingWindowsEvent and read by the notification coroutine after
        /// each query.
        /// </summary>
        private List<PDSFloatingUiBaseController> tempFloatingUis;

        void OnPDSReturnFloatingWindowsEvent(PDSReturnFloatingWindowsEvent inEvent)
        {
            Debug.Log("[PDSBigScreenDevice][OnPDSReturnFloatingWindowsEvent][Enter]");
            tempFloatingUis = inEvent.floatingUis;
            Debug.Log("[PDSBigScreenDevice][OnPDSReturnFloatingWindowsEvent][Leave]");
        }

        void OnVRMeetingMultiplayerRequestReloadBigScreenEvent(VRMeetingMultiplayerRequestReloadBigScreenEvent inEvent)
        {
            Debug.Log("[PDSBigScreenDevice][OnVRMeetingMultiplayerRequestReloadBigScreenEvent]");
            // A reload request re-asks the multiplayer manager for presenter state, the same way
            // Awake does.
            GetCurrentPresenterStateForAllScreens();
        }
    }
}
