/*
 * Builds a checkable list of the local user's organizations and runs the select-organization
 * dialog over it. SetupOrgItem must run before Open, because Open only marks items that already
 * exist. Initialize stores the callback that both Confirm and Cancel report to. Clicking an item
 * moves the single selection and enables Confirm; Confirm reports the selected org id, and Cancel
 * reports an empty string. Scrolling schedules a delayed pass that enables only the items inside
 * the viewport, and Close cancels any pass still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.SyncUiObj;
using VRMeeting.Users;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.HostControl.UI;

namespace VRMeeting.UsersProfile.UI
{
    /// <summary>
    /// Control Select Org Dialog UI.
    /// </summary>
    public class SelectOrgDialogCtrl : MonoBehaviour
    {
        [SerializeField] private SelectOrgDialogView view;
        [SerializeField] private GameObject orgItemPrefab;
        /// <summary>
        /// Decides which scrolled items count as visible in DelayUpdateItemVisible.
        /// </summary>
        [SerializeField] private PDSUGUIViewportHelper viewportHelper;

        private static readonly string TAG = nameof(SelectOrgDialogCtrl);

        /// <summary>
        /// Holds one controller per instantiated item, in the same order as the user's org list;
        /// SetupOrgItem destroys and rebuilds it.
        /// </summary>
        private List<SwitchBuildingItemController> orgItemList = new List<SwitchBuildingItemController>();
        /// <summary>
        /// The currently selected item. Open and item clicks set it, and Confirm reads its Id.
        /// </summary>
        private SwitchBuildingItemController selectedOrgItem;

        /// <summary>
        /// The pending visibility pass, kept so that a new scroll or Close can stop it before it
        /// runs.
        /// </summary>
        private Coroutine updateItemVisibleCoroutine;

        /// <summary>
        /// Receives the chosen org id, or an empty string when nothing was picked or the dialog was
        /// cancelled.
        /// </summary>
        private Action<string> onConfirmAction;

        public void Initialize(Action<string> onConfirm)
        {
            Debug.Log($"[{TAG}::Initialize]");
            onConfirmAction = onConfirm;
            // The dialog starts hidden; Open shows it.
            view.SetDialogActive(false);
        }

        public void SetupOrgItem()
        {
            // Destroying the old items first means repeated calls replace the list instead of
            // appending duplicates.
            foreach(var item in orgItemList)
            {
                Destroy(item.gameObject);
            }
            orgItemList.Clear();

            User me = VRMeetingDataManager.instance.UsersData.Me;
            List<VfbOrgInfoBasic> orgInfoList = me.MyVfbUserInfo.org;
            foreach(var orgInfo in orgInfoList)
            {
                Debug.Log($"[{TAG}::SetupOrgItems] org id: {orgInfo.org_id.GetHideString()}, name: {orgInfo.name.GetHideString()}");

                GameObject itemObj = Instantiate(orgItemPrefab, view.OrgItemRoot);
                // Each loop iteration gets its own orgInfo variable, so every button reports the
                // id of the org it was built for.
                itemObj.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(() => { OnSelectOrgItemClick(orgInfo.org_id); });

                SwitchBuildingItemController controller = itemObj.GetComponent<SwitchBuildingItemController>();
                controller.Initialize(orgInfo);
                orgItemList.Add(controller);

                RoleTypeLocalizationHelper roleHelper = itemObj.GetComponent<RoleTypeLocalizationHelper>();
                // The role label is resolved from the user's whole profile for this org id.
                roleHelper.SetOrgRole(me.MyVfbUserInfo, orgInfo.org_id);
            }
        }

        public void Open(string selectedOrgId)
        {
            Debug.Log($"[{TAG}::Open] selectedOrgId: {selectedOrgId}");
            // Confirm starts disabled even when the preselected org is found, so the user must
            // click a different org before confirming; clicking the preselected one is ignored.
            view.SetConfirmBtnEnable(false);
            view.SetDialogActive(true);

            // The item whose Id equals selectedOrgId is checked and every other item is unchecked;
            // when nothing matches, all items end up unchecked.
            foreach (var item in orgItemList)
            {
                if (item.Id == selectedOrgId)
                {
                    Debug.Log($"[{TAG}::Open] Find select item: {item.name.GetHideString()}");
                    selectedOrgItem = item;
                    item.SetChecked(true);
                }
                else
                {
                    item.SetChecked(false);
                }
            }
        }

        public void Close()
        {
            // Stopping the pending pass keeps it from touching items after the dialog is hidden.
            if(updateItemVisibleCoroutine != null)
            {
                StopCoroutine(updateItemVisibleCoroutine);
                updateItemVisibleCoroutine = null;
            }
            view.SetDialogActive(false);
        }

        public bool IsOpen
        {
            get { return view.IsDialogActive; }
        }

        /// <summary>
        /// Waits 0.2 s, then turns each item's button and collider on or off by whether the
        /// viewport shows it, so items scrolled out of view cannot be pressed. Items that lack a
        /// RectTransform or an InteractButton are skipped.
        /// </summary>
        private IEnumerator DelayUpdateItemVisible()
        {
            yield return new WaitForSeconds(0.2f);
            foreach (var itemController in orgItemList)
            {
                RectTransform itemRectTransform = itemController.gameObject.GetComponent<RectTransform>();
                if (itemRectTransform == null)
                {
                    continue;
                }

                InteractButton itemButton = itemController.gameObject.GetComponent<InteractButton>();
                if (itemButton == null)
                {
                    continue;
                }

                bool isVisible = viewportHelper.IsItemVisible(itemRectTransform);
                itemButton.SetBtnEnable(isVisible);
                itemButton.SetColliderEnable(isVisible);
            }
        }

        public void OnConfirmBtnClick()
        {
            Debug.Log($"[{TAG}::OnConfirmBtnClick]");
            
            // With no selection the callback receives an empty string, the same value Cancel
            // sends.
            string selectedOrgId = selectedOrgItem == null ? "" : selectedOrgItem.Id;
            onConfirmAction?.Invoke(selectedOrgId);

            Close();
        }

        public void OnCancelBtnClick()
        {
            Debug.Log($"[{TAG}::OnCancelBtnClick]");
            onConfirmAction?.Invoke("");
            Close();
        }

        public void OnScrollValueChanged(float value)
        {
            // Values outside 0 to 1 do not schedule a pass.
            if (value > 1 || value < 0)
            {
                return;
            }

            // Because the coroutine restarts on every change, the pass runs 0.2 s after the last
            // scroll event rather than once per event.
            if (updateItemVisibleCoroutine != null)
            {
                StopCoroutine(updateItemVisibleCoroutine);
                updateItemVisibleCoroutine = null;
            }
            updateItemVisibleCoroutine = StartCoroutine(DelayUpdateItemVisible());
        }

        private void OnSelectOrgItemClick(string orgId)
        {
            Debug.Log($"[{TAG}::OnSelectOrgItemClick] orgId: {orgId.GetHideString()}");
            // Clicking the already selected org again changes nothing and leaves Confirm as it is.
            if (selectedOrgItem != null && (selectedOrgItem.Id == orgId))
            {
                Debug.Log($"[{TAG}::OnSelectOrgItemClick] Selected the same org, ignore it! orgId: {orgId.GetHideString()}");
                return;
            }

            foreach (var item in orgItemList)
            {
                if (item.Id == orgId)
                {
                    selectedOrgItem = item;
                    item.SetChecked(true);
                }
                else
                {
                    item.SetChecked(false);
                }
            }

            // The selection can only be null here if orgId matched no item and nothing was
            // selected before; Confirm then stays disabled.
            if(selectedOrgItem == null)
            {
                Debug.LogError($"[{TAG}::OnSelectOrgItemClick] SelectedOrgItem not found! orgId: {orgId.GetHideString()}");
                return;
            }

            view.SetConfirmBtnEnable(true);
        }
    }
}
