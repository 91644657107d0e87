/*
 * Builds the list of dynamic meeting spaces the signed-in user may pick, then lets a container
 * drop-down narrow which ones are visible. GenerateSpaceItems clears the old items and asks the
 * OMC manager for the user's buildings. OnGetUserBuildingsComplete then requests each building's
 * spaces, storing them by space id, and starts a coroutine. That coroutine waits until every space
 * request has answered or five seconds pass. It then creates one item per dynamic meeting of the
 * user's org whose container is one of those buildings, marks repeated container and scene pairs,
 * fills the container drop-down, shows only the selected container's items and invokes the
 * caller's callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbChooseDynamicSpaceUiView : MonoBehaviour
    {
        // Private Instances //

        [SerializeField]
        private VfbDropDownItemListControllerForContainer dropDownListForContainer;
        /// <summary>
        /// Used only to switch every item's toggle off when SelectTargetSpace receives null.
        /// </summary>
        [SerializeField]
        private ToggleGroup toggleGroup;
        /// <summary>
        /// Parent under which each cloned space item is placed.
        /// </summary>
        [SerializeField]
        private Transform itemsRoot;
        /// <summary>
        /// Cloned once per shown meeting; each clone is set active explicitly, so its active state
        /// does not follow the template's.
        /// </summary>
        [SerializeField]
        private VfbSingleSpaceItemController spaceItemTemplate;
        /// <summary>
        /// Shown when a generation pass produced no items or when the buildings request failed.
        /// </summary>
        [SerializeField]
        private GameObject noItemsWarningGo;
        /// <summary>
        /// May be left unassigned, because SetNextBtnEnable checks it for null.
        /// </summary>
        [SerializeField]
        private InteractButton nextBtn;

        /// <summary>
        /// Turned off while the container drop-down menu is open and back on when
        /// HideDropDownListMenuForContainer closes it.
        /// </summary>
        [SerializeField]
        private Collider scrollDynamicSpaceItemsCollider;

        /// <summary>
        /// Every item created by the last generation pass. ClearSpaceItems destroys them all and
        /// empties the list.
        /// </summary>
        private List<VfbSingleSpaceItemController> spaceItems = new List<VfbSingleSpaceItemController>();

        /// <summary>
        /// Last building list seen by the coroutine while visiting an own-org meeting. It is passed
        /// to the drop-down, which uses it to filter and rename containers.
        /// </summary>
        private VfbUserBuildingInfos vfbUserBuildings;

        /// <summary>
        /// Time window handed to each item through SetMeetingSpaceData.
        /// </summary>
        private DateTime startTime;
        private DateTime endTime;

        /// <summary>
        /// Set by GenerateSpaceItems and cleared right after it is invoked on success or failure,
        /// so it runs at most once per request.
        /// </summary>
        private CallbackDefs.VoidDelegate getUserBuildingsCb;
        /// <summary>
        /// Custom scene filter set by FilterRoomItem; empty means no filter. The coroutine resets
        /// it to empty at its end, so a filter affects only the next pass.
        /// </summary>
        private string filterRoom = "";

        private void OnDestroy()
        {
            if (null != waitSpaceInfoThenGenerateSpaceItemsCoroutine)
            {
                StopCoroutine(waitSpaceInfoThenGenerateSpaceItemsCoroutine);
                waitSpaceInfoThenGenerateSpaceItemsCoroutine = null;
            }
        }

        /// <summary>
        /// Space info keyed by space_id, filled as each building's space request returns. A later
        /// entry with the same id replaces the earlier one. Meetings look up their concurrent user
        /// count here by roomToken.
        /// </summary>
        private Dictionary<string, _VfbSpaceInfo> omcSpaceInfoList = new Dictionary<string, _VfbSpaceInfo>();

        /// <summary>
        /// Only stores the filter. It takes effect when the coroutine next runs, so it must be set
        /// before that point.
        /// </summary>
        public void FilterRoomItem(string customScene)
        {
            Debug.Log($"[VfbChooseDynamicSpaceUiView][FilterRoomItem]: {customScene}");
            filterRoom = customScene;
        }
        

        // Public Method //
        public void GenerateSpaceItems(DateTime inStartTime, DateTime inEndTime, CallbackDefs.VoidDelegate inCb)
        {
            // Old items are destroyed before the buildings request is sent, so the list stays
            // empty until results arrive.
            Debug.Log("[VfbChooseDynamicSpaceUiView][GenerateSpaceItems][Enter]");
            startTime = inStartTime;
            endTime = inEndTime;
            getUserBuildingsCb = inCb;
            ClearSpaceItems();

            // Keyed by the current user's profile id. Success goes to OnGetUserBuildingsComplete
            // and failure goes to OnGetUserBuildingsFailed.
            CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserBuildings(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, OnGetUserBuildingsComplete, OnGetUserBuildingsFailed);

            Debug.Log("[VfbChooseDynamicSpaceUiView][GenerateSpaceItems][Leave]");
        }

        private void OnGetUserBuildingsComplete(VfbUserBuildingInfos inVfbUserBuildingInfos)
        {
            Debug.Log("[VfbChooseDynamicSpaceUiView][OnGetUserBuildingsComplete][Enter]");

            // With null buildings no space requests go out, but the coroutine below still runs. No
            // meeting can match a building, so it creates no items and the warning shows.
            if (null != inVfbUserBuildingInfos && null != inVfbUserBuildingInfos.buildings)
            {
                omcSpaceInfoList.Clear();

                // Counts outstanding space requests; each success or failure callback subtracts
                // one. Example: 3 buildings start it at 3, and it reaches 0 after three replies of
                // either kind, which releases the coroutine's wait.
                buildingCount = inVfbUserBuildingInfos.buildings.Count;
                for (int j = 0; j < inVfbUserBuildingInfos.buildings.Count; j++)
                {
                    CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingSpaces(inVfbUserBuildingInfos.buildings[j].building_id, (VfbBuildingSpaces inData) =>
                    {
                        buildingCount -= 1;
                        if (null != inData && null != inData.spaceList)
                        {
                            for (int t = 0; t < inData.spaceList.Count; t++)
                            {
                                // Remove then Add keeps the latest data when two buildings report
                                // the same space_id; Add alone would throw on a duplicate key.
                                if (omcSpaceInfoList.ContainsKey(inData.spaceList[t].space_id))
                                {
                                    omcSpaceInfoList.Remove(inData.spaceList[t].space_id);
                                }
                                omcSpaceInfoList.Add(inData.spaceList[t].space_id, inData.spaceList[t]);
                            }
                        }
                    }, (ErrorResponse inErr) =>
                    {
                        // Failures also decrement, so a failed building does not hold the wait
                        // until the timeout.
                        buildingCount -= 1;
                        Debug.LogError($"[VfbChooseDynamicSpaceUiView][OnGetUserBuildingsComplete] GetBuildingSpaces failed : {inErr.Msg}");
                    }, false);
                }
            }

            // Restarting drops any wait still pending from an earlier response, so only the newest
            // building list produces items.
            if (null != waitSpaceInfoThenGenerateSpaceItemsCoroutine)
            {
                StopCoroutine(waitSpaceInfoThenGenerateSpaceItemsCoroutine);
                waitSpaceInfoThenGenerateSpaceItemsCoroutine = null;
            }
            waitSpaceInfoThenGenerateSpaceItemsCoroutine = StartCoroutine(WaitSpaceInfoThenGenerateSpaceItems(inVfbUserBuildingInfos));
            
            Debug.Log("[VfbChooseDynamicSpaceUiView][OnGetUserBuildingsComplete][Leave]");
        }

        private int buildingCount = 0;
        private Coroutine waitSpaceInfoThenGenerateSpaceItemsCoroutine = null;
        /// <summary>
        /// Polls once per frame and proceeds when all space requests have answered or after 5
        /// seconds of summed frame time, whichever comes first. Replies arriving later still update
        /// omcSpaceInfoList, but items built before them already hold a count of 0.
        /// </summary>
        private IEnumerator WaitSpaceInfoThenGenerateSpaceItems(VfbUserBuildingInfos inVfbUserBuildingInfos)
        {
            float timer = 0;
            while (buildingCount > 0 && timer < 5f)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // Container id, then custom scene, then the number of shown meetings using that pair;
            // items whose pair occurs more than once get version info shown.
            Dictionary<string, Dictionary<string, int>> roomVersionCountMap = new Dictionary<string, Dictionary<string, int>>();

            foreach (KeyValuePair<string, OrgMeetingAndTypeModel> pair in CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.DynamicMeetings)
            {
                // Only meetings with a non-empty orgId equal to the user's own org are considered.
                if (null != pair.Value && !string.IsNullOrEmpty(pair.Value.orgId) && pair.Value.orgId == VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId)
                {
                    OrgMeetingAndTypeModel tempData = pair.Value;

                    bool shouldShowItem = false;

                    if (null != inVfbUserBuildingInfos && null != inVfbUserBuildingInfos.buildings)
                    {
                        // Assigned only when at least one own-org meeting is visited. With none,
                        // the drop-down later receives the list kept from an earlier pass.
                        vfbUserBuildings = inVfbUserBuildingInfos;
                        for (int i = 0; i < inVfbUserBuildingInfos.buildings.Count; i++)
                        {
                            Debug.Log($"[VfbChooseDynamicSpaceUiView][OnGetUserBuildingsComplete] User has meeting room, token : {inVfbUserBuildingInfos.buildings[i].building_id}, name : {inVfbUserBuildingInfos.buildings[i].name}");

                            if (tempData.belongToContainer == inVfbUserBuildingInfos.buildings[i].building_id)
                            {
                                Debug.Log($"[VfbChooseDynamicSpaceUiView][OnGetUserBuildingsComplete] This dynamic space is belong to the contaier which self is a member, token : {tempData.roomToken}");

                                // With a filter set, a meeting in a matching building shows only
                                // if its customScene equals the filter, and the search stops at
                                // that first matching building. Example: with filter "A", a
                                // meeting whose scene is "B" in a member building stays hidden.
                                if(!string.IsNullOrEmpty(filterRoom))
                                {
                                    if (tempData.customScene == filterRoom)
                                    {
                                        shouldShowItem = true;
                                    }

                                    break;
                                }

                                // Without a filter, belonging to any of the user's buildings is
                                // enough.
                                shouldShowItem = true;
                                break;
                            }
                        }
                    }

                    if (shouldShowItem)
                    {
                        GameObject tempItemGo = Instantiate(spaceItemTemplate.gameObject, itemsRoot);
                        if (null != tempItemGo)
                        {
                            // Resets the local transform so the clone starts at the root's origin
                            // with unit scale and no rotation.
                            tempItemGo.transform.localPosition = Vector3.zero;
                            tempItemGo.transform.localRotation = Quaternion.identity;
                            tempItemGo.transform.localScale = Vector3.one;
                            tempItemGo.SetActive(true);
                            VfbSingleSpaceItemController tempController = tempItemGo.GetComponent<VfbSingleSpaceItemController>();
                            if (null != tempController)
                            {
                                // Concurrent user count from the OMC space whose space_id equals
                                // this meeting's roomToken. It is 0 if that space was not reported
                                // or its request had not answered before the wait ended.
                                int ccu = 0;
                                if (omcSpaceInfoList.ContainsKey(tempData.roomToken))
                                {
                                    ccu = omcSpaceInfoList[tempData.roomToken].photon_ccu;
                                }
                                tempController.SetMeetingSpaceData(tempData, startTime, endTime, ccu);
                                {
                                    tempController.SetParentUiView(this);
                                    spaceItems.Add(tempController);

                                    //看下 A 點有沒有 B token
                                    if (roomVersionCountMap.ContainsKey(tempData.belongToContainer))
                                    {
                                        //看下 B token 有沒有 customScene
                                        if(!string.IsNullOrEmpty(tempData.customScene))
                                        {
                                            if (roomVersionCountMap[tempData.belongToContainer].ContainsKey(tempData.customScene))
                                            {

                                                // Example: two shown meetings in container C with
                                                // scene S leave C then S at 2, which turns version
                                                // info on for both.
                                                roomVersionCountMap[tempData.belongToContainer][tempData.customScene] += 1;
                                            }
                                            else
                                            {
                                                roomVersionCountMap[tempData.belongToContainer].Add(tempData.customScene, 1);
                                            }
                                        }
                                        
                                    }
                                    else
                                    {
                                        // First meeting of a container starts its map, counting
                                        // its scene as 1 if it has one. Meetings with an empty
                                        // scene are never counted, so they never show version
                                        // info.
                                        Dictionary<string, int> temp = new Dictionary<string, int>();
                                        if (!string.IsNullOrEmpty(tempData.customScene))
                                        {
                                            temp.Add(tempData.customScene, 1);
                                        }
                                        roomVersionCountMap.Add(tempData.belongToContainer, temp);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.Log($"[VfbChooseDynamicSpaceUiView][OnGetUserBuildingsComplete] Self user is not a member of container which has the dynamic room : {tempData.roomToken}");
                    }
                }
            }

            // The warning is visible exactly when this pass produced no items.
            noItemsWarningGo.SetActive(spaceItems.Count <= 0);

            // Container ids of the shown items are collected in first-seen order without
            // duplicates, alongside a parallel list of display names. A missing org meeting record
            // gives an empty name, so both arrays keep the same length, which GenerateListItems
            // checks.
            var orgMeetingTokens = new List<string>();
            var orgMeetingNames = new List<string>();
            for (int i = 0; i < spaceItems.Count; i++)
            {
                if (!string.IsNullOrEmpty(spaceItems[i].Data.orgId) && spaceItems[i].Data.orgId == VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId)
                {
                    if (!orgMeetingTokens.Contains(spaceItems[i].Data.belongToContainer))
                    {
                        orgMeetingTokens.Add(spaceItems[i].Data.belongToContainer);
                        OrgMeetingAndTypeModel model = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(spaceItems[i].Data.belongToContainer);
                        if (null != model)
                        {
                            orgMeetingNames.Add(model.name);
                        }
                        else
                        {
                            orgMeetingNames.Add("");
                        }
                    }
                }
            }

            for (int i = 0; i < spaceItems.Count; i++)
            {
                // Resets first, then turns info on only where the container and scene pair counts
                // above 1. Items with a null scene stay off.
                spaceItems[i].ShowVersionInfo(false);
                //A點有B Token
                if (roomVersionCountMap.ContainsKey(spaceItems[i].Data.belongToContainer))
                {
                    //B Token有customScene
                    if (null != spaceItems[i].Data.customScene && roomVersionCountMap[spaceItems[i].Data.belongToContainer].ContainsKey(spaceItems[i].Data.customScene))
                    {
                        if (roomVersionCountMap[spaceItems[i].Data.belongToContainer][spaceItems[i].Data.customScene] > 1)
                        {
                            spaceItems[i].ShowVersionInfo(true);
                        }
                    }
                }
            }

            // Order matters. Tokens must be set before SetupInitData picks a selection, and the
            // selected token then decides which items stay visible.
            dropDownListForContainer.SetContainerTokensAndNames(orgMeetingTokens.ToArray(), orgMeetingNames.ToArray(), vfbUserBuildings);
            dropDownListForContainer.SetupInitData();
            ShowItemsWhichBelongToContainer(dropDownListForContainer.SelectedContainerToken);

            if (null != getUserBuildingsCb)
            {
                getUserBuildingsCb.Invoke();
                getUserBuildingsCb = null;
            }

            // The filter applies to one pass only.
            filterRoom = "";
        }

        private void OnGetUserBuildingsFailed(ErrorResponse errorRes)
        {
            // The list was already emptied by GenerateSpaceItems, so only the warning shows; the
            // callback still fires once.
            Debug.LogError($"[VfbChooseDynamicSpaceUiView][OnGetUserBuildingsFailed] {errorRes.Msg}");
            noItemsWarningGo.SetActive(true);
            if (null != getUserBuildingsCb)
            {
                getUserBuildingsCb.Invoke();
                getUserBuildingsCb = null;
            }
        }

        public void ClearSpaceItems()
        {
            for (int i = 0; i < spaceItems.Count; i++)
            {
                // Unity defers the actual destruction to the end of the frame, but the list is
                // emptied at once, so later calls see no items.
                GameObject.Destroy(spaceItems[i].gameObject);
            }
            spaceItems.Clear();
        }

        /// <summary>
        /// Reaches only the items that exist now. Items created by a later generation pass need
        /// this registration again.
        /// </summary>
        public void RegisterClickSpaceItemCb(CallbackDefs.ObjDelegate inCb)
        {
            for (int i = 0; i < spaceItems.Count; i++)
            {
                spaceItems[i].RegisterClickSpaceItemCb(inCb);
            }
        }

        public void SelectTargetSpace(OrgMeetingAndTypeModel inTarget)
        {
            Debug.Log("[VfbChooseDynamicSpaceUiView][SelectTargetSpace][Enter]");
            // Null turns every toggle off. Otherwise the first item whose roomToken matches is
            // turned on, and no match leaves the toggles unchanged.
            if (null == inTarget)
            {
                Debug.Log("[VfbChooseDynamicSpaceUiView][SelectTargetSpace] inTarget is null, set all toggle off");
                toggleGroup.SetAllTogglesOff();
            }
            else
            {
                for (int i = 0; i < spaceItems.Count; i++)
                {
                    if (null != spaceItems[i].Data && spaceItems[i].Data.roomToken == inTarget.roomToken)
                    {
                        Debug.Log($"[VfbChooseDynamicSpaceUiView][SelectTargetSpace] select : {inTarget.name}");
                        spaceItems[i].SetToggleOn();
                        break;
                    }
                }
            }
            Debug.Log("[VfbChooseDynamicSpaceUiView][SelectTargetSpace][Leave]");
        }

        public void ShowItemsWhichBelongToContainer(string inContainerToken)
        {
            for (int i = 0; i < spaceItems.Count; i++)
            {
                // Exact string match, so an empty or unknown token hides every item.
                if (spaceItems[i].Data.belongToContainer == inContainerToken)
                {
                    spaceItems[i].gameObject.SetActive(true);
                }
                else
                {
                    spaceItems[i].gameObject.SetActive(false);
                }
            }
        }

        public void ShowAllItems()
        {
            for (int i = 0; i < spaceItems.Count; i++)
            {
                spaceItems[i].gameObject.SetActive(true);
            }
        }

        public void SetNextBtnEnable(bool inEnable)
        {
            Debug.Log($"[VfbChooseDynamicSpaceUiView][SetNextBtnEnable] inEnable : {inEnable}");
            // A missing button is skipped silently.
            if (null != nextBtn)
            {
                nextBtn.SetBtnEnable(inEnable);
            }
        }

        public void ShowDropDownListMenuForContainer()
        {
            // Rebuilds the container list from the current items each time the menu opens, using
            // the same dedupe rule as the coroutine. It then spawns the entries, shows the menu
            // and disables the scroll collider until the menu is hidden.
            Debug.Log("[VfbChooseDynamicSpaceUiView][ShowDropDownListMenuForContainer][Enter]");

            var orgMeetingTokens = new List<string>();
            var orgMeetingNames = new List<string>();

            for (int i = 0; i < spaceItems.Count; i++)
            {
                if (!string.IsNullOrEmpty(spaceItems[i].Data.orgId) && spaceItems[i].Data.orgId == VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId)
                {
                    if (!orgMeetingTokens.Contains(spaceItems[i].Data.belongToContainer))
                    {
                        orgMeetingTokens.Add(spaceItems[i].Data.belongToContainer);
                        OrgMeetingAndTypeModel model = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(spaceItems[i].Data.belongToContainer);
                        if (null != model)
                        {
                            orgMeetingNames.Add(model.name);
                        }
                        else
                        {
                            orgMeetingNames.Add("");
                        }
                    }
                }
            }

            // Clearing first keeps a reopen from adding a second copy of each entry.
            dropDownListForContainer.ClearDropDownList();
            dropDownListForContainer.SetContainerTokensAndNames(orgMeetingTokens.ToArray(), orgMeetingNames.ToArray(), vfbUserBuildings);
            dropDownListForContainer.GenerateListItems();
            dropDownListForContainer.ShowDropDownMenu();
            scrollDynamicSpaceItemsCollider.enabled = false;
            Debug.Log("[VfbChooseDynamicSpaceUiView][ShowDropDownListMenuForContainer][Leave]");
        }

        public void RegisterSelectContainerCb(CallbackDefs.ObjDelegate inCb)
        {
            // Reaches only drop-down entries that exist now, so it must be called after
            // ShowDropDownListMenuForContainer has generated them.
            dropDownListForContainer.RegisterDropDownItemsClickCb(inCb);
        }

        public bool IsDropDownListMenuForContainerShowing()
        {
            return dropDownListForContainer.IsMenuShowing();
        }

        public void HideDropDownListMenuForContainer()
        {
            // Closing also destroys the entries, so their click callbacks must be registered again
            // after the next open.
            dropDownListForContainer.CloseDropDownMenu();
            scrollDynamicSpaceItemsCollider.enabled = true;
        }

        public void SetSelectedContainerText(string inStr)
        {
            dropDownListForContainer.SetText(inStr);
        }

        public void SetOtherItemToggleOff(GameObject inExceptGo)
        {
            for (int i = 0; i < spaceItems.Count; i++)
            {
                // Compares instance ids, so only the item whose own GameObject is inExceptGo keeps
                // its toggle; passing a child object turns every item off.
                if (spaceItems[i].gameObject.GetInstanceID() != inExceptGo.GetInstanceID())
                {
                    spaceItems[i].SetToggleOff();
                }
            }
        }
    }
}
