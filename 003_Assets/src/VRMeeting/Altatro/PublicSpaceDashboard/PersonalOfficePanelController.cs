/*
 * Runs the personal-office dashboard panel. It lists the user's next sessions from a
 * dynamic-session web request and recommended public spaces from a public-space web request, and
 * it can switch to a full session list split into today and later. SetupPanel resets the view,
 * applies localized text, loads the avatar snapshot and starts both requests. Each result callback
 * fills the pre-placed slot objects or clones a template, and then clears its own in-progress
 * flag, which Update merges into isRefreshing. Button handlers raise EventBus events that open
 * other UIs and then hide the panel by moving it far below the scene. ReboundPanel and
 * ReDisplayPanel restore the stored height, and a refresh from the dashboard view first reloads
 * the user's buildings, VFB user info, name and org meetings.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using MalbersAnimations;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using VRMeeting;
using VRMeeting.Composer.AltatroForBusiness;
using VRMeeting.Data;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;
using VRMeeting.Events.UsersProfile;
using VRMeeting.Interaction;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.TimeUtils;
using VRMeeting.Tools;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Altatro.Dashboard;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.WebService;
using Object = UnityEngine.Object;

namespace VRMeeting.Altatro.PublicSpaceDashboard
{
    /// <summary>
    /// This class manages the panel of the personal office.
    /// </summary>
    public class PersonalOfficePanelController : MonoBehaviour
    {
        /// <summary>
        /// Its material, not its sprite, receives the self avatar snapshot texture through
        /// VRMeetingAvatarSnapshotManager.SetupAvatarTexture in SetupPanel.
        /// </summary>
        [SerializeField]
        private Image userImage;

        /// <summary>
        /// The logo and the top-left button swap visibility: the logo shows in the dashboard view
        /// and the button shows in the all-sessions view, as set by InitView,
        /// OnClickViewAllSessions, OnClickBackToPreView and the all-sessions branch of
        /// OnRetrieveSessionComplete.
        /// </summary>
        [SerializeField]
        private GameObject topLeftLogo;

        [SerializeField]
        private GameObject topLeftButton;

        [SerializeField]
        private TextMeshProUGUI topLeftButtonText;

        /// <summary>
        /// The join-by-input button and the avatar icon are hidden while all sessions are listed
        /// and shown again by OnClickBackToPreView and InitView.
        /// </summary>
        [SerializeField]
        private GameObject joinInputButton;

        [SerializeField]
        private GameObject avatarIconButton;

        /// <summary>
        /// Fixed, pre-placed slot objects for the dashboard's upcoming sessions. They are only
        /// shown or hidden, never destroyed, and at most three of them are filled, in start-time
        /// order. Null entries are tolerated and skipped.
        /// </summary>
        [SerializeField]
        private List<GameObject> listUpComingSession = new List<GameObject>();
        /// <summary>
        /// Fixed slots for recommended public spaces. Slot i shows tempFilterPublicSpaceData[i], so
        /// OnClickPublicSpaceItem relies on the slot index matching the sorted filtered list.
        /// </summary>
        [SerializeField]
        private List<GameObject> listPublicSpace = new List<GameObject>();

        /// <summary>
        /// Dashboard section for upcoming sessions: the root holds either the scroll area with
        /// slots or the empty-state object, and ShowEmptySession and ShowUpComingSessions toggle
        /// between the two.
        /// </summary>
        [SerializeField]
        private GameObject upComingSessionsRoot;
        [SerializeField]
        private GameObject upComingSessionsScrollRoot;
        [SerializeField]
        private GameObject emptyUpComingSessionRoot;

        [SerializeField]
        private TextMeshProUGUI emptyUpComingSessionText;

        [SerializeField]
        private TextMeshProUGUI upComingSessionsText;

        [SerializeField]
        private TextMeshProUGUI viewAllSessionsText;

        /// <summary>
        /// Disabled, collider included, whenever the session request yields nothing to show, so it
        /// can't be pressed on an empty list.
        /// </summary>
        [SerializeField]
        private InteractButton btnViewAllSessions;
        /// <summary>
        /// Only deactivated by InitView; the dashboard fills the listUpComingSession slots rather
        /// than cloning this object.
        /// </summary>
        [SerializeField]
        private GameObject upComingSessionTemplate;

        /// <summary>
        /// Dashboard section for public spaces, toggled between the scroll area and the empty-state
        /// object in the same way as the session section.
        /// </summary>
        [SerializeField]
        private GameObject publicSpacesRoot;
        [SerializeField]
        private GameObject publicSpaceScrollRoot;
        [SerializeField]
        private GameObject emptyPublicSpaceRoot;

        [SerializeField]
        private TextMeshProUGUI emptyPublicSpaceText;

        [SerializeField]
        private TextMeshProUGUI publicSpaceText;

        [SerializeField]
        private TextMeshProUGUI viewAllPublicSpacesText;

        [SerializeField]
        private InteractButton btnViewAllPublicSpaces;

        /// <summary>
        /// The three tag labels all receive the same localized "public" string in
        /// UpdateLocalization. SetPublicSpaceTime separately re-localizes each item's PublicTag
        /// text.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI textPublicSpaceItemTag1;

        [SerializeField]
        private TextMeshProUGUI textPublicSpaceItemTag2;

        [SerializeField]
        private TextMeshProUGUI textPublicSpaceItemTag3;
        [SerializeField]
        private TextMeshProUGUI todayText;

        [SerializeField]
        private TextMeshProUGUI upComingText;

        [SerializeField]
        private TextMeshProUGUI settingText;

        [SerializeField]
        private TextMeshProUGUI joinSessionText;
        /// <summary>
        /// Container for the all-sessions view. Its today and later content roots receive clones of
        /// sessionItemTemplate, and each group's root and heading hide when that group is empty.
        /// </summary>
        [SerializeField]
        private GameObject allSessionsRoot;

        [SerializeField]
        private GameObject todayContentRoot;

        [SerializeField]
        private GameObject upComingContentRoot;

        /// <summary>
        /// Cloned once per session in the all-sessions view. A clone gets its CalendarItemData
        /// filled only if the template already carries that component.
        /// </summary>
        [SerializeField]
        private GameObject sessionItemTemplate;

        /// <summary>
        /// The dialog must carry an AltatroCalendarInputJoinSessionController for
        /// OnClickJoinSessionInputBtn to open it. It is closed again whenever the panel is reset or
        /// brought back into view.
        /// </summary>
        [SerializeField]
        private GameObject inputJoinDialogue;

        /// <summary>
        /// InitView always activates the VR settings button and deactivates the other one. No other
        /// method here toggles them.
        /// </summary>
        [SerializeField]
        private GameObject settingBtnVR;

        [SerializeField]
        private GameObject settingBtnVM;

        /// <summary>
        /// Clones created by CloneSessionItems for the all-sessions view. This list owns them, and
        /// ClearAllSessions destroys them and empties it.
        /// </summary>
        private List<GameObject> listSessionItem = new List<GameObject>();
        /// <summary>
        /// Recommended public spaces sorted by rank. The list is kept after display so a slot index
        /// can be mapped back to its room data when the slot is clicked.
        /// </summary>
        private List<PublicMeetingRoomData> tempFilterPublicSpaceData = new List<PublicMeetingRoomData>();
        /// <summary>
        /// Panel height saved before hiding, so the panel can be put back. It stays 0 until
        /// HidePanel first runs while the panel is visible.
        /// </summary>
        private float tempY;
        /// <summary>
        /// True between OnClickViewAllSessions and OnClickBackToPreView or SetupPanel. It decides
        /// which list RetriveSessions clears and how OnRetrieveSessionComplete shows results, and
        /// it stops RetrivePublicSpace from running.
        /// </summary>
        private bool isViewingAllSessions;
        /// <summary>
        /// Set when a public-space UI is opened from this panel. While it is true, ReDisplayPanel
        /// leaves the panel hidden; ReboundPanel and the view-switch handlers clear it.
        /// </summary>
        private bool isViewingPublicSpace;

        /// <summary>
        /// Combined busy flag checked by OnClickRefresh. Update derives it from the two per-request
        /// flags below, and OnClickRefresh and the building-refresh callbacks also set it directly.
        /// </summary>
        private bool isRefreshing;
        /// <summary>
        /// Per-request in-progress flags. Each is set when its request starts and cleared on every
        /// exit path of its success and error callbacks, so a second request of the same kind is
        /// ignored until then.
        /// </summary>
        private bool isRefreshingSessions;
        private bool isRefreshingPublicSpace;

        /// <summary>
        /// Subscribes to the portal-close and settings events while enabled and announces menu
        /// focus under this object's name. OnDisable undoes both symmetrically.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[PersonalOfficePanelController]:[OnEnable]");
            EventBus.StartListeningEvent<AltatroCloseSuperAppPortalEvent>(OnAltatroCloseSuperAppPortalEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }

        /// <summary>
        /// Besides unsubscribing and leaving focus, it reports the dashboard UI as hidden, whatever
        /// the VR mode.
        /// </summary>
        private void OnDisable()
        {
            Debug.Log("[PersonalOfficePanelController]:[OnDisable]");
            EventBus.StopListeningEvent<AltatroCloseSuperAppPortalEvent>(OnAltatroCloseSuperAppPortalEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new VfbDashboardUiVisibleEvent(gameObject, false));
        }

        /// <summary>
        /// Keeps isRefreshing in step with the two request flags: it turns on when either request
        /// is running and turns off once both have finished. A value set directly while neither
        /// request runs is therefore cleared on the next frame.
        /// </summary>
        private void Update()
        {
            if (!isRefreshing)
            {
                if (isRefreshingSessions || isRefreshingPublicSpace)
                {
                    isRefreshing = true;
                }
            }
            else if (!isRefreshingSessions && !isRefreshingPublicSpace)
            {
                isRefreshing = false;
            }
        }

        /// <summary>
        /// Closing the super-app portal brings the panel back unconditionally, also clearing
        /// isViewingPublicSpace, unlike ReDisplayPanel.
        /// </summary>
        private void OnAltatroCloseSuperAppPortalEvent(AltatroCloseSuperAppPortalEvent evt)
        {
            Debug.Log("[PersonalOfficePanelController]:[OnAltatroCloseSuperAppPortalEvent]");
            ReboundPanel();
        }

        /// <summary>
        /// Only a language change matters here; any other settings item, or a null event, is
        /// ignored.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            Debug.Log("[PersonalOfficePanelController]:[OnPDSSettingsChangedEvent]");
            if (inEvent != null && inEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log("[PersonalOfficePanelController]:[OnPDSSettingsChangedEvent]: Language changed");
                UpdateLocalization();
            }
        }

        /// <summary>
        /// Hides the panel by moving it to y = -99999 rather than deactivating it, so OnDisable and
        /// its event unsubscription don't run and the panel keeps listening.
        /// </summary>
        public void HidePanel()
        {
            Debug.Log("[PersonalOfficePanelController]:[HidePanel]");
            // Saving only when not already at the hidden height keeps a second HidePanel call from
            // overwriting the real height with -99999; for example, saved 1.2 stays 1.2.
            if (transform.position.y != -99999f)
            {
                tempY = transform.position.y;
            }
            transform.position = new Vector3(transform.position.x, -99999f, transform.position.z);
            // The visibility event is raised only in non-VR mode, both here and in the two restore
            // methods.
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent(new VfbDashboardUiVisibleEvent(gameObject, false));
            }
        }

        /// <summary>
        /// Restores the saved height and closes the join dialog. It also clears
        /// isViewingPublicSpace, so later ReDisplayPanel calls work again.
        /// </summary>
        public void ReboundPanel()
        {
            Debug.Log("[PersonalOfficePanelController]:[ReboundPanel]");
            isViewingPublicSpace = false;
            transform.position = new Vector3(transform.position.x, tempY, transform.position.z);
            inputJoinDialogue.SetActive(false);
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent(new VfbDashboardUiVisibleEvent(gameObject, true));
            }
        }

        /// <summary>
        /// Same restore as ReboundPanel, except it does nothing while a public-space UI opened from
        /// this panel is active, and it leaves that flag untouched.
        /// </summary>
        public void ReDisplayPanel()
        {
            Debug.Log("[PersonalOfficePanelController]:[ReDisplayPanel]");
            if (isViewingPublicSpace)
            {
                return;
            }
            transform.position = new Vector3(transform.position.x, tempY, transform.position.z);
            inputJoinDialogue.SetActive(false);
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent(new VfbDashboardUiVisibleEvent(gameObject, true));
            }
        }

        /// <summary>
        /// Re-reads every label from LanguageManager. It runs at setup and on each language change;
        /// texts set from data, such as titles and times, are not touched.
        /// </summary>
        private void UpdateLocalization()
        {
            Debug.Log("[PersonalOfficePanelController]:[UpdateLocalization]");
            // The top-left button shares its label with the upcoming-sessions heading.
            topLeftButtonText.text = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_UpcomingSessions");
            emptyUpComingSessionText.text = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_EmptyUpcomingSession");
            emptyPublicSpaceText.text = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_EmptyPublicSpace");
            todayText.text = LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
            upComingText.text = LanguageManager.Instance.GetTextValue("STRING_Dashboard_Upcoming");
            settingText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_Setting");
            joinSessionText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_Title");
            upComingSessionsText.text = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_UpcomingSessions");
            viewAllSessionsText.text = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_ViewAll");
            viewAllPublicSpacesText.text = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_ViewAll");
            publicSpaceText.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpaceListUi_Title");
            textPublicSpaceItemTag1.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Detailed_Ui_Label_Public");
            textPublicSpaceItemTag2.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Detailed_Ui_Label_Public");
            textPublicSpaceItemTag3.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Detailed_Ui_Label_Public");
        }

        /// <summary>
        /// Toggles both the collider and the button's own enabled state, so a disabled button
        /// neither looks active nor receives hits.
        /// </summary>
        private void SetViewAllSessionsButtonEnable(bool bEnable)
        {
            btnViewAllSessions.SetColliderEnable(bEnable);
            btnViewAllSessions.SetBtnEnable(bEnable);
        }

        private void SetViewAllPublicSpacesButtonEnable(bool bEnable)
        {
            btnViewAllPublicSpaces.SetColliderEnable(bEnable);
            btnViewAllPublicSpaces.SetBtnEnable(bEnable);
        }

        /// <summary>
        /// Hides the fixed upcoming-session slots without destroying them, because the same slot
        /// objects are refilled on the next fetch.
        /// </summary>
        private void ClearAllUpComingSessions()
        {
            for (int i = 0; i < listUpComingSession.Count; i++)
            {
                if (listUpComingSession[i] != null)
                {
                    listUpComingSession[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Destroys every cloned all-sessions item. Unity defers the destruction to the end of the
        /// frame, and the list is emptied right away so the old objects are no longer tracked.
        /// </summary>
        private void ClearAllSessions()
        {
            for (int i = 0; i < listSessionItem.Count; i++)
            {
                Object.Destroy(listSessionItem[i]);
            }
            listSessionItem.Clear();
        }

        private void ClearAllPublicSpaces()
        {
            for (int i = 0; i < listPublicSpace.Count; i++)
            {
                if (listPublicSpace[i] != null)
                {
                    listPublicSpace[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shows the empty state for sessions: hides all slots, disables "view all", and shows the
        /// section with only its empty message visible.
        /// </summary>
        private void ShowEmptySession()
        {
            Debug.Log("[PersonalOfficePanelController]:[ShowEmptySession]");
            ClearAllUpComingSessions();
            SetViewAllSessionsButtonEnable(false);
            upComingSessionsRoot.SetActive(true);
            upComingSessionsScrollRoot.SetActive(false);
            emptyUpComingSessionRoot.SetActive(true);
            // The empty message is shown here explicitly, because InitView hides it after calling
            // this method until a fetch actually reports nothing.
            emptyUpComingSessionText.SetEnable(true);
        }

        /// <summary>
        /// Shows the section with its scroll area. The slots themselves are activated one by one by
        /// the caller.
        /// </summary>
        private void ShowUpComingSessions()
        {
            Debug.Log("[PersonalOfficePanelController]:[ShowUpComingSessions]");
            SetViewAllSessionsButtonEnable(true);
            upComingSessionsRoot.SetActive(true);
            upComingSessionsScrollRoot.SetActive(true);
            emptyUpComingSessionRoot.SetActive(false);
        }

        /// <summary>
        /// Public-space counterpart of ShowEmptySession, with the same slot hiding and button
        /// disabling.
        /// </summary>
        private void ShowEmptyPublicSpace()
        {
            Debug.Log("[PersonalOfficePanelController]:[ShowEmptyPublicSpace]");
            ClearAllPublicSpaces();
            SetViewAllPublicSpacesButtonEnable(false);
            publicSpacesRoot.SetActive(true);
            publicSpaceScrollRoot.SetActive(false);
            emptyPublicSpaceRoot.SetActive(true);
            emptyPublicSpaceText.SetEnable(true);
        }

        /// <summary>
        /// Shows the public-space scroll area and enables "view all". Slots stay hidden unless the
        /// caller fills them.
        /// </summary>
        private void ShowPublicSpace()
        {
            Debug.Log("[PersonalOfficePanelController]:[ShowPublicSpace]");
            SetViewAllPublicSpacesButtonEnable(true);
            publicSpacesRoot.SetActive(true);
            publicSpaceScrollRoot.SetActive(true);
            emptyPublicSpaceRoot.SetActive(false);
        }

        /// <summary>
        /// Converts a local DateTime to whole seconds since the Unix epoch. Ticks are 100 ns units,
        /// so dropping the last four digits gives milliseconds and dividing by 1000 gives seconds.
        /// </summary>
        private long ConvertDataTimeToLong(DateTime dt)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The epoch is moved into local time so that subtracting it from a local wall-clock
            // time gives the offset from the Unix epoch rather than from local midnight of that
            // day.
            DateTime localEpoch = epoch.ToLocalTime();
            TimeSpan span = dt.Subtract(localEpoch);
            long value = span.Ticks;
            // Worked example: a span of one day is 864,000,000,000 ticks; trimming four digits
            // leaves 86,400,000 ms, and dividing by 1000 gives 86,400 s.
            value = long.Parse(value.ToString().Substring(0, value.ToString().Length - 4)) / 1000L;
            return value;
        }

        /// <summary>
        /// Puts the panel in its default dashboard layout with nothing listed. Both sections show
        /// their empty roots, but the empty messages are hidden until a fetch result arrives.
        /// </summary>
        private void InitView()
        {
            Debug.Log("[PersonalOfficePanelController]:[InitView]");
            settingBtnVR.SetActive(true);
            settingBtnVM.SetActive(false);
            topLeftLogo.SetActive(true);
            topLeftButton.SetActive(false);
            joinInputButton.SetActive(true);
            avatarIconButton.SetActive(true);
            upComingSessionTemplate.SetActive(false);
            inputJoinDialogue.SetActive(false);
            ClearAllSessions();
            ClearAllUpComingSessions();
            ClearAllPublicSpaces();
            ShowEmptySession();
            ShowEmptyPublicSpace();
            emptyUpComingSessionText.SetEnable(false);
            emptyPublicSpaceText.SetEnable(false);
        }

        /// <summary>
        /// Entry point for showing the panel: reset, localize, load the avatar, then fetch. The
        /// avatar load runs asynchronously, and a failure only logs.
        /// </summary>
        public void SetupPanel()
        {
            Debug.Log("[PersonalOfficePanelController]:[SetupPanel]");
            InitView();
            UpdateLocalization();
            VRMeetingAvatarSnapshotManager.instance.LoadSelfAvatarSnapshotFromCache(
                (Texture2D texture, int genderIdx, bool isDefaultAvatar) =>
                {
                    Debug.Log("[PersonalOfficePanelController]:[SetDashboard]: Set self avatar snapshot");
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, userImage.material, genderIdx, isDefaultAvatar);
                },
                (string errorMsg) =>
                {
                    Debug.LogError("[PersonalOfficePanelController]:[SetDashboard] Load self avatar snapshot from cache failed. Do nothing.");
                });
            // The flag is reset before the fetches because RetrivePublicSpace returns immediately
            // while the all-sessions view is active.
            isViewingAllSessions = false;
            RetriveSessions();
            RetrivePublicSpace();
        }

        /// <summary>
        /// Requests the sessions for the local-time window from today's midnight through the end of
        /// the tenth day after it. The response goes to OnRetrieveSessionComplete or
        /// OnRetrieveSessionError.
        /// </summary>
        private void RetriveSessions()
        {
            Debug.Log("[PersonalOfficePanelController]:[RetriveSessions]");
            // While a session request is in flight, further calls are dropped, not queued, so a
            // click during loading does nothing.
            if (isRefreshingSessions)
            {
                return;
            }
            isRefreshingSessions = true;
            // Only the list belonging to the current view is cleared: clones are destroyed in the
            // all-sessions view, and slots are hidden in the dashboard view.
            if (isViewingAllSessions)
            {
                ClearAllSessions();
            }
            else
            {
                ClearAllUpComingSessions();
            }

            // Today's midnight is built from local date parts, giving a DateTime of unspecified
            // kind that ConvertDataTimeToLong treats as local wall time.
            DateTime startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            Debug.Log("[PersonalOfficePanelController]:[RetriveSessions]: startTime: " + startTime.ToString("yyyy/MM/dd HH:mm:ss"));
            // Eleven calendar days are covered: if today is day D, the window runs from D 00:00:00
            // to D+10 23:59:59.
            DateTime endTime = startTime.AddDays(10d);
            endTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, 23, 59, 59);
            Debug.Log("[PersonalOfficePanelController]:[RetriveSessions]: endTime: " + endTime.ToString("yyyy/MM/dd HH:mm:ss"));

            RetrieveDynamicSessionTimePreiodWithouTokenInputModel inputModel = new RetrieveDynamicSessionTimePreiodWithouTokenInputModel();
            // Both bounds are sent as Unix seconds computed by ConvertDataTimeToLong.
            inputModel.startTimestamp = ConvertDataTimeToLong(startTime);
            inputModel.endTimestamp = ConvertDataTimeToLong(endTime);
            VrMeetingWebServiceHelperForVfbDynamicSession helper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            helper.RetrieveDynamicSessionTimePeriodWithoutTokenRequest(inputModel, OnRetrieveSessionComplete, OnRetrieveSessionError);
        }

        /// <summary>
        /// Any request error leaves the section in its empty state, with the message visible.
        /// </summary>
        private void OnRetrieveSessionError(string msg)
        {
            Debug.Log("[PersonalOfficePanelController]:[OnRetrieveSessionError]: " + msg);
            isRefreshingSessions = false;
            ShowEmptySession();
        }

        /// <summary>
        /// Parses the session list, drops sessions that CalendarItemData reports as expired or
        /// removed, and shows what remains according to the current view. A null parse, an empty
        /// array and an all-filtered list each end in ShowEmptySession.
        /// </summary>
        private void OnRetrieveSessionComplete(string msg)
        {
            Debug.Log("[PersonalOfficePanelController]:[OnRetrieveSessionComplete]");
            DynamicSessionDataArray dataArray = JsonUtility.FromJson<DynamicSessionDataArray>(msg);
            if (dataArray == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[OnRetrieveSessionComplete]: dataArray is null");
                isRefreshingSessions = false;
                ShowEmptySession();
                return;
            }
            if (dataArray.sessions == null || dataArray.sessions.Length == 0)
            {
                Debug.Log("[PersonalOfficePanelController]:[OnRetrieveSessionComplete]: No Sessions");
                isRefreshingSessions = false;
                ShowEmptySession();
                return;
            }

            // Each session is wrapped in a CalendarItemData so that its IsExpired, IsRemoved and
            // start/end time properties can be used.
            List<CalendarItemData> availableItems = new List<CalendarItemData>();
            foreach (DynamicSessionData session in dataArray.sessions)
            {
                CalendarItemData itemData = new CalendarItemData();
                itemData.dynamicSessionData = session;
                if (!itemData.IsExpired && !itemData.IsRemoved)
                {
                    availableItems.Add(itemData);
                }
            }
            if (availableItems.Count == 0)
            {
                Debug.Log("[PersonalOfficePanelController]:[OnRetrieveSessionComplete]: No avaliable sessions");
                isRefreshingSessions = false;
                ShowEmptySession();
                return;
            }

            // ShowUpComingSessions activates the dashboard section, and the all-sessions branch
            // below then deactivates that root again, so the all-sessions view ends up with only
            // allSessionsRoot showing.
            ShowUpComingSessions();
            if (isViewingAllSessions)
            {
                Debug.Log("[PersonalOfficePanelController]:[OnRetrieveSessionComplete]: view all sessions");
                topLeftLogo.SetActive(false);
                topLeftButton.SetActive(true);
                joinInputButton.SetActive(false);
                avatarIconButton.SetActive(false);
                upComingSessionsRoot.SetActive(false);
                publicSpacesRoot.SetActive(false);
                allSessionsRoot.SetActive(true);

                // In the all-sessions view, sessions whose start falls on today's local calendar
                // date go under "Today" and all others under "Upcoming". Each group is sorted
                // inside CloneSessionItems.
                List<CalendarItemData> todayItems = new List<CalendarItemData>();
                List<CalendarItemData> laterItems = new List<CalendarItemData>();
                for (int i = 0; i < availableItems.Count; i++)
                {
                    DateTime start = availableItems[i].sessionStartTime;
                    // The date parts are compared directly, so a session at 23:59 today counts as
                    // today and one at 00:00 tomorrow does not.
                    if (start.Year == DateTime.Now.Year && start.Month == DateTime.Now.Month && start.Day == DateTime.Now.Day)
                    {
                        todayItems.Add(availableItems[i]);
                        continue;
                    }
                    laterItems.Add(availableItems[i]);
                }

                // An empty group hides both its content root and its heading, so no empty heading
                // is left on screen.
                if (todayItems.Count > 0)
                {
                    Debug.Log("[AltatroDashboardController]:[OnRetrieveSessionComplete]: Today Sessions : " + todayItems.Count.ToString());
                    CloneSessionItems(todayItems, todayContentRoot.transform);
                    todayContentRoot.SetActive(true);
                    todayText.gameObject.SetActive(true);
                }
                else
                {
                    todayContentRoot.SetActive(false);
                    todayText.gameObject.SetActive(false);
                }

                if (laterItems.Count > 0)
                {
                    Debug.Log("[AltatroDashboardController]:[OnRetrieveSessionComplete]: Not Today Sessions : " + laterItems.Count.ToString());
                    CloneSessionItems(laterItems, upComingContentRoot.transform);
                    upComingContentRoot.SetActive(true);
                    upComingText.gameObject.SetActive(true);
                }
                else
                {
                    upComingContentRoot.SetActive(false);
                    upComingText.gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.Log("[PersonalOfficePanelController]:[OnRetrieveSessionComplete]: take three upcoming sessions");
                // The dashboard shows the earliest sessions. With 5 sessions and 3 slots, sessions
                // 0 to 2 after sorting are shown; with 2 sessions, only slots 0 and 1 are
                // activated.
                availableItems.Sort(new CompareByDataStartingTime());
                for (int i = 0; i < availableItems.Count && i < 3 && i < listUpComingSession.Count; i++)
                {
                    // A null slot is skipped but still uses up its index, so the session at that
                    // position is not shown anywhere.
                    if (listUpComingSession[i] == null)
                    {
                        continue;
                    }
                    listUpComingSession[i].SetActive(true);
                    // The slot needs its own CalendarItemData, added on first use, because
                    // OnClickJoinItemSession reads the session from the clicked object.
                    CalendarItemData itemData = listUpComingSession[i].GetComponent<CalendarItemData>();
                    if (itemData == null)
                    {
                        itemData = listUpComingSession[i].AddComponent<CalendarItemData>();
                    }
                    itemData.dynamicSessionData = availableItems[i].dynamicSessionData;
                    Debug.Log("[PersonalOfficePanelController]:[OnRetrieveSessionComplete]: " + itemData.sessionStartTime.ToString("yyyy/MM/dd HH:mm"));
                    SetSessionRoomPhoto(listUpComingSession[i], itemData.dynamicSessionData.customScene);
                    SetSessionRoomTitle(listUpComingSession[i], itemData.dynamicSessionData.topic);
                    SetSessionRoomTime(listUpComingSession[i], itemData.sessionStartTime, itemData.sessionEndTime);
                    SetSessionRoomCreaterName(listUpComingSession[i], itemData.dynamicSessionData.creatorName);
                }
            }
            // Cleared only on the success path that reaches the end; the earlier returns clear it
            // themselves.
            isRefreshingSessions = false;
        }

        /// <summary>
        /// Creates one item per session under the given parent, in start-time order. Each clone is
        /// recorded in listSessionItem so ClearAllSessions can destroy it on the next fetch.
        /// </summary>
        private void CloneSessionItems(List<CalendarItemData> listItemData, Transform parent)
        {
            // The sort reorders the caller's list in place.
            listItemData.Sort(new CompareByDataStartingTime());
            for (int i = 0; i < listItemData.Count; i++)
            {
                GameObject sessionItem = Object.Instantiate(sessionItemTemplate);
                if (sessionItem.GetComponent<CalendarItemData>())
                {
                    sessionItem.GetComponent<CalendarItemData>().dynamicSessionData = listItemData[i].dynamicSessionData;
                }
                Debug.Log("[PersonalOfficePanelController]:[CloneSessionItems]: start date: " + sessionItem.GetComponent<CalendarItemData>().sessionStartTime.ToString("yyyy/MM/dd HH:mm"));
                // After reparenting, scale and rotation are reset so that the clone matches the
                // layout's space rather than whatever world transform it was created with.
                sessionItem.transform.SetParent(parent);
                sessionItem.transform.localScale = Vector3.one;
                sessionItem.transform.localRotation = Quaternion.identity;
                RectTransform rectTransform = sessionItem.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    // Only the z position is zeroed; x and y are left for the parent's layout to
                    // manage.
                    rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, 0f);
                }
                SetSessionRoomPhoto(sessionItem, listItemData[i].dynamicSessionData.customScene);
                SetSessionRoomTitle(sessionItem, listItemData[i].dynamicSessionData.topic);
                SetSessionRoomTime(sessionItem, listItemData[i].sessionStartTime, listItemData[i].sessionEndTime);
                SetSessionRoomCreaterName(sessionItem, listItemData[i].dynamicSessionData.creatorName);
                sessionItem.SetActive(true);
                listSessionItem.Add(sessionItem);
            }
        }

        /// <summary>
        /// Loads a preview image for the session's scene asynchronously and shows it when it
        /// arrives. With no scene id, the image is left as it was.
        /// </summary>
        private void SetSessionRoomPhoto(GameObject sessionItem, string sPhoto)
        {
            RawImage roomImage = sessionItem.transform.Find("PhotoMask/Photo").GetComponent<RawImage>();
            if (roomImage == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetSessionRoomPhoto]: roomImage == null");
                return;
            }
            if (string.IsNullOrEmpty(sPhoto))
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetSessionRoomPhoto]: sPhoto is null or empty");
                return;
            }
            Debug.Log("[PersonalOfficePanelController]:[SetSessionRoomPhoto]");
            // The callback captures roomImage, so the texture is applied to the item that
            // requested it even if other items are filled in between.
            ManagerComponent<VRMeetingSceneImgManager>.Instance.GetPreviewImgByCustomSceneOrUgcId(sPhoto, (Texture2D inTex, string inSceneName) =>
            {
                roomImage.texture = inTex;
                roomImage.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Sets the title text; a null title clears the text, while an empty title is written as
        /// is.
        /// </summary>
        private void SetSessionRoomTitle(GameObject sessionItem, string sTitle)
        {
            TextMeshProUGUI text = sessionItem.transform.Find("InfoContent/Title").GetComponent<TextMeshProUGUI>();
            if (text == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetSessionRoomTitle]: text == null");
                return;
            }
            if (sTitle == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetSessionRoomTitle]: sTitle == null");
                text.text = "";
                return;
            }
            Debug.Log("[PersonalOfficePanelController]:[SetSessionRoomTitle]: " + sTitle);
            text.text = sTitle;
        }

        /// <summary>
        /// Writes start and end times on two lines, separated by " - " and a line break.
        /// </summary>
        private void SetSessionRoomTime(GameObject sessionItem, DateTime startTime, DateTime endTime)
        {
            TextMeshProUGUI text = sessionItem.transform.Find("InfoContent/Time").GetComponent<TextMeshProUGUI>();
            if (text == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetSessionRoomTime]: text == null");
                return;
            }
            Debug.Log("[PersonalOfficePanelController]:[SetSessionRoomTime]");
            // The format combines a 24-hour hour with the AM/PM designator, so a start at 14:30
            // prints as "14:30 PM", not "02:30 PM".
            string timeText = startTime.ToString("yyyy/MM/dd HH:mm tt") + " - \n" + endTime.ToString("yyyy/MM/dd HH:mm tt");
            text.text = timeText;
        }

        /// <summary>
        /// Same null handling as the title: a null name clears the text.
        /// </summary>
        private void SetSessionRoomCreaterName(GameObject sessionItem, string sName)
        {
            TextMeshProUGUI text = sessionItem.transform.Find("InfoContent/CreaterName").GetComponent<TextMeshProUGUI>();
            if (text == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetSessionRoomCreaterName]: text == null");
                return;
            }
            if (sName == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetSessionRoomCreaterName]: sName is null or empty");
                text.text = "";
                return;
            }
            Debug.Log("[PersonalOfficePanelController]:[SetSessionRoomCreaterName]");
            text.text = sName;
        }

        /// <summary>
        /// Requests public spaces open between now and one year ahead, unless the all-sessions view
        /// is active or a request is already running.
        /// </summary>
        private void RetrivePublicSpace()
        {
            Debug.Log("[PersonalOfficePanelController]:[RetrivePublicSpace]");
            if (isViewingAllSessions)
            {
                Debug.Log("[PersonalOfficePanelController]:[RetrivePublicSpace] viewing all sessions");
                return;
            }
            if (isRefreshingPublicSpace)
            {
                Debug.Log("[PersonalOfficePanelController]:[RetrivePublicSpace] refreshing public space");
                return;
            }
            isRefreshingPublicSpace = true;
            ClearAllPublicSpaces();
            RetrievePublicSpaceByTimeInputData inputData = new RetrievePublicSpaceByTimeInputData();
            inputData.startTime = TimeUtility.GetCurTimeStamp();
            // 31,536,000 is 365 × 86,400, which is 365 days if GetCurTimeStamp counts seconds.
            // SetPublicSpaceTime compares the same timestamp against room times.
            inputData.endTime = TimeUtility.GetCurTimeStamp() + 31536000L;
            VrMeetingWebServiceHelperForPublicSpace helper = new VrMeetingWebServiceHelperForPublicSpace();
            helper.RetrievePublicSpaceByTimeRequest(inputData, OnRetrievePublicSpaceComplete, OnRetrievePublicSpaceFailed);
        }

        private void OnRetrievePublicSpaceFailed(string inErr)
        {
            Debug.Log("[PersonalOfficePanelController][OnRetrievePublicSpaceFailed] inErr : " + inErr);
            isRefreshingPublicSpace = false;
            ShowEmptyPublicSpace();
        }

        /// <summary>
        /// Parses the room list, keeps only recommended rooms with a non-negative rank, sorts them
        /// by rank, and fills the fixed slots in that order.
        /// </summary>
        private void OnRetrievePublicSpaceComplete(string inData)
        {
            Debug.Log("[PersonalOfficePanelController][OnRetrievePublicSpaceComplete]");
            PublicMeetingRoomsData publicMeetingRoomsData = JsonUtility.FromJson<PublicMeetingRoomsData>(inData);
            if (publicMeetingRoomsData == null)
            {
                Debug.LogError("[PersonalOfficePanelController][OnRetrievePublicSpaceComplete] publicMeetingRoomsData is null");
                isRefreshingPublicSpace = false;
                ShowEmptyPublicSpace();
                return;
            }
            if (publicMeetingRoomsData.publicMeetingRooms == null || publicMeetingRoomsData.publicMeetingRooms.Length == 0)
            {
                Debug.Log("[PersonalOfficePanelController][OnRetrievePublicSpaceComplete] publicMeetingRoomsData.publicMeetingRooms is null or empty");
                isRefreshingPublicSpace = false;
                ShowEmptyPublicSpace();
                return;
            }

            // The scroll area is shown before filtering, so if no room passes the filter the
            // section shows an empty scroll area rather than the empty message; the slots were
            // already hidden by RetrivePublicSpace.
            ShowPublicSpace();
            tempFilterPublicSpaceData.Clear();
            for (int i = 0; i < publicMeetingRoomsData.publicMeetingRooms.Length; i++)
            {
                // A room needs both the recommend flag and a rank of 0 or more; a recommended room
                // with rank -1 is dropped.
                if (publicMeetingRoomsData.publicMeetingRooms[i].recommend && publicMeetingRoomsData.publicMeetingRooms[i].recommendRank >= 0L)
                {
                    tempFilterPublicSpaceData.Add(publicMeetingRoomsData.publicMeetingRooms[i]);
                }
            }
            Debug.Log("[PersonalOfficePanelController][OnRetrievePublicSpaceComplete]: recommend data count: " + tempFilterPublicSpaceData.Count.ToString());
            // Ascending rank: rank 0 goes to slot 0, then rank 1, and so on. Rooms beyond the slot
            // count are kept in the list but not shown.
            tempFilterPublicSpaceData.Sort((x, y) => x.recommendRank.CompareTo(y.recommendRank));

            for (int i = 0; i < tempFilterPublicSpaceData.Count && i < listPublicSpace.Count; i++)
            {
                // A null slot keeps its index unused, so slot i always corresponds to
                // tempFilterPublicSpaceData[i] for click handling.
                if (listPublicSpace[i] == null)
                {
                    continue;
                }
                listPublicSpace[i].SetActive(true);
                PublicMeetingRoomData roomData = tempFilterPublicSpaceData[i];
                Debug.Log("[PersonalOfficePanelController][OnRetrievePublicSpaceComplete]: public space topic: " + roomData.topic);
                SetPublicSpacePhoto(listPublicSpace[i], roomData.coverImgS3Key, roomData.roomToken);
                SetPublicSpaceTitle(listPublicSpace[i], roomData.topic);
                SetPublicSpaceTime(listPublicSpace[i], roomData.openStartTime, roomData.openEndTime);
                SetPublicSpaceDesc(listPublicSpace[i], roomData.orgId);
                Debug.Log("[PersonalOfficePanelController][OnRetrievePublicSpaceComplete]: set view");
            }
            isRefreshingPublicSpace = false;
        }

        /// <summary>
        /// Chooses between two image sources. With no cover-image key, it looks up the room's org
        /// meeting by room token and shows the scene preview; with a key, it asks for download URLs
        /// for the key and downloads the first one.
        /// </summary>
        private void SetPublicSpacePhoto(GameObject publicSpaceItem, string sPhoto, string roomToken)
        {
            RawImage roomImage = publicSpaceItem.transform.Find("PhotoMask/Photo").GetComponent<RawImage>();
            if (roomImage == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetPublicSpacePhoto]: roomImage == null");
                return;
            }

            // The fallback needs a room token; with neither a key nor a token the image is left
            // unchanged.
            if (string.IsNullOrEmpty(sPhoto))
            {
                if (string.IsNullOrEmpty(roomToken))
                {
                    Debug.LogError("[PersonalOfficePanelController]:[SetPublicSpacePhoto]: roomToken is null or empty");
                    return;
                }
                Debug.Log("[PersonalOfficePanelController]:[SetPublicSpacePhoto]: sPhoto is null or empty");
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveOrgMeetingTypeByRoomToken(roomToken, () =>
                {
                    Debug.Log("[PersonalOfficePanelController][SetPublicSpacePhoto] Got org meeting room data complete");
                    OrgMeetingAndTypeModel orgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(roomToken);
                    if (orgMeetingData == null)
                    {
                        Debug.LogError("[PersonalOfficePanelController][SetPublicSpacePhoto] tempOrgMeetingRoomData is null");
                        return;
                    }
                    string sceneId = orgMeetingData.customScene;
                    // A UGC scene id of 0 or more takes precedence over the custom scene name. For
                    // example, id 42 is sent as "42", while -1 keeps customScene.
                    if (orgMeetingData.ugcSceneId >= 0L)
                    {
                        sceneId = orgMeetingData.ugcSceneId.ToString();
                    }
                    ManagerComponent<VRMeetingSceneImgManager>.Instance.GetPreviewImgByCustomSceneOrUgcId(sceneId, (Texture2D inTex, string inSceneName) =>
                    {
                        Debug.Log("[PersonalOfficePanelController][SetPublicSpacePhoto] Download org meeting room image complete");
                        // The image is checked again inside the callback because the item may have
                        // been destroyed while the download was running.
                        if (roomImage != null)
                        {
                            roomImage.texture = inTex;
                            roomImage.gameObject.SetActive(true);
                            return;
                        }
                        Debug.LogError("[PersonalOfficePanelController][SetPublicSpacePhoto] publicSpacePhoto is null");
                    });
                });
                return;
            }

            // Local functions used as callbacks for the key-to-URL request below. They are
            // declared before the request call but run only when it completes.
            void OnRetrieveImageUrlByS3KeyFailed(string inErr)
            {
                Debug.LogError("[PersonalOfficePanelController][SetPublicSpacePhoto][OnRetrieveImageUrlByS3KeyFailed] inErr : " + inErr);
            }

            void OnRetrieveImageUrlByS3KeyComplete(string inData)
            {
                Debug.Log("[PersonalOfficePanelController][SetPublicSpacePhoto][OnRetrieveImageUrlByS3KeyComplete]");
                UrlsData urlsData = null;
                // A parse exception is logged and leaves urlsData null, which the following check
                // treats like an empty response.
                try
                {
                    urlsData = JsonUtility.FromJson<UrlsData>(inData);
                }
                catch (Exception e)
                {
                    Debug.LogError("[PersonalOfficePanelController][SetPublicSpacePhoto][OnRetrieveImageUrlByS3KeyComplete] Exception : " + e.Message + ", raw data : " + inData);
                }
                if (urlsData == null || urlsData.Urls == null || urlsData.Urls.Length == 0)
                {
                    return;
                }
                // The first key becomes the cache file name with its slashes flattened, for
                // example "covers/a/b.png" becomes "covers_a_b.png".
                string fileName = urlsData.Urls[0].Key.Replace("/", "_");
                VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
                webServiceHelper.DownloadFromUrl(urlsData.Urls[0].Url,
                    (Texture2D inTexture, string inLandingPath) =>
                    {
                        roomImage.texture = inTexture;
                        roomImage.gameObject.SetActive(true);
                    },
                    (string inErr) =>
                    {
                        Debug.LogError("[PersonalOfficePanelController][SetPublicSpacePhoto][OnRetrieveImageUrlByS3KeyComplete] download failed : " + inErr);
                    },
                    fileName);
            }

            // Path for rooms with a cover-image key: request its download URLs and continue in
            // OnRetrieveImageUrlByS3KeyComplete.
            Debug.Log("[PersonalOfficePanelController]:[SetPublicSpacePhoto]");
            RetrieveDeepLinkImageUrlByS3KeyInputData inputData = new RetrieveDeepLinkImageUrlByS3KeyInputData();
            inputData.s3Key = sPhoto;
            VrMeetingWebServiceHelperForVfbOrgDeepLink deepLinkHelper = new VrMeetingWebServiceHelperForVfbOrgDeepLink();
            deepLinkHelper.RetrieveDeepLinkImageUrlByS3KeyRequest(inputData, OnRetrieveImageUrlByS3KeyComplete, OnRetrieveImageUrlByS3KeyFailed);
        }

        /// <summary>
        /// Same null-only rule as the session title: a null title clears the text.
        /// </summary>
        private void SetPublicSpaceTitle(GameObject publicSpaceItem, string sTitle)
        {
            Debug.Log("[PersonalOfficePanelController]:[SetPublicSpaceTitle]");
            TextMeshProUGUI text = publicSpaceItem.transform.Find("InfoContent/Title").GetComponent<TextMeshProUGUI>();
            if (text == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetPublicSpaceTitle]: text == null");
                return;
            }
            if (sTitle == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetPublicSpaceTitle]: sTitle is null or empty");
                text.text = "";
                return;
            }
            Debug.Log("[PersonalOfficePanelController]:[SetPublicSpaceTitle]: " + sTitle);
            text.text = sTitle;
        }

        /// <summary>
        /// Fills the description line, which uses the creator-name child, with the organization's
        /// name looked up asynchronously by org id. A missing id, a null result or a failed lookup
        /// all leave the text empty.
        /// </summary>
        private void SetPublicSpaceDesc(GameObject publicSpaceItem, string sOrgId)
        {
            Debug.Log("[PersonalOfficePanelController]:[SetPublicSpaceDesc]");
            TextMeshProUGUI text = publicSpaceItem.transform.Find("InfoContent/CreaterName").GetComponent<TextMeshProUGUI>();
            if (text == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetPublicSpaceDesc]: text == null");
                return;
            }
            if (string.IsNullOrEmpty(sOrgId))
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetPublicSpaceDesc]: sDesc is null or empty");
                text.text = "";
                return;
            }
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetOrgInfo(sOrgId,
                (VfbOrgInfo inData) =>
                {
                    Debug.Log("[PersonalOfficePanelController]:[SetPublicSpaceDesc][OnGetOrgInfoComplete]");
                    if (inData == null)
                    {
                        Debug.LogError("[PersonalOfficePanelController]:[SetPublicSpaceDesc][OnGetOrgInfoComplete] inData is null");
                        text.text = "";
                        return;
                    }
                    Debug.Log("[PersonalOfficePanelController]:[SetPublicSpaceDesc][OnGetOrgInfoComplete]: " + inData.info.name);
                    text.text = inData.info.name;
                },
                (ErrorResponse inErr) =>
                {
                    Debug.LogError("[PersonalOfficePanelController]:[SetPublicSpaceDesc][OnGetOrgInfoFailed]: " + inErr.Msg);
                    text.text = "";
                });
        }

        /// <summary>
        /// Shows the room's open period in local time and shows the public tag only while the room
        /// is currently open.
        /// </summary>
        private void SetPublicSpaceTime(GameObject publicSpaceItem, long startTime, long endTime)
        {
            Debug.Log("[PersonalOfficePanelController]:[SetPublicSpaceTime]");
            TextMeshProUGUI text = publicSpaceItem.transform.Find("InfoContent/Time").GetComponent<TextMeshProUGUI>();
            if (text == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[SetPublicSpaceTime]: text == null");
                return;
            }
            Debug.Log("[PersonalOfficePanelController]:[SetPublicSpaceTime]");
            // The current UTC offset is applied to both ends, so a period that spans a
            // daylight-saving change is shifted by today's offset.
            double utcOffsetHours = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalHours;
            string timeText = TimeUtility.GetDateTimeFromTimeStamp(startTime, utcOffsetHours).ToString("yyyy/MM/dd HH:mm tt") + " - \n" + TimeUtility.GetDateTimeFromTimeStamp(endTime, utcOffsetHours).ToString("yyyy/MM/dd HH:mm tt");
            text.text = timeText;
            // The window is start-inclusive and end-exclusive: at exactly endTime the tag is
            // hidden.
            if (TimeUtility.GetCurTimeStamp() >= startTime && TimeUtility.GetCurTimeStamp() < endTime)
            {
                publicSpaceItem.transform.Find("PublicTag").gameObject.SetActive(true);
                publicSpaceItem.transform.Find("PublicTag/TabText").GetComponent<TextMeshProUGUI>().text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Detailed_Ui_Label_Public");
                return;
            }
            publicSpaceItem.transform.Find("PublicTag").gameObject.SetActive(false);
        }

        /// <summary>
        /// nIndex is the slot index, used directly as an index into tempFilterPublicSpaceData. The
        /// panel stays hidden until ReboundPanel, since isViewingPublicSpace blocks ReDisplayPanel.
        /// </summary>
        public void OnClickPublicSpaceItem(int nIndex)
        {
            Debug.Log("[PersonalOfficePanelController]:[OnClickPublicSpaceItem]");
            EventBus.TriggerEvent(new VfbShowSinglePublicSpaceDetailInifoUiEvent(tempFilterPublicSpaceData[nIndex], PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.DASHBOARD, false));
            isViewingPublicSpace = true;
            HidePanel();
        }

        // 事件處理(按下/輸入/拖曳)
        public void OnClickViewAllPublicSpaces()
        {
            // Opens the public-space list from the dashboard at this panel's position and
            // rotation, then hides the panel with ReDisplayPanel blocked in the same way.
            Debug.Log("[PersonalOfficePanelController]:[OnClickViewAllPublicSpaces]");
            isViewingPublicSpace = true;
            EventBus.TriggerEvent(new VfbShowPublicSpaceListUiEvent(PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.DASHBOARD, transform.position, transform.eulerAngles));
            HidePanel();
        }

        // 事件處理(按下/輸入/拖曳)
        public void OnClickViewAllSessions()
        {
            // Switches the layout to the all-sessions view immediately and then fetches;
            // OnRetrieveSessionComplete applies the same layout again when results arrive.
            Debug.Log("[PersonalOfficePanelController]:[OnClickViewAllSessions]");
            isViewingAllSessions = true;
            isViewingPublicSpace = false;
            topLeftLogo.SetActive(false);
            topLeftButton.SetActive(true);
            joinInputButton.SetActive(false);
            avatarIconButton.SetActive(false);
            upComingSessionsRoot.SetActive(false);
            publicSpacesRoot.SetActive(false);
            allSessionsRoot.SetActive(true);
            RetriveSessions();
        }

        // 事件處理(按下/輸入/拖曳)
        public void OnClickBackToPreView()
        {
            // Restores the dashboard layout without fetching again. Clones in the all-sessions
            // view stay in place, hidden with their root, until the next all-sessions fetch
            // destroys them.
            Debug.Log("[PersonalOfficePanelController]:[OnClickBackToPreView]");
            isViewingAllSessions = false;
            isViewingPublicSpace = false;
            topLeftLogo.SetActive(true);
            topLeftButton.SetActive(false);
            joinInputButton.SetActive(true);
            avatarIconButton.SetActive(true);
            upComingSessionsRoot.SetActive(true);
            publicSpacesRoot.SetActive(true);
            allSessionsRoot.SetActive(false);
        }

        // 事件處理(按下/輸入/拖曳)
        public void OnClickSettingBtn()
        {
            // Treats the user as a guest when SocialManager is absent or has no logged-in user,
            // and opens the matching settings page at a fixed position relative to this panel
            // before hiding it.
            Debug.Log("[PersonalOfficePanelController]:[OnClickSettingBtn]");
            bool isGuest = true;
            if (SocialManager.instance != null)
            {
                isGuest = !SocialManager.instance.HasLoggedUser();
            }
            PDSSettingsMenuHelper.OpenSettingsMenu(
                isGuest ? PDSSettingsMenuHelper.SettingsPage.Guest : PDSSettingsMenuHelper.SettingsPage.General,
                LaunchSettingsMenuMethod.Manually,
                PDSGlobalSettingsMenuController.SpawnPosType.FixedPos,
                transform,
                isGuest);
            HidePanel();
        }

        // 事件處理(按下/輸入/拖曳)
        public void OnClickAvatarIcon()
        {
            // Toggles the user profile panel through an event and hides this panel.
            Debug.Log("[PersonalOfficePanelController]:[OnClickAvatarIcon]");
            EventBus.TriggerEvent(new OpenOrCloseUserProfilePanelEvent());
            HidePanel();
        }

        // 事件處理(按下/輸入/拖曳)
        public void OnClickJoinSessionInputBtn()
        {
            // Opens the join-by-code dialog with no preset value. The panel itself stays visible.
            Debug.Log("[PersonalOfficePanelController]:[OnClickJoinSessionInputBtn]");
            if (inputJoinDialogue != null && inputJoinDialogue.GetComponent<AltatroCalendarInputJoinSessionController>() != null)
            {
                inputJoinDialogue.GetComponent<AltatroCalendarInputJoinSessionController>().OpenPanel(null);
                // The portal offset is applied after opening: 1.5 up and 0.5 forward.
                inputJoinDialogue.GetComponent<AltatroCalendarInputJoinSessionController>().SetPortalOffset(new Vector3(0f, 1.5f, 0.5f));
                return;
            }
            Debug.LogError("[PersonalOfficePanelController]:[OnClickJoinSessionInputBtn]: joinSessionInputController is null");
        }

        // 事件處理(按下/輸入/拖曳)
        public void OnClickJoinItemSession(GameObject go)
        {
            // go must be a slot or clone carrying CalendarItemData, as set by
            // OnRetrieveSessionComplete or CloneSessionItems; otherwise the click only logs.
            CalendarItemData itemData = go.GetComponent<CalendarItemData>();
            if (itemData == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[OnClickJoinItemSession]: itemData == null");
                return;
            }
            Debug.Log("[PersonalOfficePanelController]:[OnClickJoinItemSession]: " + itemData.sessionStartTime.ToString("yyyy/MM/dd HH:mm"));
            // The session is wrapped in a one-element array because the info UI event takes a
            // session array together with the room id, name and scene.
            DynamicSessionDataArray dataArray = new DynamicSessionDataArray();
            dataArray.sessions = new DynamicSessionData[1];
            dataArray.sessions[0] = itemData.dynamicSessionData;
            string roomId = dataArray.sessions[0].dynamicRoomId;
            string customScene = dataArray.sessions[0].customScene;
            string roomName = itemData.RoomName;
            EventBus.TriggerEvent(new VfbShowDynamicSessionInfoUiEvent(transform.position, transform.rotation.eulerAngles, dataArray, roomId, roomName, customScene));
            HidePanel();
        }

        // 事件處理(按下/輸入/拖曳)
        public void OnClickRefresh()
        {
            // Ignored while isRefreshing is set. In the all-sessions view only sessions are
            // fetched again; in the dashboard view the building and user-info chain runs first.
            Debug.Log("[PersonalOfficePanelController]:[OnClickRefresh]");
            if (isRefreshing)
            {
                Debug.Log("[PersonalOfficePanelController]:[OnClickRefresh]: refreshing");
                return;
            }
            if (isViewingAllSessions)
            {
                Debug.Log("[PersonalOfficePanelController]:[OnClickRefresh]: retrive all sessions");
                isRefreshing = true;
                RefreshSessions();
                return;
            }
            Debug.Log("[PersonalOfficePanelController]:[OnClickRefresh]: retrive buildings");
            isRefreshing = true;
            // The chain continues in OnGetUserBuildingsComplete or OnGetUserBuildingsError and
            // needs a logged-in account id from SocialManager.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserBuildings(SocialManager.instance.GetLoggedAccountId(), OnGetUserBuildingsComplete, OnGetUserBuildingsError);
        }

        /// <summary>
        /// Fetches sessions again and, outside the all-sessions view, public spaces too. Each part
        /// is dropped if its own request is still running.
        /// </summary>
        private void RefreshSessions()
        {
            Debug.Log("[PersonalOfficePanelController]:[RefreshSessions]");
            RetriveSessions();
            if (!isViewingAllSessions)
            {
                RetrivePublicSpace();
            }
        }

        /// <summary>
        /// With at least one building, it caches them and goes on to refresh the VFB user info.
        /// With no buildings, null data or an error, it simply refreshes the panel's lists.
        /// </summary>
        private void OnGetUserBuildingsComplete(VfbUserBuildingInfos inData)
        {
            Debug.Log("[PersonalOfficePanelController]:[OnGetUserBuildingsComplete]");
            if (inData == null || inData.buildings == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[OnGetUserBuildingsComplete]: error: data is null");
                RefreshSessions();
                return;
            }
            // This branch does not call RefreshSessions; it ends with
            // OnRetrieveAllMeetingsOfOrgComplete, which hides the panel instead.
            if (inData.buildings.Count > 0)
            {
                Debug.Log("[PersonalOfficePanelController]:[OnGetUserBuildingsComplete]: buildings count: " + inData.buildings.Count.ToString());
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CacheOmcUserBuildingInfo(inData);
                string accountId = SocialManager.instance.GetLoggedAccountId();
                string[] accountIds = new string[] { accountId };
                Debug.Log("[PersonalOfficePanelController]:[OnGetUserBuildingsComplete]: reset VFB user info again");
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(accountIds, OnCheckVFBUserInfoComplete, OnCheckVFBUserInfoFail, true);
                return;
            }
            Debug.Log("[PersonalOfficePanelController]:[OnGetUserBuildingsComplete]: buildings count is 0");
            RefreshSessions();
        }

        private void OnGetUserBuildingsError(ErrorResponse inErr)
        {
            Debug.Log("[PersonalOfficePanelController]:[OnGetUserBuildingsError]");
            RefreshSessions();
        }

        /// <summary>
        /// Finds the logged-in account among the returned members, stores it as MyVfbUserInfo,
        /// chooses a display name and pushes that name to the service. Without a matching member,
        /// the chain stops.
        /// </summary>
        private void OnCheckVFBUserInfoComplete(VfbUserInfos vfbUserInfos)
        {
            Debug.Log("[PersonalOfficePanelController]:[OnCheckVFBUserInfoComplete]");
            if (vfbUserInfos == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[OnCheckVFBUserInfoComplete]:Error: vfbOrgInfos is null");
                isRefreshing = false;
                return;
            }

            string vfbUserName = "";
            // Cleared first so that a previous user's info can't survive when the new list has no
            // match.
            VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo = null;
            foreach (VfbUserInfo userInfo in vfbUserInfos.members)
            {
                if (userInfo.acc_id == SocialManager.instance.GetLoggedAccountId())
                {
                    VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo = userInfo;
                    Debug.Log("[PersonalOfficePanelController]:[OnCheckVFBUserInfoComplete] Got VFB user info");
                    if (!string.IsNullOrEmpty(userInfo.name))
                    {
                        vfbUserName = userInfo.name;
                    }
                    break;
                }
            }
            if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo == null)
            {
                Debug.LogError("[PersonalOfficePanelController]:[OnCheckVFBUserInfoComplete]: Not got VFB user info");
                isRefreshing = false;
                return;
            }

            // Name precedence: the VFB name if it is non-empty, otherwise the profile name when no
            // temporary VFB name is set, otherwise the temporary name. For example, an empty VFB
            // name with a temporary name "A" gives "A".
            string userName = "";
            if (!string.IsNullOrEmpty(vfbUserName))
            {
                Debug.Log("[PersonalOfficePanelController]:[OnCheckVFBUserInfoComplete]: Got VFB user name: " + vfbUserName);
                userName = vfbUserName;
            }
            else if (string.IsNullOrEmpty(VRMeetingUserLoginManager.instance.TempVFBSetName))
            {
                Debug.Log("[VRMeetingUserLoginManager]:[OnCheckVFBUserInfoComplete]: account name: " + VRMeetingDataManager.instance.UsersData.Me.Profile.Name);
                userName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            }
            else
            {
                Debug.Log("[VRMeetingUserLoginManager]:[OnCheckVFBUserInfoComplete]: temp user name: " + VRMeetingUserLoginManager.instance.TempVFBSetName);
                userName = VRMeetingUserLoginManager.instance.TempVFBSetName;
            }
            Debug.Log("[PersonalOfficePanelController]:[OnCheckVFBUserInfoComplete] Set VFB user name");
            VRMeetingDataManager.instance.UsersData.SetMyName(userName);
            // The name is set locally before the server update is confirmed; a failed update only
            // clears isRefreshing.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.UpdateSelfName(userName, OnSetUserNameForVFBComplete, OnSetUserNameForVFBFail);
        }

        private void OnCheckVFBUserInfoFail(ErrorResponse errorRes)
        {
            Debug.LogError("[PersonalOfficePanelController]:[OnCheckVFBUserInfoFail]: err: " + errorRes.Msg);
            isRefreshing = false;
        }

        /// <summary>
        /// Takes the first org in the user's org list as the current org, stores it in the profile,
        /// and reloads all of that org's meetings.
        /// </summary>
        private void OnSetUserNameForVFBComplete(VfbResponse vfbUserInfos)
        {
            Debug.Log("[PersonalOfficePanelController]:[OnSetUserNameForVFBComplete]");
            Debug.Log("[PersonalOfficePanelController]:[OnSetUserNameForVFBComplete]: retrieve all meetings of Org again");
            string orgId = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[0].org_id;
            VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = orgId;
            Debug.Log("[PersonalOfficePanelController]:[OnSetUserNameForVFBComplete]: Org id: " + orgId);
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveAllMeetingsOfOrg(orgId, OnRetrieveAllMeetingsOfOrgComplete, OnRetrieveAllMeetingsOfOrgFailed);
        }

        private void OnSetUserNameForVFBFail(ErrorResponse errorRes)
        {
            Debug.LogError("[PersonalOfficePanelController]:[OnSetUserNameForVFBFail]: err: " + errorRes.Msg);
            isRefreshing = false;
        }

        /// <summary>
        /// Last step of the refresh chain: asks for buildings to be refreshed elsewhere and hides
        /// this panel.
        /// </summary>
        private void OnRetrieveAllMeetingsOfOrgComplete()
        {
            Debug.Log("[PersonalOfficePanelController][OnRetrieveAllMeetingsOfOrgComplete]: refresh AltatroForBusinessDevice again");
            EventBus.TriggerEvent(new RefreshBuildingsEvent());
            HidePanel();
            isRefreshing = false;
        }

        /// <summary>
        /// Like the other failure callbacks in the chain, it only logs and clears isRefreshing,
        /// leaving the panel as it was.
        /// </summary>
        private void OnRetrieveAllMeetingsOfOrgFailed(string inErr)
        {
            Debug.LogError("[PersonalOfficePanelController][OnRetrieveAllMeetingsOfOrgFailed] inErr : " + inErr);
            isRefreshing = false;
        }
    }
}
