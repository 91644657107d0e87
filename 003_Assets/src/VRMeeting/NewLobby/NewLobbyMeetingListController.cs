/*
 * Shows up to seven consecutive days of meetings as pooled meeting-room entries, counted from the
 * date in startTime, and keeps their buttons, expiry state and colliders in step with the rest of
 * the lobby. A meeting list arrives either as a JSON session array or as a list from an account
 * callback. Both are turned into MeetingRoomInfo items and handed to the GenerateAgendaMeeting
 * coroutine, which filters them, places each under its day, fills a matching AgendaRoomInfo and
 * publishes the list on the EventBus. After each build, a coroutine re-checks expiry every minute,
 * and a repeating call every second checks room colliders against the scroll area. EventBus
 * handlers dim the list to alpha 0.5 and lock its buttons, or restore it; OnDateSelected and
 * OnDisabled stop every running coroutine, which halts any build or expiry check in progress.
 */
using CommonComponent;
using System.Globalization;
using BRARIBEX.UnityPlugin.Vive;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using VRMeeting;
using VRMeeting.Events;
using VRMeeting.Events.Agenda;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.NoneVR;
using VRMeeting.ProvisionalDataStore;
using VRMeeting.Session;
using VRMeeting.Toolkit;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Events;
using SmartLocalization;
using UnityEngine;
using UnityEngine.XR;
using VRMeeting.Altatro.Framework;

namespace VRMeeting.NewLobby
{
    public class NewLobbyMeetingListController : NewLobbyBaseController
    {
        #region MonoBehaviour
        /// <summary>
        /// Pairs a meeting-room GameObject with its MeetingsController, which GenerateAgendaMeeting
        /// fetches once when it instantiates the prefab; the pair moves between the idle pool and
        /// the in-use queue as one unit.
        /// </summary>
        [Serializable]
        public class MeetingRoomObj
        {
            public MeetingRoomObj(GameObject meetingRoom, MeetingsController meetingController)
            {
                this.meetingRoom = meetingRoom;
                this.meetingController = meetingController;
            }

            public GameObject meetingRoom;
            public MeetingsController meetingController;
        }

        /// <summary>
        /// Per-day header data indexed by day offset 0 to 6. When dayTitleStringKey is empty the
        /// header shows dateTime as a long date in the current culture; otherwise it shows the
        /// localized text for the key, which lets OnPDSSettingsChanged redraw it after a language
        /// switch.
        /// </summary>
        [Serializable]
        public class DayTitles
        {
            public TextMeshProUGUI daytitle;
            public string dayTitleStringKey = string.Empty;
            public DateTime dateTime;
        }

        #endregion


        #region Fields
        /// <summary>
        /// Longest meeting, in seconds, that the list shows: 28800 s is 8 hours, so a 9:00 to 18:00
        /// meeting (32400 s) is filtered out while 9:00 to 17:00 (exactly 28800 s) is kept.
        /// </summary>
        private readonly int specialRoomLimitSecond = 28800;
        /// <summary>
        /// One flag per day offset, set when that day has at least one meeting and its title has
        /// been written; GenerateAgendaMeeting clears each entry as it reaches that day, and the
        /// flags decide which day objects are shown and which titles a language change redraws.
        /// </summary>
        private bool[] isCurrentDaysOffsetSet = new bool[7] { false, false, false, false, false, false, false };

        /// <summary>
        /// Indexed by day offset up to 6 during a build and by all seven flags on a language
        /// change, so it needs at least seven entries.
        /// </summary>
        [SerializeField] private DayTitles[] daysTitles;
        [SerializeField] private TextMeshProUGUI[] createMeetingEndedHintTMP;
        /// <summary>
        /// Containers for each day's meeting entries; the final pass of GenerateAgendaMeeting loops
        /// over this array's length while reading the seven-entry flag array at the same index, so
        /// it must hold no more than seven.
        /// </summary>
        [SerializeField] private GameObject[] daysObjects;
        [SerializeField] private GameObject[] createMeetingEndedHintObj;
        [SerializeField] private GameObject[] createMeetingHintTextObj;
        [SerializeField] private GameObject meetingListRoot;
        [SerializeField] private GameObject meetingsContainer;
        [SerializeField] private GameObject createMeetingButtonObj;
        [SerializeField] private GameObject createFirstMeetingRoot;
        [SerializeField] private GameObject meetingRoomPoolRoot;
        [SerializeField] private GameObject scrollBarBackground;
        [SerializeField] private GameObject loadingCycle;
        [SerializeField] private GameObject reloadCycle;
        [SerializeField] private GameObject agendaView;
        /// <summary>
        /// Its alpha is both the dim level and the lock marker: onSliderBarDrag and
        /// checkMeetingAvailableTime treat exactly 0.5 as locked.
        /// </summary>
        [SerializeField] private CanvasGroup meetingListCanvasGroup;
        [SerializeField] private InteractButton[] createMeetingButton;
        [SerializeField] private BoxCollider boxCollider;
        [SerializeField] SingleContentRectScrollBarHelper singleContentRectScrollBarHelper;

        Coroutine checkCreateingTimeRoutine = null;

