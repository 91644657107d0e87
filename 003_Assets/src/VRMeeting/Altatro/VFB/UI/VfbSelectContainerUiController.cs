using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Data;

namespace VRMeeting.Altatro.VFB.UI {
    // Lists the containers (buildings) of the user's orgs; a click takes the user to the container.
    public class VfbSelectContainerUiController : VfbSelectUiController {
        [SerializeField]
        private GameObject backBtn;

        private VfbUserInfo cachedUserInfo;

        private void OnEnable() {
            // Listeners learn when this panel becomes visible or hidden through enable and
            // disable.
            EventBus.TriggerEvent(new VfbSelectContainerUiVisibleEvent(gameObject, true));
        }

        private void OnDisable() {
            EventBus.TriggerEvent(new VfbSelectContainerUiVisibleEvent(gameObject, false));
        }

        public void SetUserInfo(VfbUserInfo inUserInfo) {
            Debug.Log("[VfbSelectContainerUiController][SetUserInfo]");
            // Cached before the view check, so OnBackBtnClick and IsUserInOrg still have the user
            // when there is no view.
            cachedUserInfo = inUserInfo;
            if (null == view) {
                return;
            }
            List<OrgMeetingAndTypeModel> tempContainers = new List<OrgMeetingAndTypeModel>();
            // Only containers of orgs the user belongs to are kept. With no user or no org list,
            // IsUserInOrg is false for all, so no items are made. The order follows
            // ContainerMeetings.Values.
            foreach (OrgMeetingAndTypeModel tempMeeting in ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ContainerMeetings.Values) {
                if (null != tempMeeting && IsUserInOrg(tempMeeting.orgId)) {
                    tempContainers.Add(tempMeeting);
                }
            }
            view.GenerateItems(tempContainers.Count);
            // Item i is bound to tempContainers[i]. This relies on GenerateItems leaving exactly
            // tempContainers.Count items.
            for (int i = 0; i < view.SelectItems.Count; i++) {
                view.SelectItems[i].SetData(tempContainers[i]);
                view.SelectItems[i].RegisterClickCb(OnContainerItemClick);
            }
        }

        public void SetBackBtnEnable(bool inEnable) {
            if (null != backBtn) {
                backBtn.SetActive(inEnable);
            }
        }

        // Called by the back button: back to the org selection.
        public void OnBackBtnClick() {
            // The org selection opens at this panel's position and rotation before this panel
            // closes.
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CreateOrgSelectionUi(cachedUserInfo, transform.position, transform.rotation.eulerAngles);
            Close();
        }

        private bool IsUserInOrg(string inOrgId) {
            if (null == cachedUserInfo || null == cachedUserInfo.org) {
                return false;
            }
            for (int i = 0; i < cachedUserInfo.org.Count; i++) {
                if (null != cachedUserInfo.org[i] && cachedUserInfo.org[i].org_id == inOrgId) {
                    return true;
                }
            }
            return false;
        }

        private void OnContainerItemClick(VfbSingleSelectItemController inItem) {
            OrgMeetingAndTypeModel tempContainer = inItem.GetData() as OrgMeetingAndTypeModel;
            if (null == tempContainer) {
                Debug.LogError("[VfbSelectContainerUiController][OnContainerItemClick] No container data");
                return;
            }
            Debug.Log("[VfbSelectContainerUiController][OnContainerItemClick] container : " + tempContainer.roomToken);
            // The portal carries the room id, token, part code as password and scene key. It opens
            // where this panel stands.
            AltatroSuperAppPortalModel tempPortal = new AltatroSuperAppPortalModel();
            tempPortal.RoomId = tempContainer.roomId;
            tempPortal.RoomToken = tempContainer.roomToken;
            tempPortal.Password = tempContainer.partCode;
            tempPortal.sceneKey = tempContainer.customScene;
            tempPortal.OpenOnPosition = transform.position;
            tempPortal.OpenOnRotation = transform.rotation.eulerAngles;
            EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(tempPortal, null));
            // Closes after the transit event has been raised.
            Close();
        }
    }
}
