/*
 * Fills one agenda meeting item and turns its click into either a room join or an upsell prompt.
 * Setters store the meeting id, token, password, times, description and scene key, update the
 * labels, and keep the values in fields. Those fields are later copied into the room-to-room
 * manager on click and into the portal model given to the portal helper. The validate flag picks
 * the click path, and the times-up overlay shows when the remaining time is zero. While the item
 * is enabled it listens for asset bundle progress events and shows progress only for its own
 * custom scene, after StartDownload has shown the download panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.Session;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Contains the data needed to create a single meeting button
    /// </summary>
    public class MeetingsController : MonoBehaviour
    {
        /// <summary>
        /// Every label in this array gets the same interval text; GetIntervalTimeDisplayString
        /// reads only the first one.
        /// </summary>
        [SerializeField] private TextMeshProUGUI[] intervalTime = null;
        [SerializeField] private TextMeshProUGUI[] meetingDescription = null;
        [SerializeField] private TextMeshProUGUI roomId = null;
        [SerializeField] private TextMeshProUGUI roomGuestCode = null;
        /// <summary>
        /// All icons are switched on or off together by SetRecurrent.
        /// </summary>
        [SerializeField] private GameObject[] recurrentIcon = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton meetingInteractButton = null;
        [SerializeField] private BoxCollider boxCollider = null;
        /// <summary>
        /// Shown by SetReaminingTime when the remaining time is exactly zero, hidden otherwise.
        /// </summary>
        [SerializeField] private GameObject timesUpOverlayObj = null;
        [SerializeField] private GameObject downLoadingOverlayObj = null;

        /// <summary>
        /// The active state of this root gates OnDownloadProgress: progress events are ignored
        /// while it is hidden. Its waiting, info and cancel children are swapped between the
        /// waiting state and the progress state.
        /// </summary>
        [SerializeField] private GameObject ItemDownloadAssetsRoot = null;
        [SerializeField] private GameObject DowonloadAssetInfo = null;
        [SerializeField] private TextMeshProUGUI DownloadAssetProgressNumber = null;
        [SerializeField] private Scrollbar DownloadAssetProgressBar = null;
        [SerializeField] private GameObject DowonloadAssetWaiting = null;
        [SerializeField] private GameObject DownloadAssetCancelBtn = null;

        [SerializeField] private ViverseOpenSuperAppPortalUiHelper viversePortalUiHelper = null;

        /// <summary>
        /// Compared with AssetBundleAgendaProgressEvent.Scene to filter progress, and passed to the
        /// portal as sceneKey.
        /// </summary>
        private string customScene = null;
        private bool isHost = false;
        public bool IsExpire { get; set; } = false;

        public bool IsRecurrent { get; set; } = false;
        /// <summary>
        /// When true, OnMeetingClicked joins the room; when false, it raises the upsell event.
        /// </summary>
        private bool validate = false;
        private string meetingId = "";
        private string hostCode = "";
        private string guestCode = "";
        private string meetingPassword = "";
        private string meetingToken = "";
        private System.DateTime endTime;
        private System.DateTime startTime;

        void OnEnable()
        {
            if(null == viversePortalUiHelper)
            {
                Debug.LogError("[MeetingsController][OnEnable] viversePortalUiHelper is null");
            }

            // Reset and then set straight back to true by CheckRemainingTime, so a freshly enabled
            // item is joinable unless SetReaminingTime(0) runs later.
            validate = false;
            CheckRemainingTime();
            // Subscription paired with the unsubscribe in OnDisable; OnDownloadProgress also drops
            // it itself once a download completes.
            CommonComponent.EventBus.StartListeningEvent<AssetBundleAgendaProgressEvent>(OnDownloadProgress);
            // Starts hidden on each enable, so progress only appears after StartDownload.
            DisableDownloadMask();
            if (meetingInteractButton != null)
            {
                meetingInteractButton.DisableBtnStateToHover(true);
            }
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<AssetBundleAgendaProgressEvent>(OnDownloadProgress);
        }

        private void CheckRemainingTime()
        {
            validate = true;
        }

        private void OnGetRemainingTimeCallback(VRMeeting.Events.BusinessProfile.BProfileGetRemainingTimeEvent theEvent)
        {
            // One-shot handler that unsubscribes on the first reply before it applies the result.
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.BusinessProfile.BProfileGetRemainingTimeEvent>(OnGetRemainingTimeCallback);
            downLoadingOverlayObj.SetActive(false);
            SetReaminingTime(theEvent.remainMinutes);
        }

        private void SetReaminingTime(int time)
        {
            // Only an exact zero counts as expired; any other value, negative included, marks the
            // meeting valid.
            if(time == 0)
            {
                validate = false;
                timesUpOverlayObj.SetActive(true);
            }
            else
            {
                validate = true;
                timesUpOverlayObj.SetActive(false);
            }
        }

        public string GetIntervalTimeDisplayString() 
        {
            if(intervalTime.Length > 0) 
            {
                return intervalTime[0].text;
            }
            else 
            {
                return string.Empty;
            }
        }

        public System.DateTime GetEndTime()
        {
            return endTime;
        }

        public System.DateTime GetStartTime()
        {
            return startTime;
        }

        public void SetIntervalTime(System.DateTime startTime, System.DateTime endTime)
        {
            // Both ends are snapped to the nearest quarter hour before they are stored, so
            // GetStartTime and GetEndTime return rounded values, e.g. 09:52 gives 09:45 and 09:53
            // gives 10:00.
            this.endTime = Round(endTime, System.TimeSpan.FromMinutes(15));
            this.startTime = Round(startTime, System.TimeSpan.FromMinutes(15));
            
            // Uses a 24-hour format, e.g. "09:45  -  10:30".
            for (int i = 0; i < intervalTime.Length; i++)
                intervalTime[i].text = Round(startTime, System.TimeSpan.FromMinutes(15)).ToString("HH:mm") + "  -  " + Round(endTime, System.TimeSpan.FromMinutes(15)).ToString("HH:mm");
        }
        
        public void SetDescription(string description)
        {
            for (int i = 0; i < meetingDescription.Length; i++)
                meetingDescription[i].text = description;
        }

        public void SetMeetingId(string meetingId)
        {
            this.meetingId = meetingId;
            roomId.text = meetingId;
        }
        public void SetToken(string token)
        {
            this.meetingToken = token;
        }

        public void SetMeetingPassword(string hostCode, string guestCode, bool isHost)
        {
            this.hostCode = hostCode;
            this.guestCode = guestCode;
            this.isHost = isHost;
            // The label always shows the guest code, whatever isHost says.
            roomGuestCode.text = guestCode;

            //If current user is enterprise user, use "isHost" to decide to use host or guest code. Otherwise use guest code for any user including host.
            if (VRMeetingDataManager.instance.UsersData.Me.UserPaidType == ESyncPaidType.Enterprise)
            {
                this.meetingPassword = isHost ? this.hostCode : this.guestCode;
            }
            else
            {
                this.meetingPassword = this.guestCode;
            }
        }

        public void OnMeetingClicked()
        {
            if (validate)
            {
                CommonComponent.EventBus.TriggerEvent(new NewLobbyJoinRoomTelemetry(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Agenda, RoomCategory.General));
                CommonComponent.EventBus.TriggerEvent(new TelemetryInputRoomInfoMethodEvent(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Agenda));

                // The manager's four values come from SetMeetingId, SetToken and
                // SetMeetingPassword, so those must run before a click. They are set before the
                // agenda is hidden and the portal button fires.
                CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = true;
                CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = this.meetingId;
                CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = meetingToken;
                CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = this.meetingPassword;

                CommonComponent.EventBus.TriggerEvent(new VRMeeting.ViverseHomeUI.Events.ShowOrHideAgendaEvent(false));

                if (null != viversePortalUiHelper)
                {
                    viversePortalUiHelper.OnUiBtnClick();
                }
            }
            else
            {
                // No join happens here; the item only raises the upsell button event.
                CommonComponent.EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.UpsellBtn,false));
            }
        }

        public void SetButtonEnabled(bool enabled)
        {
            meetingInteractButton.SetBtnEnable(enabled);
        }

        public void SetButtonForcePressed(bool bForce)
        {
            meetingInteractButton.ForceBtnStateToPressed(bForce);
        }

        public void SetRecurrent(bool isRecurrent)
        {
            this.IsRecurrent = isRecurrent;
            foreach (var icon in recurrentIcon)
                icon.SetActive(isRecurrent);
        }

        public void CheckColliderBoundary(BoxCollider boxCollider)
        {
            // Bounds.Intersects is an axis-aligned box test in world space, so the item's collider
            // is on only while its box overlaps the passed box.
            if(this.boxCollider.bounds.Intersects(boxCollider.bounds))
                this.boxCollider.enabled = true;
            else
                this.boxCollider.enabled = false;
        }

        public void DisableCollider() 
        {
            boxCollider.enabled = false;
        }

        /// <summary>
        /// Rounds to the nearest multiple of the interval. With 15 minutes, 10:07 plus half (7.5
        /// min) is 10:14.5, whose remainder 14.5 gives 7.5-14.5 = -7 min, so the result is 10:00.
        /// At 10:08 the remainder is 0.5, giving +7 min, so the result is 10:15.
        /// </summary>
        System.DateTime Round(System.DateTime dateTime, System.TimeSpan interval)
        {
            // Half the interval, rounded up for odd tick counts, so exact midpoints such as
            // 10:07:30 round upward.
            var halfIntervalTicks = ((interval.Ticks + 1) >> 1);
            return dateTime.AddTicks(halfIntervalTicks - ((dateTime.Ticks + halfIntervalTicks) % interval.Ticks));
        }

        public void SetCustomScene(string scene)
        {
            this.customScene = scene;
        }

        public string GetCustomScene()
        {
            return this.customScene;
        }

        //UI for meeting agenda asset bundle downloading
        public void DisableDownloadMask() 
        {
            ItemDownloadAssetsRoot.SetActive(false);
        }

        public void StartDownload() 
        {
            // Download begins in the waiting state; the first progress event below 1 swaps in the
            // percentage and cancel button.
            ItemDownloadAssetsRoot.SetActive(true);
            DowonloadAssetInfo.SetActive(false);
            DowonloadAssetWaiting.SetActive(true);
            DownloadAssetCancelBtn.SetActive(false);
        }

        void OnDownloadProgress(AssetBundleAgendaProgressEvent theEvent) 
        {
            // Events for other scenes are ignored, as are all events while the download root is
            // hidden.
            if (this.customScene == theEvent.Scene) 
            {
                if (ItemDownloadAssetsRoot.activeSelf)
                {
                    // On completion the handler unsubscribes, so later progress events for this
                    // scene are ignored until the next OnEnable.
                    if (theEvent.Progress >= 1)
                    {
                        DownloadAssetProgressNumber.text = "100%";
                        DownloadAssetProgressBar.size = 1f;
                        CommonComponent.EventBus.StopListeningEvent<AssetBundleAgendaProgressEvent>(OnDownloadProgress);
                        DisableDownloadMask();
                    }
                    else
                    {

                        if (DowonloadAssetWaiting.activeSelf)
                            DowonloadAssetWaiting.SetActive(false);

                        if (!DowonloadAssetInfo.activeSelf)
                            DowonloadAssetInfo.SetActive(true);

                        if (!DownloadAssetCancelBtn.activeSelf) 
                            DownloadAssetCancelBtn.SetActive(true);

                        // Truncates to an integer percentage, e.g. 0.456 shows "45 %".
                        DownloadAssetProgressNumber.text = ((int)(theEvent.Progress*100f)).ToString() + " %";
                        DownloadAssetProgressBar.size = theEvent.Progress;
                    }
                }
            }
        }

        public void OnCancelDownload() 
        {
            // The cancel event carries no scene; locally the panel stays visible and goes back to
            // the waiting state.
            VRMeeting.Events.UI.AssetBundleCancelDownloadEvent ev = new VRMeeting.Events.UI.AssetBundleCancelDownloadEvent();
            CommonComponent.EventBus.TriggerEvent(ev);

            DownloadAssetCancelBtn.SetActive(false);
            DowonloadAssetInfo.SetActive(false);
            DowonloadAssetWaiting.SetActive(true);
        }

        public void SetViverseSuperAppPortalAnchor(Vector3 inPos, Vector3 inRot, FileRoomData inFileRoomData = null)
        {
            if(null != viversePortalUiHelper)
            {
                // The model is built from the current field values, so SetMeetingId, SetToken,
                // SetMeetingPassword and SetCustomScene must run first. The fourth argument is an
                // empty string.
                ViverseSuperAppPortalModel data = new ViverseSuperAppPortalModel(meetingId, meetingToken, meetingPassword, "", inPos, inRot);
                data.sceneKey = customScene;
                viversePortalUiHelper.SetupData(data);
            }
            else
            {
                Debug.LogError("[MeetingsController][SetViverseSuperAppPortalAnchor] No viversePortalUiHelper, please assign it.");
            }
        }

        public void UpdatePortalTransform(Vector3 inPos, Vector3 inRot)
        {
            if (null != viversePortalUiHelper)
            {
                // Builds the same model as SetViverseSuperAppPortalAnchor but only moves the
                // portal. It does nothing, without logging, when no helper is assigned.
                ViverseSuperAppPortalModel data = new ViverseSuperAppPortalModel(meetingId, meetingToken, meetingPassword, "", inPos, inRot);
                data.sceneKey = customScene;
                viversePortalUiHelper.UpdatePortalTransform(data);
            }
        }
    }
}