        /// <summary>
        /// Idle room entries parked under meetingRoomPoolRoot; GenerateAgendaMeeting dequeues from
        /// here and instantiates a new prefab only when it is empty.
        /// </summary>
        private Queue<MeetingRoomObj> meetingRoomPool = new Queue<MeetingRoomObj>();
        /// <summary>
        /// Rooms currently shown, in the order they were placed; this order matches agendaRoomInfo
        /// index for index, which checkMeetingAvailableTime relies on when it updates both with the
        /// same i.
        /// </summary>
        private Queue<MeetingRoomObj> currentUsedMeetingRoomPool = new Queue<MeetingRoomObj>();
        private List<AgendaRoomInfo> agendaRoomInfo = new List<AgendaRoomInfo>();
        /// <summary>
        /// Scratch reference to the room most recently taken from the pool during a build.
        /// </summary>
        private MeetingRoomObj meetingRoomObj;
        /// <summary>
        /// Kept in UTC; the conversions call ToLocalTime on it so that differences against local
        /// DateTimes come out as Unix seconds.
        /// </summary>
        private DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Start of the first displayed day; every day range, the end-time filter and the callback
        /// key are computed from it.
        /// </summary>
        private DateTime startTime;
        private DateTime endTime;
        /// <summary>
        /// Day being built, 0 to 6; shared with isMeetingInRange, which changes its rule on day 0,
        /// and with CheckMeetingTime, which advances it.
        /// </summary>
        private int currentDaysOffset = 0;
        private float remainingHour = -1f;
        /// <summary>
        /// Key of the expected meeting-list response; OnGetMeetingListCallback ignores any result
        /// whose key, the seconds from the local epoch to startTime, differs from this.
        /// </summary>
        private double requestPid = 0;
        /// <summary>
        /// Keeps the minute-by-minute expiry loop running; OnDateSelected clears it and each
        /// finished build sets it again.
        /// </summary>
        private bool checkMeetingInterval = false;
        /// <summary>
        /// False while a touch pad is held and room colliders have been disabled; it stops Update
        /// from disabling them again on every frame and stops the once-a-second boundary check
        /// until release.
        /// </summary>
        private bool needUpdateCollider = true;
        /// <summary>
        /// When false, the create button raises the upsell event instead of the create event.
        /// </summary>
        private bool isCreateMeetingValid = true;
        /// <summary>
        /// When true, ReloadMeetingList does nothing; it is cleared when a build finishes or a
        /// request fails.
        /// </summary>
        private bool refreshMeetingList = false;

        private CultureInfo cultureInfo;
        #endregion

        #region Implement abstract methods
        /// <summary>
        /// Subscribes only when neither force-join flag is set or the wait state has already been
        /// visited, and under the same rule starts onSliderBarDrag at once and then every second;
        /// create buttons start disabled either way and are re-enabled by OnResumeBtn or the lobby
        /// button events.
        /// </summary>
        protected override void OnEnabled()
        {
            if ((!ExtendArgumentUtils.BForceJoinPersonalSpace && !ExtendArgumentUtils.BForceJoinPersonalSpaceASAP) || VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitState))
            {
                EventBus.StartListeningEvent<NewLobbySelectDateEvent>(OnDateSelected);
                EventBus.StartListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
                EventBus.StartListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
                EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
                EventBus.StartListeningEvent<AgendaRefreshEvent>(On2DUIRefreshEvent);

                EventBus.StartListeningEvent<AssetBundleAgendaProcessEvent>(OnDownloadRoomEvent);
                EventBus.StartListeningEvent<AssetBundleResumeBtnEvent>(OnResumeBtn);
                EventBus.StartListeningEvent<AgendaRetrieveRoomListEvent>(OnAgendaRetrieveRoomListEvent);

                EventBus.StartListeningEvent<ViverseUpdatePortalTransformEvent>(OnViverseUpdatePortalTransformEvent);

                InvokeRepeating("onSliderBarDrag", 0f, 1f);
            }

            for (int i = 0; i < createMeetingButton.Length; i++)
            {
                createMeetingButton[i].SetBtnEnable(false);
            }
        }

        /// <summary>
        /// Uses the same condition as OnEnabled so that each subscription and the repeating call
        /// made there is undone here; StopAllCoroutines runs regardless and ends any build, expiry
        /// loop or scroll-bar refresh.
        /// </summary>
        protected override void OnDisabled()
        {
            if ((!ExtendArgumentUtils.BForceJoinPersonalSpace && !ExtendArgumentUtils.BForceJoinPersonalSpaceASAP) || VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitState))
            {
                EventBus.StopListeningEvent<NewLobbySelectDateEvent>(OnDateSelected);
                EventBus.StopListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
                EventBus.StopListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
                EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
                EventBus.StopListeningEvent<AgendaRefreshEvent>(On2DUIRefreshEvent);
                EventBus.StopListeningEvent<AssetBundleAgendaProcessEvent>(OnDownloadRoomEvent);

                EventBus.StopListeningEvent<AssetBundleResumeBtnEvent>(OnResumeBtn);
                EventBus.StopListeningEvent<AgendaRetrieveRoomListEvent>(OnAgendaRetrieveRoomListEvent);
                EventBus.StopListeningEvent<ViverseUpdatePortalTransformEvent>(OnViverseUpdatePortalTransformEvent);

                CancelInvoke("onSliderBarDrag");
            }

