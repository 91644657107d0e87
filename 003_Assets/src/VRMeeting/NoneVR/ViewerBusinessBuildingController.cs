/*
 * Shows the user's organisation building entry and, on click, reports the room id, host code,
 * guest code and token of the selected building. While isSupportBusinessFeatures is true, OnEnable
 * subscribes to VfbInformContainerMeetingsEvent and raises a VfbQueryForContainerMeetingsEvent.
 * The first reply fills buildingList. Update then selects the first building and makes the item
 * interactable, or re-sends the query each second until a reply arrives. While the flag is false,
 * enabling, disabling and Update do nothing.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.Events.UI;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.NoneVR
{
    public class ViewerBusinessBuildingController : MenuController
    {
        [SerializeField] private GameObject uiRoot;
        
        private ViewerBusinessBuildingView viewerBusinessBuildingView;
        
        /// <summary>
        /// Gates OnEnable, OnDisable and HandleContainerInfoDownload; OnItemClick is not gated, but
        /// it finds no building while the list is empty.
        /// </summary>
        private bool isSupportBusinessFeatures = false;
        #region Enterprise Building
        private class BusinessBuindingInfo
        {
            public string RoomID = "";
            public string HostCode = "";
            public string GuestCode = "";
            public string Token = "";
                
            public BusinessBuindingInfo(string roomID, string hostCode, string guestCode, string token)
            {
                RoomID = roomID;
                HostCode = hostCode;
                GuestCode = guestCode;
                Token = token;
            }
        }
        
        /// <summary>
        /// -1 means nothing is selected; this class only ever sets it to 0, and it is not reset
        /// when the object is disabled.
        /// </summary>
        private int currentBuildingIndex = -1;
        List<BusinessBuindingInfo> buildingList = new List<BusinessBuindingInfo>();

        BusinessBuindingInfo CurrentBuildingInfo
        {
            get
            {
                // Returns null for an empty list or for any index outside 0..Count-1, including
                // the initial -1.
                if (buildingList.Count <= 0 || currentBuildingIndex < 0 || currentBuildingIndex >= buildingList.Count)
                    return null;
                return buildingList[currentBuildingIndex];
            }
        }

        private float buildingInfoDownloadTimer;
        private const float buildinfInfoDownloadPeriod = 1f;
        /// <summary>
        /// Set by any reply, even one with no meetings; after that HandleContainerInfoDownload
        /// stops re-querying, so an empty reply leaves the item non-interactive.
        /// </summary>
        private bool isQueryBuildingInfoComplete = false;

        /// <summary>
        /// Receives room id, host code, guest code and token, in that order.
        /// </summary>
        public Action<string, string, string, string> clickCallback;
        #endregion

        #region override
        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(MenuView view)
        {
            viewerBusinessBuildingView = view as ViewerBusinessBuildingView;
        }
        
        void OnEnable()
        {
            // Don't active on non-enterprise user
            if (!isSupportBusinessFeatures)
                return;
            
            OnLanguageChange();
            
            // Subscribing before the query is triggered means a reply raised during TriggerEvent
            // still reaches the handler.
            EventBus.StartListeningEvent<VfbInformContainerMeetingsEvent>(OnVfbInformContainerMeetingsEvent);
            
            
            // Trigger Query for Business building every time when page is enabled.
            EventBus.TriggerEvent(new VfbQueryForContainerMeetingsEvent());

            // Restarts the retry clock so the first re-query comes one period after enabling.
            buildingInfoDownloadTimer = Time.time;
            
            // Lets a re-enabled page reuse a list filled earlier instead of waiting for Update.
            if (buildingList.Count > 0)
            {
                Debug.Log("[ViewerBusinessBuildingController][OnEnable] Building info ready.");
                currentBuildingIndex = 0;
                viewerBusinessBuildingView.SetItemInteractable(true);
            }
            else
            {
                Debug.Log("[ViewerBusinessBuildingController][OnEnable] Building info not ready.");
                viewerBusinessBuildingView.SetItemInteractable(false);
            }

            viewerBusinessBuildingView.SetOrgName(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgName);
        }

        void OnDisable()
        {
            // Don't active on non-enterprise user
            if (!isSupportBusinessFeatures)
                return;
            
            EventBus.StopListeningEvent<VfbInformContainerMeetingsEvent>(OnVfbInformContainerMeetingsEvent);
        }

        private void OnVfbInformContainerMeetingsEvent(VfbInformContainerMeetingsEvent theEvent)
        {
            Debug.Log("[ViewerBusinessBuildingController][OnVfbInformContainerMeetingsEvent]");
            // Only the first reply is stored. Later replies, including those from the query sent
            // on every enable, are dropped, so the list never holds duplicates and is not
            // refreshed while it has entries.
            if (buildingList.Count > 0)
            {
                Debug.Log("[ViewerBusinessBuildingController][OnVfbInformContainerMeetingsEvent] Data ready, igore this event.");
                return;
            }
            
            isQueryBuildingInfoComplete = true;
            
            // Get or update meeting list
            if (theEvent.meetings != null)
            {
                foreach (var element in theEvent.meetings.meetings)
                {
                    // The meeting's partCode is stored as the guest code.
                    BusinessBuindingInfo buildingInfo = new BusinessBuindingInfo(element.roomId, element.hostCode, element.partCode, element.roomToken);
                    buildingList.Add(buildingInfo);
                }
            }
        }
        #endregion

        #region Interface
        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
         }

        public bool IsUiVisible()
        {
            if (uiRoot == null)
                return false;
            
            // activeSelf reflects only the root's own flag, so this can be true while a parent is
            // inactive.
            return uiRoot.activeSelf;
        }
        #endregion

        #region UI Triggered Behaviours
        public void OnItemClick()
        {
            Debug.Log($"[ViewerBusinessBuildingController][OnItemClick] index:{currentBuildingIndex}");
            BusinessBuindingInfo info = CurrentBuildingInfo;
            if (info != null)
            {
                clickCallback?.Invoke(info.RoomID, info.HostCode, info.GuestCode, info.Token);
            }
            else
            {
                Debug.LogError("[ViewerBusinessBuildingController][OnItemClick] Unexpected case.");
            }
        }
        #endregion

        #region Private Methods
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // Skips a null object and avoids calling SetActive when the state already matches.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
        #endregion
        
        #region ILanguageController
        public void OnLanguageChange()
        {
            if (viewerBusinessBuildingView != null)
            {
                viewerBusinessBuildingView.OnLanguageChange();
            }
            else
            {
                Debug.LogWarning("[ViewerBusinessBuildingController][OnLanguageChange] Can't find view.");
            }
        }
        #endregion

        /// <summary>
        /// Runs each frame until a building is selected. If the page is enabled at Time.time 10
        /// with no reply, the first frame after 11 re-sends the query and moves the timer, and the
        /// next retry comes after 12. This continues until isQueryBuildingInfoComplete is set.
        /// </summary>
        private void HandleContainerInfoDownload()
        {
            if (!isSupportBusinessFeatures)
                return;

            // No action if building list is selected
            if (currentBuildingIndex >= 0)
                return;
            
            if (buildingList.Count > 0)
            {
                Debug.Log("[ViewerBusinessBuildingController][HandleContainerInfoDownload] Building info ready.");
                currentBuildingIndex = 0;
                viewerBusinessBuildingView.SetItemInteractable(true);
            }
            else
            {
                if (Time.time > buildingInfoDownloadTimer + buildinfInfoDownloadPeriod && !isQueryBuildingInfoComplete)
                {
                    buildingInfoDownloadTimer = Time.time;
                    EventBus.TriggerEvent(new VfbQueryForContainerMeetingsEvent());
                }
            }
        }

        private void Update()
        {
            HandleContainerInfoDownload();
        }
    } 
}
