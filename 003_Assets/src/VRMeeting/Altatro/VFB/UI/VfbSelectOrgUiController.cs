using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Altatro.VFB.UI {
    // Lets the user pick one of the orgs of the account, then opens the container selection of that user.
    public class VfbSelectOrgUiController : VfbSelectUiController {
        private VfbUserInfo cachedUserInfo;
        private string selectedOrgId;

        public string SelectedOrgId { get { return selectedOrgId; } }

        private void OnEnable() {
            // Listeners learn when this panel becomes visible or hidden through enable and
            // disable.
            EventBus.TriggerEvent(new VfbSelectOrgUiVisibleEvent(gameObject, true));
        }

        private void OnDisable() {
            EventBus.TriggerEvent(new VfbSelectOrgUiVisibleEvent(gameObject, false));
        }

        public void SetUserInfo(VfbUserInfo inUserInfo) {
            Debug.Log("[VfbSelectOrgUiController][SetUserInfo]");
            // Cached before the view check, so OnConfirmBtnClick can pass the user on even when
            // there is no view.
            cachedUserInfo = inUserInfo;
            if (null == view) {
                return;
            }
            if (null == inUserInfo || null == inUserInfo.org) {
                // With no user or no org list, old items are cleared instead of being left
                // showing.
                view.ClearItems();
                return;
            }
            view.GenerateItems(inUserInfo.org.Count);
            // Item i is bound to org[i]. This relies on GenerateItems leaving exactly org.Count
            // items.
            for (int i = 0; i < view.SelectItems.Count; i++) {
                view.SelectItems[i].SetData(inUserInfo.org[i]);
                view.SelectItems[i].RegisterClickCb(OnOrgItemClick);
            }
        }

        private void OnOrgItemClick(VfbSingleSelectItemController inItem) {
            VfbOrgInfoBasic tempOrg = inItem.GetData() as VfbOrgInfoBasic;
            if (null == tempOrg) {
                Debug.LogError("[VfbSelectOrgUiController][OnOrgItemClick] No org data");
                return;
            }
            Debug.Log("[VfbSelectOrgUiController][OnOrgItemClick] org : " + tempOrg.org_id);
            selectedOrgId = tempOrg.org_id;
            // Single choice: only the clicked item stays marked as selected.
            for (int i = 0; i < view.SelectItems.Count; i++) {
                view.SelectItems[i].SetSelected(view.SelectItems[i] == inItem);
            }
        }

        // Called by the confirm button.
        public void OnConfirmBtnClick() {
            // Confirm does nothing until an org has been picked. selectedOrgId is not reset by
            // SetUserInfo.
            if (string.IsNullOrEmpty(selectedOrgId)) {
                Debug.LogWarning("[VfbSelectOrgUiController][OnConfirmBtnClick] No org selected");
                return;
            }
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CreateContainerSelectionUi(cachedUserInfo, transform.position, transform.rotation.eulerAngles);
            Close();
        }
    }
}