            StopAllCoroutines();
        }

        /// <summary>
        /// Enables or disables every create button from the event flag.
        /// </summary>
        private void OnResumeBtn(AssetBundleResumeBtnEvent theEvent)
        {
            for (int i = 0; i < createMeetingButton.Length; i++)
            {
                createMeetingButton[i].SetBtnEnable(theEvent.isEnable);
            }
        }

        /// <summary>
        /// Passes the new portal position and rotation to every shown room; the log line repeats
        /// once per room.
        /// </summary>
        private void OnViverseUpdatePortalTransformEvent(ViverseUpdatePortalTransformEvent theEvent)
        {
            foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
            {
                Debug.Log("[NewLobbyMeetingListController]:[OnViverseUpdatePortalTransformEvent]: Y:" + theEvent.v3Position.y);
                obj.meetingController.UpdatePortalTransform(theEvent.v3Position, theEvent.v3EulerAngles);
            }
        }

        /// <summary>
        /// Replies with the agenda list from the last build, so a listener can ask for it at any
        /// time without a reload.
        /// </summary>
        private void OnAgendaRetrieveRoomListEvent(AgendaRetrieveRoomListEvent theEvent)
        {
            EventBus.TriggerEvent(new AgendaReturnRoomListEvent(agendaRoomInfo));
        }

        /// <summary>
        /// For each shown room, starts a download if its custom scene appears in the event's scene
        /// list, otherwise removes its download mask; a null list removes every mask.
        /// </summary>
        private void OnDownloadRoomEvent(AssetBundleAgendaProcessEvent theEvent)
        {
            // prepare download existing date, wait for resume when done
            if (theEvent.scenes == null)
            {
                foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
                {
                    obj.meetingController.DisableDownloadMask();
                }

                return;
            }

            foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
            {
                string currentCustomScene = obj.meetingController.GetCustomScene();

                for (int i = 0; i < theEvent.scenes.Length; i++)
                {
                    string _scene = theEvent.scenes[i];

                    if (_scene == currentCustomScene)
                    {
                        obj.meetingController.StartDownload();

                        break;
                    }
                    else
                    {
                        // Reached only when no earlier entry matched, because a match breaks out
                        // first; with an empty scenes array the inner loop never runs, so no room
                        // gets a download or a mask change.
                        if (i == theEvent.scenes.Length - 1)
                            obj.meetingController.DisableDownloadMask();

                    }
                }
            }
        }

        /// <summary>
        /// Locks or unlocks the list in response to lobby buttons. Locking sets alpha to 0.5 and
        /// disables every create and room button; unlocking restores alpha 1, re-enables create
        /// buttons and enables only rooms not marked expired. For LoginRoom and QRCodeScan the
        /// event status chooses between the two; BookMeeting reruns the date selection for the
        /// current start date, and OfficeListDelete does nothing.
        /// </summary>
        protected override void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent)
        {
            NewLobbyLandingBtnType btnType = theEvent.btnType;
            switch (btnType)
            {
                case NewLobbyLandingBtnType.LoginRoomBtn:
                case NewLobbyLandingBtnType.QRCodeScanBtn:
                    if (theEvent.currentBtnStatus)
                    {
                        meetingListCanvasGroup.alpha = 1;

                        foreach (var button in createMeetingButton)
                        {
                            button.SetBtnEnable(true);
                        }

                        foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
                        {
                            // Expired rooms stay disabled when the list is unlocked.
                            if (!obj.meetingController.IsExpire)
                                obj.meetingController.SetButtonEnabled(true);
                        }

                    }
                    else
                    {
                        // Must be exactly 0.5 to count as locked for the timed checks.
                        meetingListCanvasGroup.alpha = 0.5f;

                        foreach (var button in createMeetingButton)
                        {
                            button.SetBtnEnable(false);
                        }

                        foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
                        {
                            obj.meetingController.SetButtonEnabled(false);
                        }

                    }
                    break;

                case NewLobbyLandingBtnType.BookMeetingBtn:
                    // Same path as ReloadMeetingList but without its in-progress guard.
                    OnDateSelected(new NewLobbySelectDateEvent(startTime));
                    break;

                case NewLobbyLandingBtnType.CancelRoomLoadingBtn:
                    meetingListCanvasGroup.alpha = 1;

                    foreach (var button in createMeetingButton)
                    {
                        button.SetBtnEnable(true);
                    }

                    foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
                    {
                        if (!obj.meetingController.IsExpire)
                            obj.meetingController.SetButtonEnabled(true);
                    }
                    break;

                case NewLobbyLandingBtnType.SelfOfficeBtnClicked:
                    meetingListCanvasGroup.alpha = 0.5f;

                    foreach (var button in createMeetingButton)
                    {
                        button.SetBtnEnable(false);
                    }

                    foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
                    {
                        obj.meetingController.SetButtonEnabled(false);
                    }
                    break;

                case NewLobbyLandingBtnType.JoinOfficeFailDBCancelBtn:
                    meetingListCanvasGroup.alpha = 1;

                    foreach (var button in createMeetingButton)
                    {
                        button.SetBtnEnable(true);
                    }

                    foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
                    {
                        if (!obj.meetingController.IsExpire)
                            obj.meetingController.SetButtonEnabled(true);
                    }
                    break;

                case NewLobbyLandingBtnType.OfficeListEditBtn:
                    meetingListCanvasGroup.alpha = 0.5f;

                    foreach (var button in createMeetingButton)
                    {
                        button.SetBtnEnable(false);
                    }

                    foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
                    {
                        obj.meetingController.SetButtonEnabled(false);
                    }
                    break;

                case NewLobbyLandingBtnType.OfficeListCancelBtn:
                    meetingListCanvasGroup.alpha = 1;

                    foreach (var button in createMeetingButton)
                    {
                        button.SetBtnEnable(true);
                    }

                    foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
                    {
                        if (!obj.meetingController.IsExpire)
                            obj.meetingController.SetButtonEnabled(true);
                    }
                    break;

                case NewLobbyLandingBtnType.OfficeListDeleteBtn:

                    break;
            }
        }

        /// <summary>
        /// Creates the culture used for day-title dates from the loaded language; while cultureInfo
        /// is still null, DateTime formatting with a null provider uses the current culture.
        /// </summary>
        protected override void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent)
        {
            SetCurrentCultureInfo(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        }

        private void Update()
        {
            #region Workaround for N82 trigger behavior
            // Priority: Pullback(Interactable) > Trigger(Teleport) > CollisionMask(Allow)
            // Solution: if user is interacting with teleport element (eg: Teleport Joystick) then disable all scroll area's collider

            // If teleport pad is pressed
            if (VRSystem.instance.Input.GetPress(ButtonId.TOUCH_PAD, Hand.LEFT) || VRSystem.instance.Input.GetPress(ButtonId.TOUCH_PAD, Hand.RIGHT))
            {
                // Runs the disable only on the first frame of a press; later frames of the same
                // press skip it.
                if (needUpdateCollider)
                {
                    needUpdateCollider = false;

                    foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
                    {
                        obj.meetingController.DisableCollider();
                    }
                }
            }
            // If teleport pad is not pressed
            else
            {
                // Re-arms the flag on release, which lets the next onSliderBarDrag tick run
                // CheckColliderBoundary on the rooms again.
                if (!needUpdateCollider)
                {
                    needUpdateCollider = true;
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Reloads for the current start date unless a reload is already in progress.
        /// </summary>
        private void On2DUIRefreshEvent(AgendaRefreshEvent theEvent)
        {
            ReloadMeetingList();
        }

        #region Setting/Language
        /// <summary>
        /// Locks the list (alpha 0.5, all create and room buttons disabled) once a room id and
        /// password are confirmed in the 2D UI; this handler never unlocks it.
        /// </summary>
        private void On2DUIConfirmClicked(UI2DRoomIdPasswordConfirmClickEvent nowEvent)
        {
            meetingListCanvasGroup.alpha = 0.5f;

            foreach (var button in createMeetingButton)
            {
                button.SetBtnEnable(false);
            }

            foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
            {
                obj.meetingController.SetButtonEnabled(false);
            }
        }

        /// <summary>
        /// Same lock as On2DUIConfirmClicked, applied after a recurring meeting is confirmed.
        /// </summary>
        private void OnRecurrentMeetingConfirmClicked(RecurrentMeetingClickedConfirmEvent nowEvent)
        {
            meetingListCanvasGroup.alpha = 0.5f;

            foreach (var button in createMeetingButton)
            {
                button.SetBtnEnable(false);
            }

            foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
            {
                obj.meetingController.SetButtonEnabled(false);
            }
        }

        /// <summary>
        /// On a language change, rebuilds cultureInfo and redraws only the titles of days that
        /// currently hold meetings: a title with no key is reformatted from its stored dateTime as
        /// a long date, and a keyed title is looked up again.
        /// </summary>
        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log("[NewLobbyMeetingListController]: Detect language change.");
                SetCurrentCultureInfo(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);

                Debug.Log("[NewLobbyMeetingListController][Start]: Refresh day titles.");

                for (int i = 0; i < isCurrentDaysOffsetSet.Length; i++)
                {
                    if (isCurrentDaysOffsetSet[i])
                    {
                        if (string.IsNullOrEmpty(daysTitles[i].dayTitleStringKey))
                        {
                            daysTitles[i].daytitle.text = daysTitles[i].dateTime.ToString("D", cultureInfo);
                        }
                        else
                        {
                            daysTitles[i].daytitle.text = UpdateText(daysTitles[i].dayTitleStringKey, "Language change.");
                        }
                    }
                }

                Debug.Log("[NewLobbyMeetingListController][End]: Refresh day titles.");
            }
        }

        /// <summary>
        /// The second argument makes the culture use the user's overridden system settings when the
        /// code matches the current system culture.
        /// </summary>
        private void SetCurrentCultureInfo(string languageCode)
        {
            cultureInfo = new CultureInfo(languageCode, true);
        }
        #endregion

        /// <summary>
        /// Cancels everything in flight: StopAllCoroutines ends any half-done
        /// GenerateAgendaMeeting, the expiry loop and a pending scroll-bar refresh, and clearing
        /// checkMeetingInterval marks the expiry loop off until the next build sets it again.
        /// </summary>
        private void OnDateSelected(NewLobbySelectDateEvent theEvent)
        {
            StopAllCoroutines();
            checkMeetingInterval = false;
        }

        #region Data Response Handling
        /// <summary>
        /// Failure path for the dynamic session request: hides both spinners, clears the reload
        /// guard, shows only the create button, and reports a localized no-meeting message through
        /// AgendaRoomErrorEvent before refreshing the scroll bar.
        /// </summary>
        private void OnRetrieveDynamicSessionError(string msg)
        {
            Debug.LogError("[NewLobbyMeetingListController]:[OnRetrieveDynamicSessionError]: " + msg);
            loadingCycle.SetActive(false);
            reloadCycle.SetActive(false);
            refreshMeetingList = false;

            createMeetingButtonObj.SetActive(true);
            meetingListRoot.SetActive(false);
            createFirstMeetingRoot.SetActive(false);

            EventBus.TriggerEvent(new AgendaRoomErrorEvent(UpdateText("STRING_MessageMenu_Title_NoMeetingList", "No meeting data")));

            StartCoroutine(RefreshScrollBar());
        }

        /// <summary>
        /// Success path: parses the JSON session array with JsonUtility and maps each session to a
        /// MeetingRoomInfo, marking every one as neither recurring nor a personal office, then
        /// hands the list to GenerateAgendaMeeting.
        /// </summary>
        private void OnRetrieveDynamicSessionComplete(string msg)
        {
            Debug.Log("[NewLobbyMeetingListController]:[OnRetrieveDynamicSessionComplete]: " + msg);
            loadingCycle.SetActive(false);

            // Forgets idle pooled rooms; their GameObjects stay under meetingRoomPoolRoot, and
            // GenerateAgendaMeeting refills the queue from the rooms currently shown before it
            // dequeues.
            meetingRoomPool.Clear();

            /********
            For Unity JsonUtility
            *********/

            DynamicSessionDataArray allData = JsonUtility.FromJson<DynamicSessionDataArray>(msg);

            List<MeetingRoomInfo> rt = new List<MeetingRoomInfo>();

            foreach (DynamicSessionData data in allData.sessions)
            {
                MeetingRoomInfo roomInfo = new MeetingRoomInfo();
                roomInfo.id = data.id;
                roomInfo.token = data.dynamicRoomToken;
                roomInfo.roomId = data.dynamicRoomId;
                roomInfo.hostCode = data.dynamicRoomHostCode;
                roomInfo.partCode = data.dynamicRoomPartCode;
                roomInfo.startTime = data.sessionStartTime;
                roomInfo.endTime = data.sessionEndTime;
                roomInfo.creator = data.creatorAccountId;
                roomInfo.description = data.topic;
                roomInfo.isRecurring = false;
                roomInfo.isPersonalOffice = false;
                roomInfo.customScene = data.customScene;
                roomInfo.ownerName = data.creatorName;

                rt.Add(roomInfo);
            }

            StartCoroutine(GenerateAgendaMeeting(rt));
        }

        /// <summary>
        /// Drops responses that belong to a different start date: the key is the seconds between
        /// the local epoch and startTime, so a start one day later gives a key 86400 higher, and it
        /// must equal requestPid. A result code other than 1 takes the same failure path as
        /// OnRetrieveDynamicSessionError; otherwise the result object is cast to a MeetingRoomInfo
        /// list and built.
        /// </summary>
        private void OnGetMeetingListCallback(AccountBaseResult accountBaseResult)
        {
            double _requestPid = (startTime - UnixEpoch.ToLocalTime()).TotalSeconds;
            if (requestPid != _requestPid)
                return;

            if (accountBaseResult.nResultCode != 1)
            {
                Debug.LogError("[NewLobbyMeetingListController] Fail Download MeetingList, Error code is " + accountBaseResult.nResultCode);

                loadingCycle.SetActive(false);
                reloadCycle.SetActive(false);
                refreshMeetingList = false;

                createMeetingButtonObj.SetActive(true);
                meetingListRoot.SetActive(false);
                createFirstMeetingRoot.SetActive(false);

                EventBus.TriggerEvent(new AgendaRoomErrorEvent(UpdateText("STRING_MessageMenu_Title_NoMeetingList", "No meeting data")));

                StartCoroutine(RefreshScrollBar());
                return;
            }

            List<MeetingRoomInfo> rt = (List<MeetingRoomInfo>)accountBaseResult.GetResultObject();

            StartCoroutine(GenerateAgendaMeeting(rt));
        }
        #endregion

        #region Tool
        /// <summary>
        /// Decides whether a meeting, in Unix seconds, belongs to the day [st, et] being built. On
        /// day 0 it counts if its start or its end falls inside, so a meeting that began before
        /// startTime but ends on day 0 is listed there; on later days only the start counts. With
        /// st=0 and et=86399, a meeting from -3600 to 1800 matches on day 0 by its end, and on day
        /// 1 (st=86400) neither it nor any meeting starting on day 0 matches again, so each meeting
        /// lands on one day.
        /// </summary>
        private bool isMeetingInRange(long st, long et, long meetingStart, long meetingEnd)
        {
            bool isInRange = false;
            /********
                Case discussion:
                Study Range(st~et) ex. Monday 11/18 0:0:0 ~ Sunday 11/25 0:0:0
                Meeting
                    1. Not include st, but include et
                        Monday 11/18 0:0:0 ~ Tuesday 11/19 0:0:0
                    2. Inside, not including st and et
                        Fri 11/15 0:0:0 ~ Sat 12/1 0:0 0
                    3. Inside, not including et
                        Tue 11/19 ~ 11/21
                    4. Include st and et
                        Sun 11/18 ~ 11/24
                    5. Not include st and et
                        Fri 11/11 ~ Wed 12/1
            *********/
            if (currentDaysOffset == 0)
            {
                // Both ends are inclusive; because et is 23:59:59 and the next day's st is one
                // second later, adjacent day ranges do not overlap.
                if ((meetingEnd >= st && meetingEnd <= et) ||
                   (meetingStart >= st && meetingStart <= et))
                {
                    isInRange = true;
                }
            }
            else
            {
                if ((meetingStart >= st && meetingStart <= et))
                {
                    isInRange = true;
                }
            }
            return isInRange;
        }

        /// <summary>
        /// Advances currentDaysOffset by one for each 86400-second step that refTime needs to reach
        /// startTime, stopping once the offset reaches 7. Starting at offset 0 with startTime
        /// 100000 above refTime, the first call makes it 1 and recurses with refTime+86400, still
        /// below, so it becomes 2; the next refTime is 72800 above startTime and the recursion
        /// ends. It adds to the existing offset rather than resetting it.
        /// </summary>
        private void CheckMeetingTime(long startTime, long refTime)
        {
            if (startTime > refTime)
            {
                currentDaysOffset++;
                if (currentDaysOffset >= 7)
                {
                    return;
                }
                else
                {
                    CheckMeetingTime(startTime, refTime + 60 * 60 * 24);
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Returns the localized text for key, or logs an error and returns defaultText when the
        /// lookup gives null or an empty string.
        /// </summary>
        private string UpdateText(string key, string defaultText)
        {
            var tmpText = LanguageManager.Instance.GetTextValue(key);
            if (string.IsNullOrEmpty(tmpText))
            {
                Debug.LogError("SmartLocalization text not found! key:" + key);
                return defaultText;
            }
            return tmpText;
        }

        /// <summary>
        /// Returns whole Unix seconds for a local DateTime: the tick difference from the epoch in
        /// local time has its last four digits cut off as text (ticks to milliseconds) and is then
        /// divided by 1000. For 17000000000000000 ticks that gives 1700000000000 and then
        /// 1700000000. A difference with fewer than five digits, or a negative one, leaves an empty
        /// string or a bare minus sign for long.Parse, which throws FormatException.
        /// </summary>
        private long ConvertDataTimeToLong(DateTime dt)
        {
            DateTime origin = UnixEpoch.ToLocalTime();
            TimeSpan diff = dt.Subtract(origin);
            var d_ticks = diff.Ticks;
            d_ticks = long.Parse(d_ticks.ToString().Substring(0, d_ticks.ToString().Length - 4)) / 1000;
            return d_ticks;
        }

        /// <summary>
        /// Reverse of ConvertDataTimeToLong: appending seven zeros multiplies seconds by 10,000,000
        /// ticks, so 1700000000 becomes 17000000000000000 ticks, added to the UTC epoch and
        /// converted to local time.
        /// </summary>
        private DateTime ConvertLongToDateTime(long d)
        {
            var d_ticks = long.Parse(d + "0000000");
            return UnixEpoch.AddTicks(d_ticks).ToLocalTime();
        }
        #endregion


        /// <summary>
        /// Rebuilds for the current startTime by calling OnDateSelected, unless refreshMeetingList
        /// says a load is in progress.
        /// </summary>
        public void ReloadMeetingList()
        {
            if (refreshMeetingList)
                return;

            NewLobbySelectDateEvent theEvent = new NewLobbySelectDateEvent(startTime);
            OnDateSelected(theEvent);
        }

        /// <summary>
        /// Raises the upsell button event instead of the create-meeting event when
        /// isCreateMeetingValid is false.
        /// </summary>
        public void OnCreateMeetingButtonClicked()
        {
            if (!isCreateMeetingValid)
            {
                EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.UpsellBtn));
                return;
            }

            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.CreateMeetingBtn));
        }

        /// <summary>
        /// Called every second from InvokeRepeating. It skips when the list is locked at alpha 0.5,
        /// when the list root is inactive, or while a touch pad is held, so colliders turned off in
        /// Update are not reworked during a teleport; otherwise every shown room checks its
        /// collider against boxCollider.
        /// </summary>
        public void onSliderBarDrag()
        {
            if (meetingListCanvasGroup.alpha == 0.5f || !meetingListRoot.activeInHierarchy)
                return;

            if (!needUpdateCollider)
                return;

            foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
            {
                obj.meetingController.CheckColliderBoundary(boxCollider);
            }
        }

        /// <summary>
        /// Every 60 seconds while checkMeetingInterval holds and the agenda view is active,
        /// compares each shown room's end time with the current time and marks it expired or in
        /// progress. It updates both the room and the agendaRoomInfo entry at the same index and
        /// publishes an update event for each. It waits one frame per room and stops mid-pass if
        /// the flag is cleared.
        /// </summary>
        IEnumerator checkMeetingAvailableTime()
        {
            while (checkMeetingInterval)
            {
                yield return new WaitForSeconds(60);

                if (agendaView.activeInHierarchy)
                {
                    for (int i = 0; i < currentUsedMeetingRoomPool.Count; i++)
                    {
                        yield return null;

                        if (!checkMeetingInterval)
                            break;

                        DateTime meetingDateTime = currentUsedMeetingRoomPool.ElementAt(i).meetingController.GetEndTime();

                        Debug.Log("[NewLobbyMeetingListController]:[checkMeetingAvailableTime]: Now: " + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
                        Debug.Log("[NewLobbyMeetingListController]:[checkMeetingAvailableTime]: meetingDateTime: " + meetingDateTime.ToString("yyyy-MM-dd-HH-mm-ss"));

                        if (DateTime.Now > meetingDateTime)
                        {
                            Debug.Log("[NewLobbyMeetingListController]:[checkMeetingAvailableTime]: Expire");

                            currentUsedMeetingRoomPool.ElementAt(i).meetingController.SetButtonForcePressed(false);
                            currentUsedMeetingRoomPool.ElementAt(i).meetingController.SetButtonEnabled(false);
                            currentUsedMeetingRoomPool.ElementAt(i).meetingController.IsExpire = true;
                            // Indexing agendaRoomInfo with the room's queue index relies on both
                            // being filled together, one entry per room, in GenerateAgendaMeeting.
                            agendaRoomInfo[i].agendaRoomStatus = AgendaRoomStatus.Expire;

                            EventBus.TriggerEvent(new AgendaRoomInfoUpdateEvent(agendaRoomInfo[i]));
                        }
                        else
                        {
                            Debug.Log("[NewLobbyMeetingListController]:[checkMeetingAvailableTime]: Not Expire");

                            currentUsedMeetingRoomPool.ElementAt(i).meetingController.SetButtonForcePressed(true);
                            // A room that is still running gets its button back only if the list
                            // is not locked at alpha 0.5.
                            currentUsedMeetingRoomPool.ElementAt(i).meetingController.SetButtonEnabled(meetingListCanvasGroup.alpha != 0.5f);
                            currentUsedMeetingRoomPool.ElementAt(i).meetingController.IsExpire = false;
                            agendaRoomInfo[i].agendaRoomStatus = AgendaRoomStatus.InProgress;

                            EventBus.TriggerEvent(new AgendaRoomInfoUpdateEvent(agendaRoomInfo[i]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits for the end of two frames, so the UI has laid out objects just activated or
        /// hidden, then recomputes the scroll bar and shows its background only when scrolling is
        /// enabled.
        /// </summary>
        IEnumerator RefreshScrollBar()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            singleContentRectScrollBarHelper.RefreshScrollBar();
            scrollBarBackground.SetActive(singleContentRectScrollBarHelper.IsScrollBarEnable);
        }

        /// <summary>
        /// Rebuilds the whole list from rt. Shown rooms are first parked back in the idle pool and
        /// the agenda list is cleared; then, for each of the seven days, every filtered meeting is
        /// tested, and each match takes a pooled room, is parented under that day, is configured
        /// and gets a matching AgendaRoomInfo. At the end, the days and rooms that got content are
        /// shown, the container is resized, the list is published and the expiry loop starts. It
        /// yields once per day and once per meeting per day, so 10 filtered meetings take at least
        /// 77 frames.
        /// </summary>
        IEnumerator GenerateAgendaMeeting(List<MeetingRoomInfo> rt)
        {
            bool isAnyAvailableMeeting = false;

            foreach (MeetingRoomObj usedObj in currentUsedMeetingRoomPool)
            {
                usedObj.meetingRoom.SetActive(false);
                usedObj.meetingRoom.transform.SetParent(meetingRoomPoolRoot.transform);
                meetingRoomPool.Enqueue(usedObj);
            }
            currentUsedMeetingRoomPool.Clear();
            agendaRoomInfo.Clear();
            // Deferred LINQ query: it keeps meetings no longer than 8 hours that end after
            // startTime, sorted by start, and it is re-evaluated on each of the seven passes
            // below, reading startTime at that moment.
            var rtFilter =
              (from roomInfo in rt
               where ((roomInfo.endTime - roomInfo.startTime) <= specialRoomLimitSecond)
               where (roomInfo.endTime > ConvertDataTimeToLong(startTime))
               orderby roomInfo.startTime
               select roomInfo);

            currentDaysOffset = 0;
            // Only the first day's flag is cleared here; each later one is cleared as the loop
            // advances into it.
            isCurrentDaysOffsetSet[currentDaysOffset] = false;

            while (currentDaysOffset < 7)
            {
                yield return null;

                // Day range in Unix seconds, from the day's start to 23:59:59 on the same day.
                long stDT = ConvertDataTimeToLong(startTime.AddDays(currentDaysOffset));
                long etDT = ConvertDataTimeToLong(startTime.AddDays(currentDaysOffset).AddHours(23).AddMinutes(59).AddSeconds(59));

                foreach (MeetingRoomInfo meeting in rtFilter)
                {
                    yield return null;

                    if (isMeetingInRange(stDT, etDT, meeting.startTime, meeting.endTime))
                    {
                        DateTime meetingStartDateTime = ConvertLongToDateTime(meeting.startTime);
                        DateTime meetingEndDateTime = ConvertLongToDateTime(meeting.endTime);

                        // The first meeting found for a day writes that day's title.
                        if (!isCurrentDaysOffsetSet[currentDaysOffset])
                        {
                            isCurrentDaysOffsetSet[currentDaysOffset] = true;


                            // Compares month and day only, not year, against today. If they are
                            // equal the title is the localized Today text with its key stored;
                            // otherwise it is the long date in cultureInfo with an empty key.
                            if ((startTime.AddDays(currentDaysOffset).Month == DateTime.Now.Month) && (startTime.AddDays(currentDaysOffset).Day == DateTime.Now.Day))
                            {
                                daysTitles[currentDaysOffset].daytitle.text = UpdateText("STRING_LobbyUI_MeetingList_Today", "Today");
                                daysTitles[currentDaysOffset].dayTitleStringKey = "STRING_LobbyUI_MeetingList_Today";
                            }
                            else
                            {
                                daysTitles[currentDaysOffset].daytitle.text = startTime.AddDays(currentDaysOffset).ToString("D", cultureInfo);
                                daysTitles[currentDaysOffset].dayTitleStringKey = string.Empty;
                                // The stored dateTime is the start of this day's first meeting,
                                // and it is what a language change reformats.
                                daysTitles[currentDaysOffset].dateTime = meetingStartDateTime;
                            }
                        }

                        isAnyAvailableMeeting = true;

                        AgendaRoomInfo agendaRoomInfoItem = new AgendaRoomInfo();

                        // Create Pool
                        if (meetingRoomPool.Count == 0)
                        {
                            // Instantiates a new room only when the idle pool is empty, enqueuing
                            // it so the dequeue below serves both cases.
                            GameObject obj = Instantiate(VRMeetingPrefabManager.instance.LobbyPrefab.NewLobbyMenuPrefabsCategory.meetingPrefab, meetingRoomPoolRoot.transform);

                            MeetingsController meetingObjController = obj.GetComponent<MeetingsController>();

                            meetingRoomObj = new MeetingRoomObj(obj, meetingObjController);

                            meetingRoomPool.Enqueue(meetingRoomObj);
                        }

                        meetingRoomObj = meetingRoomPool.Dequeue();

                        meetingRoomObj.meetingRoom.transform.SetParent(daysObjects[currentDaysOffset].transform);
                        // Clears any offset the entry kept from its previous parent.
                        meetingRoomObj.meetingRoom.transform.localPosition = Vector3.zero;

                        meetingRoomObj.meetingController.SetDescription(meeting.description);
                        meetingRoomObj.meetingController.SetIntervalTime(meetingStartDateTime, meetingEndDateTime);
                        meetingRoomObj.meetingController.SetMeetingId(meeting.roomId);
                        meetingRoomObj.meetingController.SetButtonForcePressed(false);
                        Debug.Log("[NewLobbyMeetingListController]:[GenerateAgendaMeeting]: MeetingID: " + meeting.roomId);
                        Debug.Log("[NewLobbyMeetingListController]:[GenerateAgendaMeeting]: Now: " + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
                        Debug.Log("[NewLobbyMeetingListController]:[GenerateAgendaMeeting]: meetingDateTime: " + meetingEndDateTime.ToString("yyyy-MM-dd-HH-mm-ss"));
                        // A room whose end time has passed is marked expired and its button is
                        // disabled; otherwise it is enabled and force-pressed.
                        if (DateTime.Now > meetingEndDateTime)
                        {
                            Debug.Log("[NewLobbyMeetingListController]:[GenerateAgendaMeeting]: Expire");

                            meetingRoomObj.meetingController.IsExpire = true;
                            meetingRoomObj.meetingController.SetButtonEnabled(false);
                            agendaRoomInfoItem.agendaRoomStatus = AgendaRoomStatus.Expire;
                        }
                        else
                        {
                            Debug.Log("[NewLobbyMeetingListController]:[GenerateAgendaMeeting]: Not Expire");

                            meetingRoomObj.meetingController.IsExpire = false;
                            meetingRoomObj.meetingController.SetButtonEnabled(true);
                            meetingRoomObj.meetingController.SetButtonForcePressed(true);
                            agendaRoomInfoItem.agendaRoomStatus = AgendaRoomStatus.InProgress;
                        }

                        meetingRoomObj.meetingController.SetToken(meeting.token);


                        if (meeting.isRecurring == true)
                        {
                            meetingRoomObj.meetingController.SetRecurrent(true);
                        }
                        else
                        {
                            meetingRoomObj.meetingController.SetRecurrent(false);
                        }

                        // The third argument is whether the signed-in account created the meeting;
                        // the same check sets isHost below.
                        meetingRoomObj.meetingController.SetMeetingPassword(meeting.hostCode, meeting.partCode, SocialManager.instance.IsSignInAccount(meeting.creator));

                        // Enqueued here and its AgendaRoomInfo added a few lines on, so both
                        // collections keep the same order.
                        currentUsedMeetingRoomPool.Enqueue(meetingRoomObj);

                        meetingRoomObj.meetingController.SetCustomScene(meeting.customScene);

                        agendaRoomInfoItem.roomId = meeting.roomId;
                        agendaRoomInfoItem.title = meeting.description;
                        agendaRoomInfoItem.date = meetingRoomObj.meetingController.GetIntervalTimeDisplayString();
                        agendaRoomInfoItem.startTime = meeting.startTime;
                        agendaRoomInfoItem.hostCode = meeting.hostCode;
                        agendaRoomInfoItem.guestCode = meeting.partCode;
                        agendaRoomInfoItem.dayOffset = currentDaysOffset;
                        agendaRoomInfoItem.token = meeting.token;
                        // Copies the day title as it stands now; a later reassignment of the title
                        // text does not change this stored string.
                        agendaRoomInfoItem.dayDescription = daysTitles[currentDaysOffset].daytitle.text;
                        agendaRoomInfoItem.dayTitleStringKey = daysTitles[currentDaysOffset].dayTitleStringKey;
                        agendaRoomInfoItem.dayTitleDateTime = daysTitles[currentDaysOffset].dateTime;
                        agendaRoomInfoItem.isRecurrent = meetingRoomObj.meetingController.IsRecurrent;
                        agendaRoomInfoItem.isHost = SocialManager.instance.IsSignInAccount(meeting.creator);
                        agendaRoomInfoItem.customScene = meeting.customScene;

                        agendaRoomInfo.Add(agendaRoomInfoItem);

                        // Viverse Portal Location
                        Vector3 PortalLocation = this.transform.TransformPoint(this.transform.localPosition + new Vector3(0.0f, 0.0f, -1.5f));

                        // Room data passed with the portal anchor, which is placed at the world
                        // point this transform maps from its local position plus (0, 0, -1.5),
                        // using this object's world rotation.
                        FileRoomData fileRoomData = new FileRoomData()
                        {
                            token = meeting.token,
                            roomId = meeting.roomId,
                            customScene = meeting.customScene,
                            description = meeting.description,
                            startTime = meeting.startTime,
                            endTime = meeting.endTime,
                            password = meeting.hostCode,
                            guestCode = meeting.partCode
                        };

                        meetingRoomObj.meetingController.SetViverseSuperAppPortalAnchor(PortalLocation, this.transform.rotation.eulerAngles, fileRoomData);
                    }
                }

                // Advances the day and clears its flag; the guard is needed because the last step
                // reaches 7, past the end of the array.
                currentDaysOffset++;
                if (currentDaysOffset < isCurrentDaysOffsetSet.Length)
                {
                    isCurrentDaysOffsetSet[currentDaysOffset] = false;
                }
            }

            loadingCycle.SetActive(false);
            reloadCycle.SetActive(false);
            refreshMeetingList = false;


            // Only days that received a meeting are switched on here.
            for (int i = 0; i < daysObjects.Length; i++)
            {
                if (isCurrentDaysOffsetSet[i])
                {
                    daysObjects[i].SetActive(true);
                }
            }

            int count = 0;
            foreach (MeetingRoomObj obj in currentUsedMeetingRoomPool)
            {
                obj.meetingRoom.SetActive(true);
                count++;
            }

            // Sets the container's minimum anchor height to one fifth of the room count, never
            // below 1: 3 rooms give 1.0 and 12 rooms give 2.4.
            if (meetingsContainer != null)
            {
                float count_N_Number = count / 5.0f;
                if (count_N_Number < 1.0f)
                    count_N_Number = 1.0f;

                RectTransform tmpRectT = meetingsContainer.GetComponent<RectTransform>();
                tmpRectT.anchorMin = new Vector2(0.5f, count_N_Number);
            }

            EventBus.TriggerEvent(new AgendaRoomListUpdateEvent(agendaRoomInfo));

            // With at least one meeting, the list and the create button show; with none, only the
            // first-meeting prompt shows.
            createMeetingButtonObj.SetActive(isAnyAvailableMeeting);
            meetingListRoot.SetActive(isAnyAvailableMeeting);
            createFirstMeetingRoot.SetActive(!isAnyAvailableMeeting);

            // The flag is set before the expiry loop starts, since that loop exits at once when it
            // is false.
            checkMeetingInterval = true;
            StartCoroutine(RefreshScrollBar());
            StartCoroutine(checkMeetingAvailableTime());
        }
    }
}
