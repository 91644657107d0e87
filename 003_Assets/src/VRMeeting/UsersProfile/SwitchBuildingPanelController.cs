/*
 * Lists the buildings of the user's own org and of other orgs the user belongs to, and walks the
 * user through picking one to enter. Start wires the three dialogs, shows the loading object and
 * raises a data request. The answer arrives through OnResponseOrgBuildingData, which caches
 * building models per org id plus building info and current CCU per building id, then rebuilds the
 * toggle list. Choosing an org or building opens a confirm dialog whose callback either redraws
 * from the cache, requests another org's data, or runs two capacity checks before raising the
 * door-entry event. Close destroys this GameObject, so the panel is single-use.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.UsersProfile;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Notification;
using VRMeeting.SyncUiObj;
using VRMeeting.Users;
using VRMeeting.UsersProfile.UI;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.HostControl.UI;

namespace VRMeeting.UsersProfile
{
    public class SwitchBuildingPanelController : MonoBehaviour
    {
        private static readonly string TAG = nameof(SwitchBuildingPanelController);

        /// <summary>
        /// Localization key for the "full" notification, shared by the building and the space
        /// capacity checks.
        /// </summary>
        private const string StringFullKey = "STRING_Building_Full_CCU_Nofitication";

        [SerializeField] private SwitchBuildingPanelView panelView = null;

        [SerializeField] private ToggleGroupButtonCtrl toggleGroupCtrl = null;
        [SerializeField] private GameObject ToggleItemPrefab = null;
        [SerializeField] private PDSUGUIViewportHelper viewportHelper = null;
        [SerializeField] private IScrollBarHelper scrollBarHelper = null;

        /// <summary>
        /// Two instances of the same dialog type: this one confirms an org switch and calls
        /// OnConfirmOrgBtnClick; the next confirms a building and calls OnConfirmBuildingBtnClick.
        /// </summary>
        [SerializeField] private SwitchBuildingDialogCtrl switchOrgDialogCtrl = null;
        [SerializeField] private SwitchBuildingDialogCtrl switchBuildingDialogCtrl = null;
        /// <summary>
        /// Lists the user's orgs; picking one calls OnSelectOrgBtnClick, which opens the org
        /// confirm dialog rather than switching at once.
        /// </summary>
        [SerializeField] private SelectOrgDialogCtrl selectOrgDialogCtrl = null;
        
        /// <summary>
        /// Read from the profile in Start; a response carrying this id takes the own-org branch,
        /// which resets every cache.
        /// </summary>
        private string myOrgId = null;
        /// <summary>
        /// Both initSelected values are set only by an own-org response; the building id preselects
        /// the current building and makes clicks on it a no-op.
        /// </summary>
        private string initSelectedOrgId = null;
        private string initSelectedBuildId = null;
        /// <summary>
        /// Stays null until SetupOrgItems finds the profile org or a confirm picks one; readers
        /// fall back to initSelectedOrgId while it is null.
        /// </summary>
        private VfbOrgInfoBasic selectedOrg = null;
        private SwitchBuildingItemController selectedBuildingItem = null;
        
        private List<SwitchBuildingItemController> buildingItemList = new List<SwitchBuildingItemController>();
        /// <summary>
        /// Keyed by org id, holding the building list shown for that org.
        /// </summary>
        private Dictionary<string, OrgMeetingAndTypeModels> buildingModelsTable = new Dictionary<string, OrgMeetingAndTypeModels>();
        /// <summary>
        /// Keyed by building_id but looked up with a meeting's roomToken in SetupBuildingItems, so
        /// a token with no entry falls back to defaults there.
        /// </summary>
        private Dictionary<string, VfbBuildingInfo_> buildingInfoTable = new Dictionary<string, VfbBuildingInfo_>();
        private Dictionary<string, BuildingSpacesCurrentCCUResponse> buildingCcuInfoTable = new Dictionary<string, BuildingSpacesCurrentCCUResponse>();
        
        private PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI openFromUi = PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.NONE;
        /// <summary>
        /// Holds at most one pending visibility refresh; it is stopped before a new one starts and
        /// before the panel is destroyed.
        /// </summary>
        private Coroutine updateItemVisibleCoroutine = null;

        private void OnEnable()
        {
            // Listening only while enabled means responses arriving after the panel is disabled or
            // destroyed are not handled.
            EventBus.StartListeningEvent<ResponseOrgBuildingDataEvent>(OnResponseOrgBuildingData);
            // 關閉側邊UI
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }
        
        private void OnDisable()
        {
            EventBus.StopListeningEvent<ResponseOrgBuildingDataEvent>(OnResponseOrgBuildingData);
            // 打開側邊UI
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }
        
        /// <summary>
        /// Unity runs OnEnable before Start, so the listener is in place before the request below
        /// is raised and even an immediate response is caught.
        /// </summary>
        private void Start()
        {
            Debug.Log($"[{TAG}::Start]");
            
            myOrgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
            switchOrgDialogCtrl.Initialize(OnConfirmOrgBtnClick);
            switchBuildingDialogCtrl.Initialize(OnConfirmBuildingBtnClick);
            selectOrgDialogCtrl.Initialize(OnSelectOrgBtnClick);
            
            panelView.SetOrgMenuEnable(false);
            panelView.SetLoadingObjEnable(true);
            panelView.SetSignOutBtnActive(false);
            panelView.SetMobileCloseBtnActive(false);
            panelView.SetCloseBtnActive(true);
            
            EventBus.TriggerEvent(new RequestOrgBuildingDataEvent());
        }
        
        /// <summary>
        /// Leaves selectedOrg null and the org menu untouched when the user info or its org list is
        /// missing.
        /// </summary>
        private void SetupOrgItems()
        {
            User me = VRMeetingDataManager.instance.UsersData.Me;
            if (me.MyVfbUserInfo == null || me.MyVfbUserInfo.org == null)
            {
                return;
            }
            
            foreach (VfbOrgInfoBasic org in me.MyVfbUserInfo.org)
            {
                if (org.org_id == me.Profile.OrgId)
                {
                    selectedOrg = org;
                    break;
                }
            }

            // The org menu layout is sized from the full org count, including the current org.
            selectOrgDialogCtrl.SetupOrgItem();
            panelView.SetOrgName(me.Profile.OrgName);
            panelView.UpdateOrgMenuLayout(me.MyVfbUserInfo.org.Count);
        }
        
        /// <summary>
        /// Rebuilds the whole list: old toggles are removed, one prefab instance is made per
        /// meeting model, and the item whose roomId equals selectId becomes the selected toggle.
        /// </summary>
        private void SetupBuildingItems(OrgMeetingAndTypeModels orgBuildInfo, string selectId)
        {
            Debug.Log($"[{TAG}::SetupBuildingItems] selectId: {selectId}");

            // Activates the view's own GameObject so the rebuilt list is visible.
            panelView.SetDialogEnable(true);
            toggleGroupCtrl.IsSwitchBtnDirectly = false;
            toggleGroupCtrl.RemoveAllToggleBtns();
            buildingItemList.Clear();
            
            foreach (var buildingModel in orgBuildInfo.meetings)
            {
                Debug.Log($"[{TAG}::SetupBuildingItems] add building item data id: {buildingModel.roomId.GetHideString()}, name: {buildingModel.name.GetHideString()}");
                
                GameObject newItem = Instantiate(ToggleItemPrefab);
                SwitchBuildingItemController buildItemCtrl = newItem.GetComponent<SwitchBuildingItemController>();

                string buildingToken = buildingModel.roomToken;
                // A building with no info entry gets int.MaxValue as capacity and 0 as current
                // count; for example, token "t1" missing from both tables initializes the item
                // with (model, 0, int.MaxValue).
                int buildingCcu = buildingInfoTable.ContainsKey(buildingToken) ? buildingInfoTable[buildingToken].building_ccu : int.MaxValue;
                int buildingCurrentCCU = buildingCcuInfoTable.ContainsKey(buildingToken) ? buildingCcuInfoTable[buildingToken].current_ccu : 0;
                buildItemCtrl.Initialize(buildingModel, buildingCurrentCCU, buildingCcu);
                buildingItemList.Add(buildItemCtrl);
                
                ToggleButtonCtrl toggleBtnCtrl = newItem.GetComponent<ToggleButtonCtrl>();
                toggleGroupCtrl.AddToggleBtn(toggleBtnCtrl);
                
                // Other-org lists pass string.Empty, so no item is preselected unless a roomId is
                // itself empty.
                if (buildingModel.roomId == selectId)
                {
                    Debug.Log($"[{TAG}::SetupBuildingItems] Find select item: {buildingModel.name.GetHideString()}");
                    selectedBuildingItem = buildItemCtrl;
                    toggleGroupCtrl.SetSelectedToggleBtn(toggleBtnCtrl);
                }

                // Add OnClick
                InteractButton button = newItem.GetComponent<InteractButton>();
                // Since C# 5 each foreach iteration has its own buildingModel variable, so every
                // button's lambda reports its own roomId.
                button.OnPressedUpEvent.AddListener(() =>
                {
                    OnSelectBuildingItemClick(buildingModel.roomId);
                });
            }

            // With 5 or more meetings the content is anchored at the top so the list scrolls from
            // its start; with 4 or fewer it is centred vertically.
            TextAnchor textAnchor = orgBuildInfo.meetings.Length > 4 ? TextAnchor.UpperCenter : TextAnchor.MiddleCenter;
            panelView.UpdateScrollViewAlignment(textAnchor);
            
            // Resets the scroll position to 1.0, the upper end of the range OnScrollValueChanged
            // accepts.
            scrollBarHelper.SetScrollValue(1.0f);
        }
        
        /// <summary>
        /// Stops the visibility coroutine, tells listeners through SwitchBuildingPanelCloseEvent,
        /// then destroys the panel; nothing after Close in a caller may rely on this panel's UI.
        /// </summary>
        private void Close()
        {
            Debug.Log($"[{TAG}::Close] openFromUi: {openFromUi}");
            if (updateItemVisibleCoroutine != null)
            {
                StopCoroutine(updateItemVisibleCoroutine);
                updateItemVisibleCoroutine = null;
            }
            EventBus.TriggerEvent(new SwitchBuildingPanelCloseEvent(this));
            Destroy(gameObject);
        }
        
        /// <summary>
        /// Used after a close or an entry: for USER_PROFILE it raises the profile open-or-close
        /// event; MINI_MAP and NONE do nothing.
        /// </summary>
        private void CloseFromUiPanel()
        {
            switch (openFromUi)
            {
                case PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.MINI_MAP:
                    break;
                case PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.USER_PROFILE:
                    EventBus.TriggerEvent(new OpenOrCloseUserProfilePanelEvent());
                    break;
            }
        }
        
        /// <summary>
        /// Used after cancel to bring back the UI that opened this panel: the minimap for MINI_MAP,
        /// the profile panel for USER_PROFILE, nothing for NONE.
        /// </summary>
        private void OpenFromUiPanel()
        {
            switch (openFromUi)
            {
                case PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.MINI_MAP:
                    EventBus.TriggerEvent(new VRMeeting.Events.Minimap.OpenMinimapEvent(false));
                    break;
                case PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.USER_PROFILE:
                    EventBus.TriggerEvent(new ShowHideUserProfilePanelEvent(true));
                    break;
            }
        }
        
        /// <summary>
        /// Setting an origin also reveals the back button; without a call openFromUi stays NONE and
        /// neither helper raises anything.
        /// </summary>
        public void SetOpenFromUi(PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI openFromUi)
        {
            this.openFromUi = openFromUi;
            panelView.SetBackBtnActive(true);
        }
        
        /// <summary>
        /// Two branches: a response for another org adds to the caches and shows that org's
        /// buildings unselected; a response for the user's own org resets the caches and shows its
        /// buildings with the current one selected.
        /// </summary>
        private void OnResponseOrgBuildingData(ResponseOrgBuildingDataEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnResponseOrgBuildingData]");

            // The loading object is hidden first, so even the early returns below leave it off.
            panelView.SetLoadingObjEnable(false);
            
            if (inEvent.orgId != myOrgId)
            {
                // An empty or missing list for another org is logged and dropped, leaving the
                // previous list on screen.
                if (inEvent.orgBuildingModels == null || inEvent.orgBuildingModels.meetings.Length == 0)
                {
                    Debug.LogError($"[{TAG}::OnResponseOrgBuildingData] No valid building after filter!");
                    return;
                }
                
                // Dictionary.Add throws if the key is already present; OnConfirmOrgBtnClick
                // requests data only for orgs not yet in this table.
                buildingModelsTable.Add(inEvent.orgId, inEvent.orgBuildingModels);
                
                if (inEvent.orgBuildingInfos != null)
                {
                    foreach (var building in inEvent.orgBuildingInfos.buildingList)
                    {
                        buildingInfoTable.Add(building.building_id, building);
                    }
                }
                if (inEvent.currentCCUResponse != null)
                {
                    foreach (var building in inEvent.currentCCUResponse.buildingCurrentCCUList)
                    {
                        buildingCcuInfoTable.Add(building.building_id, building);
                    }
                }
                
                SetupBuildingItems(inEvent.orgBuildingModels, string.Empty);
            }
            else
            {
                // With no own-org data the user is sent to the personal office: the flags are set
                // first, then leave-room, menu and state-change events are raised in that order.
                if (inEvent.orgBuildingModels == null)
                {
                    Debug.LogError($"[{TAG}::OnResponseOrgBuildingData] No org data, back to personal office!");
                    VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                    VRMeetingRoomToRoomManager.Instance.IsRoomToRoom = false;
                    EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
                    EventBus.TriggerEvent(new MenuItemSelectEvent());
                    EventBus.TriggerEvent(new VRMeeting.Events.AppEvents.StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                    return;
                }
                
                initSelectedBuildId = inEvent.locatedBuilding.space_id;
                initSelectedOrgId = myOrgId;
                
                // Clearing before adding means a refresh drops every other org's cached buildings,
                // info and CCU, so those orgs are fetched again when next chosen.
                buildingModelsTable.Clear();
                buildingModelsTable.Add(initSelectedOrgId, inEvent.orgBuildingModels);
                buildingInfoTable.Clear();
                if (inEvent.orgBuildingInfos != null)
                {
                    foreach (var building in inEvent.orgBuildingInfos.buildingList)
                    {
                        buildingInfoTable.Add(building.building_id, building);   
                    }
                }
                buildingCcuInfoTable.Clear();
                if (inEvent.currentCCUResponse != null)
                {
                    foreach (var building in inEvent.currentCCUResponse.buildingCurrentCCUList)
                    {
                        buildingCcuInfoTable.Add(building.building_id, building);
                    }
                }

                // SetupOrgItems runs first so selectedOrg points at the profile org before the
                // list is drawn.
                SetupOrgItems();
                SetupBuildingItems(inEvent.orgBuildingModels, initSelectedBuildId);
            }
        }

        public void OnCancelBtnClick()
        {
            Debug.Log($"[{TAG}::OnCancelBtnClick]");
            
            Close();
            OpenFromUiPanel();
        }

        /// <summary>
        /// Values outside 0..1 are ignored; each valid change restarts the 0.2 s coroutine, so
        /// visibility is recomputed once, after scrolling pauses.
        /// </summary>
        public void OnScrollValueChanged(float value)
        {
            if (value > 1.0f || value < 0f)
            {
                return;
            }
            
            if (updateItemVisibleCoroutine != null)
            {
                StopCoroutine(updateItemVisibleCoroutine);
                updateItemVisibleCoroutine = null;
            }
            updateItemVisibleCoroutine = StartCoroutine(DelayUpdateItemVisible());
        }
        
        public void OnCloseBtnClick()
        {
            Debug.Log($"[{TAG}::OnCloseBtnClick]");
            
            Close();
            CloseFromUiPanel();
        }
        
        /// <summary>
        /// Opens the org list with the confirmed org marked, or the own org when none has been
        /// confirmed.
        /// </summary>
        public void OnOpenSelectOrgBtnClick()
        {
            Debug.Log($"[{TAG}::OnOpenSelectOrgBtnClick]");
            
            string orgId = selectedOrg != null ? selectedOrg.org_id : initSelectedOrgId;
            selectOrgDialogCtrl.Open(orgId);
        }

        /// <summary>
        /// Always requests the own org, so the response takes the own-org branch and rebuilds from
        /// scratch, regardless of which org is on screen.
        /// </summary>
        public void OnRefreshBtnClick()
        {
            Debug.Log($"[{TAG}::OnRefreshBtnClick]");
            panelView.SetLoadingObjEnable(true);
            EventBus.TriggerEvent(new RequestRefreshOrgBuildingDataEvent(myOrgId));
        }
        
        /// <summary>
        /// Called with a meeting roomId; items are matched on their Id, and the building the user
        /// is already in is ignored.
        /// </summary>
        private void OnSelectBuildingItemClick(string buildingId)
        {
            if (initSelectedBuildId == buildingId)
            {
                Debug.Log($"[{TAG}::OnSelectBuildingItemClick] Selected the same building, ignore it! buildingId: {buildingId.GetHideString()}");
                return;
            }
            
            SwitchBuildingItemController select = null;
            foreach (var buildingItem in buildingItemList)
            {
                if (buildingItem.Id == buildingId)
                {
                    select = buildingItem;
                    break;
                }
            }
            if (select == null)
            {
                Debug.LogError($"[{TAG}::OnSelectBuildingItemClick] SelectedBuildingItem not found! buildingId: {buildingId.GetHideString()}");
                return;
            }
            
            Debug.Log($"[{TAG}::OnSelectBuildingItemClick] Selected building! buildingId: {buildingId.GetHideString()}");
            // Nothing is entered here; the confirm dialog's button calls OnConfirmBuildingBtnClick
            // with this Id.
            switchBuildingDialogCtrl.SetInfo(select.DisplayName, select.Id);
            switchBuildingDialogCtrl.Open("CheckEnterBuildingDialog");
        }
        
        /// <summary>
        /// Three outcomes after resolving the org: the own org redraws from cache with the current
        /// building selected, a cached other org redraws unselected, and an uncached org shows
        /// loading and requests data, which arrives in OnResponseOrgBuildingData.
        /// </summary>
        private void OnConfirmOrgBtnClick(string selectedOrgId)
        {
            Debug.Log($"[{TAG}::OnConfirmOrgBtnClick] selectedOrgId: {selectedOrgId.GetHideString()}");
            
            // The org list dialog is closed first so only the panel and its list stay on screen.
            if (selectOrgDialogCtrl.IsOpen)
            {
                selectOrgDialogCtrl.Close();
            }
            
            foreach (VfbOrgInfoBasic org in VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org)
            {
                if (org.org_id == selectedOrgId)
                {
                    selectedOrg = org;
                    break;
                }
            }

            if (selectedOrg == null)
            {
                Debug.LogError($"[{TAG}::OnConfirmOrgBtnClick] SelectedOrg not found! orgId: {selectedOrgId.GetHideString()}");
                return;
            }
            
            panelView.SetOrgName(selectedOrg.name);
            if (initSelectedOrgId == selectedOrg.org_id)
            {
                OrgMeetingAndTypeModels buildingModels = buildingModelsTable[initSelectedOrgId];
                SetupBuildingItems(buildingModels, initSelectedBuildId);
            }
            else if (buildingModelsTable.ContainsKey(selectedOrg.org_id))
            {
                OrgMeetingAndTypeModels buildingModels = buildingModelsTable[selectedOrg.org_id];
                SetupBuildingItems(buildingModels, string.Empty);
            }
            else
            {
                panelView.SetLoadingObjEnable(true);
                EventBus.TriggerEvent(new RequestRefreshOrgBuildingDataEvent(selectedOrg.org_id));
            }
        }

        /// <summary>
        /// Resolves the item by Id, then starts the capacity checks; the loading object stays on
        /// until CheckSpaceFull finishes or a full result is shown.
        /// </summary>
        private void OnConfirmBuildingBtnClick(string selectedBuildingId)
        {
            Debug.Log($"[{TAG}::OnConfirmBuildingBtnClick]");

            foreach (var buildingItem in buildingItemList)
            {
                if (buildingItem.Id == selectedBuildingId)
                {
                    selectedBuildingItem = buildingItem;
                    break;
                }
            }

            if (selectedBuildingItem == null)
            {
                Debug.LogError($"[{TAG}::OnConfirmBuildingBtnClick] SelectedBuildingItem not found! buildingId: {selectedBuildingId.GetHideString()}");
                return;
            }

            panelView.SetLoadingObjEnable(true);
            CheckBudildingCCU(selectedBuildingId);
        }

        /// <summary>
        /// The building check runs first and the space check second, both with the item's
        /// BuildingId; buildingRoomId is only passed through to DoEnterBuilding. An API error
        /// counts as not full, so the flow goes on to the space check.
        /// </summary>
        private void CheckBudildingCCU(string buildingRoomId)
        {
            string selectedBuildingId = selectedBuildingItem.BuildingId;
            Debug.Log($"[{TAG}::CheckBudildingCCU] Check IsBuildingCCUFull. buildingId: {selectedBuildingId.GetHideString()}");
            
            VRMeetingVFBOMCManager.Instance.IsBuildingCCUFull(
                selectedBuildingItem.BuildingId, 
                isFull =>
                {
                    // A full building ends the flow here: loading is hidden and an error
                    // notification is raised, while the panel stays open.
                    if (isFull)
                    {
                        Debug.Log($"[{TAG}::CheckBudildingCCU::IsBuildingCCUFull] SelectedBuilding is full! buildingId: {selectedBuildingId.GetHideString()}");
                        panelView.SetLoadingObjEnable(false);
                        string content = SmartLocalization.LanguageManager.Instance.GetTextValue(StringFullKey);
                        EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Error, content));
                    }
                    else
                    {
                        CheckSpaceFull(buildingRoomId);
                    }
                },
                errorResponse =>
                {
                    Debug.LogError($"[{TAG}::CheckBudildingCCU::IsBuildingCCUFull] Call API failed! buildingId: {selectedBuildingId.GetHideString()}");
                    CheckSpaceFull(buildingRoomId);
                });
        }

        /// <summary>
        /// Second capacity step: a full result shows the same notification and stops; a not-full
        /// result or an API error hides loading and enters the building.
        /// </summary>
        private void CheckSpaceFull(string buildingRoomId)
        {
            string selectedBuildingId = selectedBuildingItem.BuildingId;
            Debug.Log($"[{TAG}::CheckSpaceFull] Check IsSpaceCCUFull. spaceId: {selectedBuildingId.GetHideString()}");
            
            VRMeetingVFBOMCManager.Instance.IsSpaceCCUFull(
                selectedBuildingId, 
                isFull =>
                {
                    if (isFull)
                    {
                        Debug.Log($"[{TAG}::CheckSpaceFull::IsSpaceCCUFull] SelectedBuildingSpace is full! spaceId: {selectedBuildingId.GetHideString()}");
                        panelView.SetLoadingObjEnable(false);
                        string content = SmartLocalization.LanguageManager.Instance.GetTextValue(StringFullKey);
                        EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Error, content));
                    }
                    else
                    {
                        panelView.SetLoadingObjEnable(false);
                        DoEnterBuilding(buildingRoomId);
                    }
                },
                errorResponse =>
                {
                    Debug.LogError($"[{TAG}::CheckSpaceFull::IsSpaceCCUFull] Call API failed! spaceId: {selectedBuildingId.GetHideString()}");
                    panelView.SetLoadingObjEnable(false);
                    DoEnterBuilding(buildingRoomId);
                });
        }

        /// <summary>
        /// Finds the meeting model by roomId in the cached list for the confirmed org, or the own
        /// org when none was confirmed, and raises the door-entry event with it.
        /// </summary>
        private void DoEnterBuilding(string buildingRoomId)
        {
            Debug.Log($"[{TAG}::DoEnterBuilding] buildingRoomId: {buildingRoomId.GetHideString()}");

            OrgMeetingAndTypeModel meetingInfo = null;
            string orgId = selectedOrg != null ? selectedOrg.org_id : initSelectedOrgId;
            foreach (OrgMeetingAndTypeModel info in buildingModelsTable[orgId].meetings)
            {
                if (info.roomId == buildingRoomId)
                {
                    meetingInfo = info;
                    break;
                }
            }

            if (meetingInfo == null)
            {
                Debug.LogError($"[{TAG}::DoEnterBuilding] Selected BuildingInfo not found! buildingRoomId: {buildingRoomId.GetHideString()}");
            }
            else
            {
                EventBus.TriggerEvent(new OpenContainerDoorEntryEvent(meetingInfo));
            }
            
            // The panel closes whether or not the model was found.
            Close();
            CloseFromUiPanel();
        }

        /// <summary>
        /// Handles a pick in the org list by opening the switch-org confirm dialog; the local
        /// selectedOrg hides the field, which changes only on confirm.
        /// </summary>
        private void OnSelectOrgBtnClick(string selectedOrgId)
        {
            // Empty ids, missing user info or an unknown org id end the call without opening the
            // dialog.
            if (string.IsNullOrEmpty(selectedOrgId))
            {
                return;
            }
            
            User me = VRMeetingDataManager.instance.UsersData.Me;
            if (me.MyVfbUserInfo == null || me.MyVfbUserInfo.org == null)
            {
                return;
            }
            
            VfbOrgInfoBasic selectedOrg = null;
            foreach (VfbOrgInfoBasic org in me.MyVfbUserInfo.org)
            {
                if (org.org_id == selectedOrgId)
                {
                    selectedOrg = org;
                    break;
                }
            }

            if (selectedOrg == null)
            {
                Debug.LogError($"[{TAG}::OnSelectOrgItemClick] SelectedOrg not found! orgId: {selectedOrgId.GetHideString()}");
                return;
            }
            
            // The dialog's role text is filled for the picked org before the dialog shows it.
            switchOrgDialogCtrl.gameObject.GetComponent<RoleTypeLocalizationHelper>().SetOrgRole(me.MyVfbUserInfo, selectedOrg.org_id);
            switchOrgDialogCtrl.SetInfo(selectedOrg.name, selectedOrg.org_id);
            switchOrgDialogCtrl.Open("CheckSwitchOrgDialog");
        }
        
        /// <summary>
        /// After a 0.2 s pause, each item's toggle is enabled only while its RectTransform is
        /// visible in the viewport according to viewportHelper; items lacking either component are
        /// skipped.
        /// </summary>
        private IEnumerator DelayUpdateItemVisible()
        {
            yield return new WaitForSeconds(0.2f);
            
            foreach (var item in buildingItemList)
            {
                RectTransform rectTransform = item.gameObject.GetComponent<RectTransform>();
                if (rectTransform == null)
                {
                    continue;
                }
                
                ToggleButtonCtrl toggleBtnCtrl = item.gameObject.GetComponent<ToggleButtonCtrl>();
                if (toggleBtnCtrl == null)
                {
                    continue;
                }
                
                bool isVisible = viewportHelper.IsItemVisible(rectTransform);
                toggleBtnCtrl.SetEnable(isVisible);
            }
        }
    }
}
