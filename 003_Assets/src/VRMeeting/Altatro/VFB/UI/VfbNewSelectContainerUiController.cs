/*
 * Lets a signed-in user pick a container, grouped by organization, and confirm entering it. A
 * refresh runs a chain of callbacks: fetch the user's info, request the meetings for each of the
 * user's org ids, hand them to the business manager, fetch the user's buildings, then fill the
 * view with ShowAllContainers and SelectFirstOrg. validContainers is the shared state here:
 * ShowAllContainers builds it, and ShowOrgDropDownList and SelectFirstOrg read it, so it must be
 * filled first. Several failures in the chain raise the guest dashboard event and destroy this
 * object. Clicking a container first checks the building's CCU, then opens a confirm dialog that
 * spawns a door entry button.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.Events;
using SmartLocalization;
using CommonComponent;
using VRMeeting.UI;
using VRMeeting.Notification;
using VRMeeting.Menu;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.Dialog;
using UnityEngine.Serialization;
using VRMeeting.VerseHome.LoadingProgress;
using VRMeeting.Events.UI;

namespace VRMeeting.Altatro.VFB.UI {
    public class VfbNewSelectContainerUiController : VfbSelectUiController {

        /// <summary>
        /// Typed reference to the base class's view, set in Awake; it is null if the view is not a
        /// VfbNewSelectContainerUiView.
        /// </summary>
        private VfbNewSelectContainerUiView selectContainerView;
        /// <summary>
        /// The user's org membership, set by SetUserInfo or copied from global data during a
        /// refresh; ShowOrgDropDownList and SelectFirstOrg read it.
        /// </summary>
        private VfbUserInfo cachedVfbUserInfo;
        /// <summary>
        /// Containers currently given to the view, in the order of the user's buildings;
        /// ShowAllContainers rebuilds it, and it decides which orgs are listed and which org is
        /// selected first.
        /// </summary>
        private List<OrgMeetingAndTypeModel> validContainers = new List<OrgMeetingAndTypeModel>();
        /// <summary>
        /// True while a CCU query for a clicked container is pending, so further clicks return
        /// early until the query callback clears it.
        /// </summary>
        private bool isClickingContainerItem;

        private void Awake() {
            Debug.Log("[VfbNewSelectContainerUiController][Awake]");
            // Done in Awake so that the typed view exists before OnEnable and before any public
            // method is called.
            selectContainerView = view as VfbNewSelectContainerUiView;
        }

        private void OnEnable() {
            // Paired with the leave and hidden events in OnDisable, so each enable/disable cycle
            // raises one focus event and one leave event.
            EventBus.TriggerEvent(new MenuFocusEvent(this.gameObject.name));
            EventBus.TriggerEvent(new VfbSelectContainerUiVisibleEvent(this.gameObject, true));
        }

        private void OnDisable() {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(this.gameObject.name));
            EventBus.TriggerEvent(new VfbSelectContainerUiVisibleEvent(this.gameObject, false));
        }

        public void SetUserInfo(VfbUserInfo inUserInfo) {
            Debug.Log("[VfbNewSelectContainerUiController][SetUserInfo]");
            cachedVfbUserInfo = inUserInfo;
        }

        public void ShowOrgDropDownList() {
            Debug.Log("[VfbNewSelectContainerUiController][ShowOrgDropDownList][Enter]");

            // Clear cached values and items
            selectContainerView.ClearOrgDropDownList();

            // Collect all valid org datas
            List<string> tempOrgIds = new List<string>();
            List<string> tempOrgNames = new List<string>();
            // Lists only the orgs that own at least one valid container, in the user's own org
            // order. For example, user orgs A, B, C with containers only in A and C give a list of
            // A and C. Needs cachedVfbUserInfo set and ShowAllContainers already run; with no
            // valid containers every org is skipped.
            for (int i = 0; i < cachedVfbUserInfo.org.Count; i++) {
                bool tempCanAdd = false;
                for(int j = 0; j < validContainers.Count; j++) {
                    if(validContainers[j].orgId == cachedVfbUserInfo.org[i].org_id) {
                        tempCanAdd = true;
                        break;
                    }
                }
                if(tempCanAdd) {
                    tempOrgIds.Add(cachedVfbUserInfo.org[i].org_id);
                    tempOrgNames.Add(cachedVfbUserInfo.org[i].name);
                }
            }
            // Ids and names are built as parallel arrays, so index i of both describes the same
            // org.
            selectContainerView.SetupOrgDropDownListDataAndGenerateItems(tempOrgIds.ToArray(), tempOrgNames.ToArray());
            selectContainerView.RegisterSelectOrgDropDownListItemCb(OnOrgItemClick);

            Debug.Log("[VfbNewSelectContainerUiController][ShowOrgDropDownList][Leave]");
        }

        /// <summary>
        /// Only logs the pick; the selection itself is applied later in OnSelectOrgConfirmClick.
        /// </summary>
        private void OnOrgItemClick(System.Object inData) {
            Debug.Log("[VfbNewSelectContainerUiController][OnOrgItemClick]");

            OrgIdAndName tempData = inData as OrgIdAndName;
            if (tempData == null) {
                Debug.LogError("[VfbNewSelectContainerUiController][OnOrgItemClick] tempData is null");
                return;
            }
            Debug.Log("[VfbNewSelectContainerUiController][OnOrgItemClick] User selected org id : " + tempData.orgId + ", name : " + tempData.orgName);
        }

        public void OnSelectOrgConfirmClick() {
            Debug.Log("[VfbNewSelectContainerUiController][OnSelectOrgConfirmClick][Enter]");
            // Reads whatever item the dropdown has selected; nothing changes if no item is
            // selected or its data is not an OrgIdAndName.
            VfbDropDownItemViewForOrg tempSelectedItem = selectContainerView.DropDownListForOrg.GetSelectedItemForOrg();
            if(null != tempSelectedItem) {
                OrgIdAndName tempData = tempSelectedItem.GetData() as OrgIdAndName;
                if(tempData != null) {
                    // Selection, label and container filter are updated together, the same three
                    // steps SelectFirstOrg uses, so the dropdown and the visible items agree.
                    selectContainerView.SetSelectedOrg(tempData.orgId);
                    selectContainerView.SetOrgDropDownListText(tempData.orgName);
                    selectContainerView.ShowContainersInOrg(tempData.orgId);
                }
            }

            Debug.Log("[VfbNewSelectContainerUiController][OnSelectOrgConfirmClick][Leave]");
        }

        public void OnSelectOrgCancelClick() {
        }

        public void ShowAllContainers(VfbUserBuildingInfos inUserBuildingInfo) {
            Debug.Log("[VfbNewSelectContainerUiController][ShowAllContainers][Enter]");

            // Clear cached values and items
            validContainers.Clear();
            selectContainerView.ClearItems();

            if (inUserBuildingInfo != null) {
                for (int i = 0; i < inUserBuildingInfo.buildings.Count; i++) {
                    // Only buildings whose id is a key in the manager's ContainerMeetings become
                    // containers. For example, buildings b1, b2, b3 with entries only for b1 and
                    // b3 give two items, in that order.
                    if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ContainerMeetings.ContainsKey(inUserBuildingInfo.buildings[i].building_id)) {
                        OrgMeetingAndTypeModel tempData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ContainerMeetings[inUserBuildingInfo.buildings[i].building_id];
                        validContainers.Add(tempData);
                        Debug.Log("[VfbNewSelectContainerUiController][ShowAllContainers] Room token : " + tempData.roomToken + ", org : " + tempData.orgId);
                    }
                }
                // Items are generated first and callbacks registered afterwards, so every new item
                // gets OnContainerItemClick.
                selectContainerView.SetupContainersDataAndGenerateItems(validContainers.ToArray());
                selectContainerView.RegisterEachContainerItemClickCb(OnContainerItemClick);
            }

            Debug.Log("[VfbNewSelectContainerUiController][ShowAllContainers][Leave]");
        }

        private void OnContainerItemClick(VfbSingleSelectItemController inContainerItem) {
            Debug.Log("[VfbNewSelectContainerUiController][OnContainerItemClick]");

            // Drops clicks while an earlier click's CCU query is still pending.
            if(isClickingContainerItem) {
                Debug.LogError("[VfbNewSelectContainerUiController][OnContainerItemClick] isClickingContainerItem : " + isClickingContainerItem);
                return;
            }

            OrgMeetingAndTypeModel tempContainerData = inContainerItem.GetData() as OrgMeetingAndTypeModel;
            if (tempContainerData != null) {
                Debug.Log("[VfbNewSelectContainerUiController][OnContainerItemClick] User click on container : " + tempContainerData.roomToken + ", org : " + tempContainerData.orgId);

                // Set only when the item data is valid, so a click on an item without model data
                // never blocks later clicks.
                isClickingContainerItem = true;

                // Show dialog to ensure user can enter container
                CheckBuildingCcu(tempContainerData.roomToken, (isCcuFull)=>{
                    // Cleared before branching, so both the full and the not-full path accept
                    // clicks again.
                    isClickingContainerItem = false;
                    Debug.Log("[VfbNewSelectContainerUiController][OnContainerItemClick] isCcuFull : " + isCcuFull);
                    // A full building shows an error notification and no dialog.
                    if (isCcuFull) {
                        EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(
                            OmniCommonNotificationView.NotificationIcon.Error,
                            LanguageManager.Instance.GetTextValue("STRING_Building_Full_CCU_Nofitication"),
                            false,
                            null,
                            null));
                        return;
                    }
                    // The container name is passed in both trailing string arrays of the dialog
                    // call; the first callback runs on Enter and the second on Cancel.
                    VRMeetingDialogManager.instance.OpenDialog(
                        "SelectAndEnterContainerVFB",
                        VRMeetingDialogManager.DialogPriority.Info,
                        VRMeetingDialogManager.DialogType.AltatroConfirmCancelWithCheckBoxOption,
                        "STRING_Map_EnterRoomConfirmDialog_Title",
                        "STRING_Map_EnterRoomConfirmDialog_Content",
                        "STRING_Map_EnterRoomConfirmDialog_EnterButton",
                        "STRING_MessageMenu_Btn_Cancel",
                        () => {
                            Debug.Log("[VfbNewSelectContainerUiController][OnContainerItemClick] User click enter, try to enter container : " + tempContainerData.name);
                            EventBus.TriggerEvent(new AltatroBusinessOrgLoadedEvent());

                            // Entry reuses the door button: a door entry button is created from
                            // its prefab, moved to the scene root at unit scale, given this
                            // container's data, and told to click itself once it can.
                            VfbContainerDoorEntryBtnController tempContainerDoorController = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.AltatrorelatedPrefabsCategory.altatroVfbContainerEntryBtnDoorTemplate).GetComponent<VfbContainerDoorEntryBtnController>();
                            tempContainerDoorController.transform.SetParent(null);
                            tempContainerDoorController.transform.localScale = Vector3.one;
                            tempContainerDoorController.SetData(tempContainerData);
                            tempContainerDoorController.WaitCanClickThenOnDoorBtnClick();

                            // The manager is marked as auto-joined before it is asked to close
                            // this selection UI.
                            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.UserAutoJoinedSelectedContainer = true;

                            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CloseNewContainerSelectionUi();
                        },
                        () => {
                            Debug.Log("[VfbNewSelectContainerUiController][OnContainerItemClick] User click cancel");
                        },
                        true,
                        true,
                        new string[] { tempContainerData.name },
                        VRMeetingDialogManager.DialogIconType.None,
                        new string[] { tempContainerData.name }
                    );
                });
            } else {
                Debug.LogError("[VfbNewSelectContainerUiController][OnContainerItemClick] tempContainerData is null");
            }
        }

        /// <summary>
        /// Forwards the token to IsBuildingCCUFull and passes the result to inCb. A failed query
        /// reports false (not full), so the user still reaches the confirm dialog and the click
        /// guard is cleared. A null inCb is skipped.
        /// </summary>
        private void CheckBuildingCcu(string inBuildingToken, Action<bool> inCb) {
            Debug.Log("[VfbNewSelectContainerUiController][CheckBuildingCcu][Enter]");
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.IsBuildingCCUFull(
                inBuildingToken,
                (inIsBuildingFull) => {
                    Debug.Log("[VfbNewSelectContainerUiController][CheckBuildingCcu] Query IsBuildingCCUFull complete, inIsBuildingFull : " + inIsBuildingFull);
                    if(inCb != null) {
                        inCb.Invoke(inIsBuildingFull);
                    }
                },
                (inErr) => {
                    Debug.LogError("[VfbNewSelectContainerUiController][CheckBuildingCcu] Query IsBuildingCCUFull failed, err : " + inErr.Msg);
                    if (inCb != null) {
                        inCb.Invoke(false);
                    }
                }
            );
            Debug.Log("[VfbNewSelectContainerUiController][CheckBuildingCcu][Leave]");
        }

        public void SelectFirstOrg() {
            Debug.Log("[VfbNewSelectContainerUiController][SelectFirstOrg][Enter]");

            string tempFirstOrgId = "";
            // The first org is the org of the first valid container, in building order, not the
            // user's first org. For example, containers ordered [one in org B, one in org A]
            // select B.
            if (validContainers != null && validContainers.Count > 0) {
                tempFirstOrgId = validContainers[0].orgId;
            }
            Debug.Log("[VfbNewSelectContainerUiController][SelectFirstOrg] tempFirstOrgId : " + tempFirstOrgId);
            if(cachedVfbUserInfo != null && cachedVfbUserInfo.org.Count > 0) {
                // The loop does not break, so if the same org id appears more than once the same
                // selection is applied again.
                for (int i = 0; i < cachedVfbUserInfo.org.Count; i++) {
                    if(cachedVfbUserInfo.org[i].org_id == tempFirstOrgId) {
                        selectContainerView.SetSelectedOrg(cachedVfbUserInfo.org[i].org_id);
                        selectContainerView.SetOrgDropDownListText(cachedVfbUserInfo.org[i].name);
                        selectContainerView.ShowContainersInOrg(cachedVfbUserInfo.org[i].org_id);
                    }
                }
            } else {
                Debug.LogError("[VfbNewSelectContainerUiController][SelectFirstOrg] cachedVfbUserInfo is null or count is <= 0");
                // With no user info or no orgs, only the selection and label are cleared; item
                // visibility is left as it was.
                selectContainerView.SetSelectedOrg("");
                selectContainerView.SetOrgDropDownListText("");
            }

            Debug.Log("[VfbNewSelectContainerUiController][SelectFirstOrg][Leave]");
        }

        public void OnSettingsBtnClick() {
            Debug.Log("[VfbNewSelectContainerUiController][OnSettingsBtnClick][Enter]");

            // Outside VR, an empty GameObject is placed in front of the player, with 0.7f passed
            // as the distance argument, and its transform is the fixed spawn anchor. In VR the
            // menu follows the user.
            if (VRSystem.instance.IsNonVRMode) {
                GameObject tempEmptyGameObjectForSpawnMenu = new GameObject();
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerImmediately(tempEmptyGameObjectForSpawnMenu.transform, 0.7f);
                PDSSettingsMenuHelper.OpenSettingsMenu(
                    PDSSettingsMenuHelper.SettingsPage.PreviousOpened,
                    LaunchSettingsMenuMethod.Manually,
                    PDSGlobalSettingsMenuController.SpawnPosType.FixedPos,
                    tempEmptyGameObjectForSpawnMenu.transform);
            } else {
                PDSSettingsMenuHelper.OpenSettingsMenu(
                    PDSSettingsMenuHelper.SettingsPage.PreviousOpened,
                    LaunchSettingsMenuMethod.Manually,
                    PDSGlobalSettingsMenuController.SpawnPosType.FollowUser);
            }

            Debug.Log("[VfbNewSelectContainerUiController][OnSettingsBtnClick][Leave]");
        }

        public void OnRefreshBtnClick() {
            Debug.Log("[VfbNewSelectContainerUiController][OnRefreshBtnClick][Enter]");

            // The blocker stays up through the whole callback chain. It is hidden on this early
            // return, on user info failure, and when the buildings request finishes.
            view.ShowLoadingBlocker(true);
            string tempLoginUserAccountId = SocialManager.instance.GetLoggedAccountId();
            if (string.IsNullOrEmpty(tempLoginUserAccountId)) {
                Debug.LogError("[VfbNewSelectContainerUiController][OnRefreshBtnClick][Leave] Login account is null or empty");
                view.ShowLoadingBlocker(false);
                return;
            }

            // Wrapped in an array because the request accepts several account ids.
            string[] tempAccountIds = new string[1] { tempLoginUserAccountId };
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(
                tempAccountIds,
                OnGetUserInfoByAccountIdComplete,
                OnGetUserInfoByAccountIdFailed,
                true);

            Debug.Log("[VfbNewSelectContainerUiController][OnRefreshBtnClick][Leave]");
        }

        /// <summary>
        /// Second step of the refresh: stores the logged-in user's info, sends non-guests on to the
        /// org meetings request, and sends guests to the dashboard.
        /// </summary>
        private void OnGetUserInfoByAccountIdComplete(VfbUserInfos inVfbUserInfo) {
            Debug.Log("[VfbNewSelectContainerUiController][OnGetUserInfoByAccountIdComplete][Enter]");

            // Cache VFB user info
            if (inVfbUserInfo != null) {
                foreach (VfbUserInfo VfbUserInfo in inVfbUserInfo.members) {
                    // The matching member is stored in global user data; this copy is the one used
                    // for the rest of the refresh.
                    if (VfbUserInfo.acc_id == SocialManager.instance.GetLoggedAccountId()) {
                        VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo = VfbUserInfo;
                        break;
                    }
                }
            }
            // Read back from global data, so if no member matched, the value stored there earlier
            // is used.
            cachedVfbUserInfo = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo;

            // A user with no info at all is handled the same way as a user with no orgs: guest
            // dashboard, then this picker is destroyed.
            if (cachedVfbUserInfo == null) {
                Debug.Log("[VfbNewSelectContainerUiController][OnGetUserInfoByAccountIdComplete] User has no org information, should be a guest, show dashboard");
                EventBus.TriggerEvent(new VfbShowGuestDashboardEvent());
                Destroy(this.gameObject);
                return;
            }

            if (cachedVfbUserInfo.org == null || cachedVfbUserInfo.org.Count <= 0) {
                Debug.Log("[VfbNewSelectContainerUiController][OnGetUserInfoByAccountIdComplete] User has no org information, should be a guest, show dashboard");
                EventBus.TriggerEvent(new VfbShowGuestDashboardEvent());
                Destroy(this.gameObject);
                return;
            } else {
                Debug.Log("[VfbNewSelectContainerUiController][OnGetUserInfoByAccountIdComplete] User org number: " + cachedVfbUserInfo.org.Count);
            }

            // Query org meeting
            VrMeetingWebServiceHelperForCustomScene tempHelper = new VrMeetingWebServiceHelperForCustomScene();

            RetrieveMultipleOrgMeetingsInputData tempInData = new RetrieveMultipleOrgMeetingsInputData();
            List<string> tempOrgIds = new List<string>();
            // Skips null orgs and empty ids. For example, orgs [X, null, entry with empty id] send
            // only ["X"].
            for(int i =0; i < VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count; i++) {
                if(VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i] != null 
                    && !string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id)) {
                    tempOrgIds.Add(VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id);
                    Debug.Log("[VfbNewSelectContainerUiController][OnGetUserInfoByAccountIdComplete] org id : " + VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id);
                }
            }
            tempInData.orgIds = tempOrgIds.ToArray();
            tempHelper.RetrieveMultipleOrgMeetingsRequest(
                tempInData,
                OnRetrieveMultipleOrgMeetingsRequestComplete,
                OnRetrieveMultipleOrgMeetingsRequestFailed
            );

            Debug.Log("[VfbNewSelectContainerUiController][OnGetUserInfoByAccountIdComplete][Leave]");
        }

        /// <summary>
        /// Third step: parses the org meetings response, hands it to the business manager, then
        /// fetches the user's buildings to fill the view.
        /// </summary>
        private void OnRetrieveMultipleOrgMeetingsRequestComplete(string inStr) {
            Debug.Log("[VfbNewSelectContainerUiController][OnRetrieveMultipleOrgMeetingsRequestComplete][Enter]");

            bool tempRefreshFailed = false;
            OrgMeetingAndTypeModels tempMeetings = null;
            try {
                tempMeetings = JsonUtility.FromJson<OrgMeetingAndTypeModels>(inStr);
            } catch (Exception tempE) {
                // An exception while parsing logs the raw text and leaves the method at once.
                Debug.LogError("[VfbNewSelectContainerUiController][OnRetrieveMultipleOrgMeetingsRequestComplete][Leave] e : " + tempE.Message + ", raw :  " + inStr);
                tempRefreshFailed = true;
                return;
            }
            if (tempMeetings != null) {
                // Stocked before the buildings are fetched; ShowAllContainers later reads
                // ContainerMeetings from the same manager.
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.StockOrgTypeMeetings(tempMeetings);
            } else {
                Debug.LogError("[VfbNewSelectContainerUiController][OnRetrieveMultipleOrgMeetingsRequestComplete] Unable to parse the string, raw data : " + inStr);
                tempRefreshFailed = true;
            }

            Debug.Log("[VfbNewSelectContainerUiController][OnRetrieveMultipleOrgMeetingsRequestComplete] tempRefreshFailed : " + tempRefreshFailed);
            if (tempRefreshFailed) {
                EventBus.TriggerEvent(new VfbShowGuestDashboardEvent());
                Destroy(this.gameObject);
            } else {
                // Buildings are requested by the user's profile id, not by account id.
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserBuildings(
                    VRMeetingDataManager.instance.UsersData.Me.Profile.Id,
                    (VfbUserBuildingInfos inBuildingInfo) => {
                        Debug.Log("[VfbNewSelectContainerUiController][OnRetrieveMultipleOrgMeetingsRequestComplete] GetUserBuildings complete");

                        // The order matters: ShowAllContainers fills validContainers, which
                        // SelectFirstOrg then reads.
                        ShowAllContainers(inBuildingInfo);
                        SelectFirstOrg();
                        view.ShowLoadingBlocker(false);
                    }, (inErr) => {
                        Debug.LogError("[VfbNewSelectContainerUiController][OnRetrieveMultipleOrgMeetingsRequestComplete] GetUserBuildings failed");
                        view.ShowLoadingBlocker(false);
                        EventBus.TriggerEvent(new VfbShowGuestDashboardEvent());
                        Destroy(this.gameObject);
                    }
                );
            }

            Debug.Log("[VfbNewSelectContainerUiController][OnRetrieveMultipleOrgMeetingsRequestComplete][Leave]");
        }

        /// <summary>
        /// A failed meetings request ends the refresh the same way as a guest user.
        /// </summary>
        private void OnRetrieveMultipleOrgMeetingsRequestFailed(string inErr) {
            Debug.LogError("[VfbNewSelectContainerUiController][OnRetrieveMultipleOrgMeetingsRequestFailed] inErr : " + inErr);
            // Show dashboard
            EventBus.TriggerEvent(new VfbShowGuestDashboardEvent());
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Unlike the other failures, this only hides the blocker and keeps the picker open.
        /// </summary>
        private void OnGetUserInfoByAccountIdFailed(ErrorResponse inErr) {
            Debug.LogError("[VfbNewSelectContainerUiController][OnGetUserInfoByAccountIdFailed][Enter] Err : " + inErr.Msg);
            view.ShowLoadingBlocker(false);
            Debug.Log("[VfbNewSelectContainerUiController][OnGetUserInfoByAccountIdFailed][Leave]");
        }
    }
}
