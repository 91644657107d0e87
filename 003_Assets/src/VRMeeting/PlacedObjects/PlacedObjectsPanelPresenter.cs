/*
 * Connects a placed-objects panel's model and view, both taken from the same GameObject. Model
 * reactive values and events refresh the view, and view focus and button events call model
 * actions. While the component is enabled, network display-group events update the display group
 * on matching public infos or on the current room data, then refresh the affected dropdown. Two
 * public handlers set the FPS info flag, show the performance HUD and close the panel.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System.Linq;
using CommonComponent;
using VRMeeting.Dialog;
using VRMeeting;

namespace VRMeeting.PlacedObjects {
    public class PlacedObjectsPanelPresenter : MonoBehaviour {
        private PlacedObjectsPanelModel model;
        private PlacedObjectsPanelView view;

        private void Start()
        {
            // Model and view are looked up on this GameObject, so both components must sit beside
            // the presenter.
            model = GetComponent<PlacedObjectsPanelModel>();
            view = GetComponent<PlacedObjectsPanelView>();

            // Fills the group dropdown and its visible list once, before the subscriptions below
            // begin pushing focus changes into it.
            view.AddGroupDropDownItem();
            view.UpdateVisibleGroupDropDownList();

            // model
            model.focusedPlacedObjectInfo
                .Subscribe(info => {
                    // A null info, or one with an empty displayGroup, is logged as group "All".
                    Debug.Log($"[PlacedObjectsPanelPresenter::Observable][focusedPlacedObjectInfo observed] Focus on focusedPlacedObjectInfo: {(info == null ? "NULL": info.objectName)}, displayGroup: {(info == null? "All" : (string.IsNullOrEmpty(info.displayGroup)? "All" : info.displayGroup))}");
                    // The view keeps its own copy of the focused info, and the network handlers
                    // below compare event ids and guids against it.
                    view.focusedPlacedObjectInfo.Value = info;
                    view.UpdateObjectGroupDropDownList(info);
                });

            model.onThumbnailsCapturedAsObservable.Subscribe(_ => {
                // Thumbnails are refreshed for whichever info is focused when the capture event
                // fires.
                view.RefreshPreviewThumbnailAndIndicator(model.focusedPlacedObjectInfo.Value);
            });

            model.onPlacedObjectInfosRedistributedAsObservable.Subscribe(_ => {
                // The lists are rebuilt from both public and private infos. The view then
                // re-toggles a unit if the list no longer matches the focused info.
                view.UpdateList(model.publicInfos, model.privateInfos);
                view.ToggleOnUnitIfFocusedInfoMismatch(model.focusedPlacedObjectInfo.Value);
            });


            model.hasAnyPlacedObjectInfos
                .Subscribe(view.SwitchDashboardView);

            model.dialogPayload
                .Subscribe(view.SetDialogInfoAndState);


            // view
            view.onPlacedObjectPanelListUnitFocusedAsObservable.Subscribe(unit => {
                    // Picking a list unit writes the model's focus, which flows back through the
                    // focusedPlacedObjectInfo subscription above to update the view.
                    model.focusedPlacedObjectInfo.Value = unit.GetInfo();
                });

            // Remove buttons only call the model's Ask methods. The dialog's positive and negative
            // buttons below then run whatever action the model has set up.
            view.onPublicRemoveAllBtnClickedAsObservable.Subscribe(_ => model.AskToRemoveAllPublicObjects());

            view.onPrivateRemoveAllBtnClickedAsObservable.Subscribe(_ => model.AskToRemoveAllPrivateObjects());

            view.onRemovePreviewingObjectBtnClickedAsObservable.Subscribe(_ => model.AskToRemoveFocusedPlacedObject());

            view.onDialogPostiveBtnClickedAsObservable.Subscribe(_ => model.ExcuteDialogPositiveAction());

            view.onDialogNegativeBtnClickedAsObservable.Subscribe(_ => model.ExcuteDialogNegativeAction());


            view.onBackBtnClickedAsObservable.Subscribe(_ => model.BackToRolesAndPermissionPanel());

            view.onCloseBtnClickedAsObservable.Subscribe(_ => model.Close());

            view.onModelTransformBtnClickedAsObservable.Subscribe(_ => model.ExcuteModelTransformAction());

        }

        private void OnEnable() {
            // Each listener is registered here and removed in OnDisable with the same method
            // group, so a disabled panel receives no network events.
            EventBus.StartListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerChangeWindowDisplayGroupEvent>(OnWindowDisplayGroupChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerChange3DModelDisplayGroupEvent>(On3DModelDisplayGroupChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangeWindowDisplayGroupEvent>(OnWindowDisplayGroupChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChange3DModelDisplayGroupEvent>(On3DModelDisplayGroupChanged);
        }

        // Event from Network
        private void On3DModelDisplayGroupChanged(VRMeetingMultiplayerChange3DModelDisplayGroupEvent theEvent) {
            Debug.Log($"[PlacedObjectsPanelPresenter][On3DModelDisplayGroupChanged] ModelId: {theEvent.modelId}, DisplayGroup: {theEvent.displayGroup}");
            // 3D models are matched by id, and every matching public info is changed in place.
            // Private infos are left untouched.
            model.publicInfos.ForEach((info) => {
                if (info.id == theEvent.modelId) { info.displayGroup = theEvent.displayGroup; }
            });

            // The dropdown is rebuilt only when the changed model is the one shown. For example,
            // an event with modelId 5 while info 7 is focused only updates the stored info.
            if (view.focusedPlacedObjectInfo.Value != null && 
                view.focusedPlacedObjectInfo.Value.id == theEvent.modelId) {
                view.UpdateObjectGroupDropDownList(view.focusedPlacedObjectInfo.Value);
            }
        }

        // Event from Network
        private void OnWindowDisplayGroupChanged(VRMeetingMultiplayerChangeWindowDisplayGroupEvent theEvent)
        {
            Debug.Log($"[PlacedObjectsPanelPresenter][OnWindowDisplayGroupChanged] WindowGuid: " + theEvent.windowGuid + ", DisplayGroup: " + theEvent.displayGroup);
            model.publicInfos.ForEach((info) => {
                // Windows are matched by guid rather than id, unlike the 3D model handler.
                if (info.guid == theEvent.windowGuid) { info.displayGroup = theEvent.displayGroup; }
            });

            if (view.focusedPlacedObjectInfo.Value != null &&
                view.focusedPlacedObjectInfo.Value.guid == theEvent.windowGuid) {
                view.UpdateObjectGroupDropDownList(view.focusedPlacedObjectInfo.Value);
            }
        }

        // Event from Network
        private void OnRoomDisplayGroupChanged(VRMeetingMultiplayerChangeRoomDisplayGroupEvent theEvent)
        {
            Debug.Log($"[PlacedObjectsPanelPresenter][OnRoomDisplayGroupChanged] DisplayGroup: " + theEvent.displayGroup);
            // The room's group is written to the session's current room data, and the
            // visible-group dropdown is then rebuilt.
            VRMeetingDataManager.instance
                .SessionData.CurrentFileRoomData.displayGroup = theEvent.displayGroup;
            view.UpdateVisibleGroupDropDownList();
        }

        public void OnPerformanceToggleOnClick()
        {
            // A local model, fetched again, shadows the field for this handler.
            var model = GetComponent<PlacedObjectsPanelModel>();
            // Sets the flag to false, while the Off handler sets it to true. Both then show the
            // HUD and close the panel.
            VRMeetingDataManager.instance.IsShowingFpsInfo = false;
            Debug.Log("[PlacedObjectsPanelPresenter][OnPerformanceToggleOnClick] Switch VRMeetingDataManager.instance.IsShowingFpsInfo : " + VRMeetingDataManager.instance.IsShowingFpsInfo);
            VRMeetingDialogManager.instance.ShowPerformanceInfoHud();
            model.Close();
        }
        public void OnPerformanceToggleOffClick()
        {
            var model = GetComponent<PlacedObjectsPanelModel>();
            VRMeetingDataManager.instance.IsShowingFpsInfo = true;
            Debug.Log("[PlacedObjectsPanelPresenter][OnPerformanceToggleOffClick] Switch VRMeetingDataManager.instance.IsShowingFpsInfo : " + VRMeetingDataManager.instance.IsShowingFpsInfo);
            VRMeetingDialogManager.instance.ShowPerformanceInfoHud();
            model.Close();
        }
    }
}
