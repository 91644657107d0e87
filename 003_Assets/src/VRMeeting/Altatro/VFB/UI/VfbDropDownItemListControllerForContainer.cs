/*
 * Holds the choices for the space list's container drop-down as two parallel arrays of tokens and
 * names. SetContainerTokensAndNames stores them. When given the user's buildings, it keeps only
 * tokens that are building ids and takes their names from the buildings. SetupInitData then picks
 * the selected token from the session's current room, and GenerateListItems spawns one entry per
 * token. Callers read SelectedContainerToken to decide which space items to show.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Altatro.VFB.UI
{
    [Serializable]
    public class OrgMeetingTokenAndName
    {
        /// <summary>
        /// Data handed to each drop-down entry through SetData.
        /// </summary>
        public string token;
        public string name;
    }

    public class VfbDropDownItemListControllerForContainer : VfbDropDownItemListController
    {
        /// <summary>
        /// Parallel arrays in which tokens[i] pairs with names[i]; both stay null until
        /// SetContainerTokensAndNames is called.
        /// </summary>
        private string[] tokens;
        private string[] names;

        /// <summary>
        /// Empty until SetupInitData runs, and it stays empty when there are no tokens.
        /// </summary>
        private string selectedContainerToken = "";
        public string SelectedContainerToken
        {
            get { return selectedContainerToken; }
            set { selectedContainerToken = value; }
        }

        public void SetupInitData()
        {
            // Looks up the org meeting for the session's current room token. A container room
            // selects itself if listed. A persistent or dynamic room selects its parent container
            // if listed. Any other type takes the first entry, and an unlisted room also falls
            // back to entry 0.
            Debug.Log("[VfbDropDownItemListControllerForContainer][SetupInitData][Enter]");
            string realName = "";
            string realToken = "";
            // With no tokens, or no record for the current room, the label and the selected token
            // are both set empty.
            if (null != tokens && tokens.Length > 0)
            {
                OrgMeetingAndTypeModel currentData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
                if (null != currentData)
                {
                    if (currentData.orgMeetingType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
                    {
                        Debug.Log("[VfbDropDownItemListControllerForContainer][SetupInitData] User current meeting room is container");
                        int index = -1;
                        if (IsTokenInTokens(currentData.roomToken, out index))
                        {
                            Debug.Log("[VfbDropDownItemListControllerForContainer][SetupInitData] User current meeting room is container, and it's in 'tokens'");
                            realName = names[index];
                            realToken = tokens[index];
                        }
                        else
                        {
                            Debug.Log("[VfbDropDownItemListControllerForContainer][SetupInitData] User current meeting room is container, but not in 'tokens', should be guest?");
                            realName = names[0];
                            realToken = tokens[0];
                        }
                    }
                    else if (currentData.orgMeetingType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT
                        || currentData.orgMeetingType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
                    {
                        Debug.Log($"[VfbDropDownItemListControllerForContainer][SetupInitData] belong to room : {currentData.belongToContainer}");
                        OrgMeetingAndTypeModel tempBelongToContainerOrgMeetingData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(currentData.belongToContainer);
                        int index = -1;
                        if (null != tempBelongToContainerOrgMeetingData)
                        {
                            if (IsTokenInTokens(tempBelongToContainerOrgMeetingData.roomToken, out index))
                            {
                                realName = names[index];
                                realToken = tokens[index];
                            }
                            else
                            {
                                Debug.Log("[VfbDropDownItemListControllerForContainer][SetupInitData] Not in tokens");
                                realName = names[0];
                                realToken = tokens[0];
                            }
                        }
                        else
                        {
                            // In this branch the label and token stay empty even though tokens
                            // exist.
                            Debug.LogError("[VfbDropDownItemListControllerForContainer][SetupInitData] tempBelongToContainerOrgMeetingData is null");
                        }
                    }
                    else
                    {
                        Debug.Log("[VfbDropDownItemListControllerForContainer][SetupInitData] Not org meeting");
                        realName = names[0];
                        realToken = tokens[0];
                    }
                }
            }
            selectedItemText.text = realName;
            selectedContainerToken = realToken;
            Debug.Log("[VfbDropDownItemListControllerForContainer][SetupInitData][Leave]");
        }

        public void SetContainerTokensAndNames(string[] inTokens, string[] inNames, VfbUserBuildingInfos inUserBuildingInfos)
        {
            Debug.Log("[VfbDropDownItemListControllerForContainer][SetContainerTokensAndNames][Enter]");
            tokens = inTokens;
            names = inNames;
            // Filtering keeps the order of inTokens and drops tokens that match no building id.
            // Example: tokens X and Y with a single building Y leave only Y, named as that
            // building, replacing the names passed in. With null building info, the arrays are
            // kept as given.
            if (null != inUserBuildingInfos)
            {
                List<string> tempTokens = new List<string>();
                List<string> tempNames = new List<string>();
                for (int i = 0; i < tokens.Length; i++)
                {
                    for (int j = 0; j < inUserBuildingInfos.buildings.Count; j++)
                    {
                        Debug.Log($"[VfbDropDownItemListControllerForContainer][SetContainerTokensAndNames] omc building name : {inUserBuildingInfos.buildings[j].name}");
                        if (inUserBuildingInfos.buildings[j].building_id == tokens[i])
                        {
                            Debug.Log($"[VfbDropDownItemListControllerForContainer][SetContainerTokensAndNames] omc building token matched : {inUserBuildingInfos.buildings[j].building_id}");
                            tempNames.Add(inUserBuildingInfos.buildings[j].name);
                            tempTokens.Add(inUserBuildingInfos.buildings[j].building_id);
                            // Stops at the first building with that id, so each token in inTokens
                            // adds at most one entry.
                            break;
                        }
                    }
                }
                names = tempNames.ToArray();
                tokens = tempTokens.ToArray();
            }
            Debug.Log("[VfbDropDownItemListControllerForContainer][SetContainerTokensAndNames][Leave]");
        }

        public bool IsMenuShowing()
        {
            return dropDownMenuGo.activeSelf;
        }

        // Override //
        public override void GenerateListItems()
        {
            Debug.Log("[VfbDropDownItemListControllerForContainer][GenerateListItems][Enter]");
            // A length mismatch spawns nothing and only logs an error.
            if (tokens.Length == names.Length)
            {
                for (int i = 0; i < tokens.Length; i++)
                {
                    GameObject tempItemGo = Instantiate(dropDownItemTemplete.gameObject, dropDownItemsRoot.transform);
                    if (null != tempItemGo)
                    {
                        tempItemGo.transform.localPosition = Vector3.zero;
                        tempItemGo.transform.localRotation = Quaternion.identity;
                        tempItemGo.transform.localScale = Vector3.one;
                        VfbDropDownItemView tempController = tempItemGo.GetComponent<VfbDropDownItemView>();
                        if (null != tempController)
                        {
                            OrgMeetingTokenAndName tempItem = new OrgMeetingTokenAndName();
                            tempItem.token = tokens[i];
                            tempItem.name = names[i];
                            tempController.SetText(names[i]);
                            tempController.SetData(tempItem);
                            // The clone is activated only after its text and data are set, and it
                            // is tracked so ClearDropDownList can destroy it later.
                            tempController.gameObject.SetActive(true);
                            dropDownListItems.Add(tempController);
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("[VfbDropDownItemListControllerForContainer][GenerateListItems] The tokens and name length are not the same");
            }
            Debug.Log("[VfbDropDownItemListControllerForContainer][GenerateListItems][Leave]");
        }

        public void ShowDropDownMenu()
        {
            Debug.Log("[VfbDropDownItemListControllerForContainer][ShowDropDownMenu][Enter]");
            if (null != dropDownMenuGo && !dropDownMenuGo.activeSelf)
            {
                dropDownMenuGo.SetActive(true);
            }
            Debug.Log("[VfbDropDownItemListControllerForContainer][ShowDropDownMenu][Leave]");
        }

        /// <summary>
        /// Linear search that returns the index of the first equal token, or -1 with false when
        /// there is none.
        /// </summary>
        private bool IsTokenInTokens(string inToken, out int outIndex)
        {
            for (int i = 0; i < tokens.Length; i++)
            {
                if(inToken == tokens[i])
                {
                    outIndex = i;
                    return true;
                }
            }
            outIndex = -1;
            return false;
        }
    }
}
