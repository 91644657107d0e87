/*
 * Shows the container picker: an org dropdown plus the list of selectable items inherited from the
 * base view. The controller feeds org ids and names into the dropdown and container models into
 * the items. ShowContainersInOrg then switches items on or off so that only the chosen org's
 * containers stay active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using VRMeeting.UI;
using VRMeeting.DGSFLib;
using VRMeeting.Data;
using VRMeeting.Altatro.VRAP;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.Altatro.VFB.Events;
using CommonComponent;

namespace VRMeeting.Altatro.VFB.UI {
    public class VfbNewSelectContainerUiView : VfbSelectUiView {
        [SerializeField]
        private VfbDropDownItemListControllerForOrg dropDownListForOrg;
        /// <summary>
        /// Exposed so the controller can read the dropdown's selected item on confirm.
        /// </summary>
        public VfbDropDownItemListControllerForOrg DropDownListForOrg { get { return dropDownListForOrg; } }

        public void ClearOrgDropDownList() {
            // Only this method checks for a missing dropdown; the other members here use it
            // directly.
            if(null != dropDownListForOrg) {
                dropDownListForOrg.ClearDropDownList();
            }
        }

        /// <summary>
        /// inOrgIds and inOrgNames are parallel arrays, and item generation follows directly after
        /// setting them.
        /// </summary>
        public void SetupOrgDropDownListDataAndGenerateItems(string[] inOrgIds, string[] inOrgNames) {
            Debug.Log("[VfbNewSelectContainerUiView][SetupOrgDropDownListDataAndGenerateItems]");

            dropDownListForOrg.SetOrgIdAndNames(inOrgIds, inOrgNames);
            dropDownListForOrg.GenerateListItems();
        }

        public void RegisterSelectOrgDropDownListItemCb(CallbackDefs.ObjDelegate inCb) {
            dropDownListForOrg.RegisterDropDownItemsClickCb(inCb);
        }

        public void SetOrgDropDownListText(string inText) {
            dropDownListForOrg.SetText(inText);
        }

        public void SetSelectedOrg(string inOrgId) {
            dropDownListForOrg.SelectedOrgId = inOrgId;
        }

        public void SetupContainersDataAndGenerateItems(OrgMeetingAndTypeModel[] inData) {
            Debug.Log("[VfbNewSelectContainerUiView][SetupContainersDataAndGenerateItems]");

            if (inData != null) {
                // Items are generated for the array length, then data is assigned by item index,
                // so the item count must not exceed inData.Length. A null array leaves the
                // existing items as they are.
                GenerateItems(inData.Length);
                for (int i = 0; i < SelectItems.Count; i++) {
                    SelectItems[i].SetData(inData[i]);
                }
            }
        }

        public void RegisterEachContainerItemClickCb(Action<VfbSingleSelectItemController> inCb) {
            for (int i = 0; i < SelectItems.Count; i++) {
                SelectItems[i].RegisterClickCb(inCb);
            }
        }

        public void ShowContainersInOrg(string inOrgId) {
            Debug.Log("[VfbNewSelectContainerUiView][ShowContainersInOrg] inOrgId : " + inOrgId);

            // Items whose data is not a container model, or belongs to another org, are hidden.
            // For example, org A with items from A, B, A leaves the first and third active.
            for (int i = 0; i < selectItems.Count; i++) {
                OrgMeetingAndTypeModel tempData = selectItems[i].GetData() as OrgMeetingAndTypeModel;
                if (tempData != null && tempData.orgId == inOrgId) {
                    selectItems[i].gameObject.SetActive(true);
                } else {
                    selectItems[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
