/*
 * Drop-down of organizations built from parallel id and name arrays. SetOrgIdAndNames stores the
 * arrays. GenerateListItems destroys previous entries, spawns one entry per id, links each to this
 * controller and shows a check icon only on the entry whose id equals SelectedOrgId.
 * SetAllCheckIcons and GetSelectedItemForOrg both work through those check icons, so the checked
 * entry serves as the current choice.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Altatro.VFB.UI
{
    [Serializable]
    public class OrgIdAndName
    {
        public string orgId;
        public string orgName;
    }

    public class VfbDropDownItemListControllerForOrg : VfbDropDownItemListController
    {
        /// <summary>
        /// Parallel arrays in which orgIds[i] pairs with orgNames[i]. They are null until
        /// SetOrgIdAndNames is called.
        /// </summary>
        private string[] orgIds;
        private string[] orgNames;

        /// <summary>
        /// Compared against each id during generation; an id not in the list leaves every entry
        /// unchecked.
        /// </summary>
        private string selectedOrgId = "";
        public string SelectedOrgId
        {
            get { return selectedOrgId; }
            set { selectedOrgId = value; }
        }

        public void SetOrgIdAndNames(string[] inOrgIds, string[] inOrgNames)
        {
            Debug.Log("[VfbDropDownItemListControllerForOrg][SetOrgIdAndNames][Enter]");
            orgIds = inOrgIds;
            orgNames = inOrgNames;
            Debug.Log("[VfbDropDownItemListControllerForOrg][SetOrgIdAndNames][Leave]");
        }



        public override void GenerateListItems()
        {
            Debug.Log("[VfbDropDownItemListControllerForOrg][GenerateListItems][Enter]");
            // Regeneration clears old entries itself, so repeated calls do not stack duplicate
            // entries.
            if (dropDownListItems.Count > 0)
            {
                for (int i = 0; i < dropDownListItems.Count; i++)
                {
                    Destroy(dropDownListItems[i].gameObject);
                }
                dropDownListItems.Clear();
            }

            // A length mismatch spawns nothing and only logs an error.
            if (orgIds.Length == orgNames.Length)
            {
                for (int i = 0; i < orgIds.Length; i++)
                {
                    GameObject tempItemGo = Instantiate(dropDownItemTemplete.gameObject, dropDownItemsRoot.transform);
                    if (null != tempItemGo)
                    {
                        tempItemGo.transform.localPosition = Vector3.zero;
                        tempItemGo.transform.localRotation = Quaternion.identity;
                        tempItemGo.transform.localScale = Vector3.one;
                        VfbDropDownItemViewForOrg tempController = tempItemGo.GetComponent<VfbDropDownItemViewForOrg>();
                        if (null != tempController)
                        {
                            OrgIdAndName tempItem = new OrgIdAndName();
                            tempItem.orgId = orgIds[i];
                            tempItem.orgName = orgNames[i];
                            tempController.SetText(orgNames[i]);
                            tempController.SetData(tempItem);
                            tempController.SetParentController(this);
                            tempController.gameObject.SetActive(true);
                            dropDownListItems.Add(tempController);

                            // Example: a SelectedOrgId equal to orgIds[1] checks only the second
                            // entry.
                            tempController.SetCheckIconShow(tempItem.orgId == selectedOrgId);
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("[VfbDropDownItemListControllerForOrg][GenerateListItems] The orgId and orgName length are not the same");
            }
            Debug.Log("[VfbDropDownItemListControllerForOrg][GenerateListItems][Leave]");
        }

        /// <summary>
        /// Entries that are not VfbDropDownItemViewForOrg fail the as-cast and are skipped.
        /// </summary>
        public void SetAllCheckIcons(bool inShow)
        {
            if (null != dropDownListItems)
            {
                for (int i = 0; i < dropDownListItems.Count; i++)
                {
                    if(null != dropDownListItems[i])
                    {
                        VfbDropDownItemViewForOrg tempItem = dropDownListItems[i] as VfbDropDownItemViewForOrg;
                        if(null != tempItem)
                        {
                            tempItem.SetCheckIconShow(inShow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first checked entry in list order, or null when none is checked.
        /// </summary>
        public VfbDropDownItemViewForOrg GetSelectedItemForOrg()
        {
            if (null != dropDownListItems)
            {
                for (int i = 0; i < dropDownListItems.Count; i++)
                {
                    if (null != dropDownListItems[i])
                    {
                        VfbDropDownItemViewForOrg tempItem = dropDownListItems[i] as VfbDropDownItemViewForOrg;
                        if (null != tempItem)
                        {
                            if(tempItem.GetCheckIconShow())
                            {
                                return tempItem;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
