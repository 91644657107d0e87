/*
 * Changes the display group of the placed object focused in the panel, using a TMP_Dropdown
 * instead of custom items. UpdateObjectGroupToServer takes the chosen group index, routes shared
 * models and window-type objects to their own web requests, and ignores other types. On success
 * the new group name is written to the shared PlacedObjectInfo and broadcast to other players. On
 * failure the previous group is parsed back and put into the dropdown without raising its change
 * event.
 */
using System;
using TMPro;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Gizmo3D;
using VRMeeting.PDS.UI;
using VRMeeting.Session;
using VRMeeting.Multiplayer;

namespace VRMeeting.PlacedObjects
{
    public class ObjectDisplayGroupDropDownList : MonoBehaviour
    {
        [SerializeField]
        private TMP_Dropdown dropdown;

        /// <summary>
        /// Must be set before UpdateObjectGroupToServer runs, since the focused object is read
        /// through it.
        /// </summary>
        private PlacedObjectsPanelView placedObjectsPanelView;

        public void SetPlacedObjectsPanelView(PlacedObjectsPanelView panelView)
        {
            placedObjectsPanelView = panelView;
        }

        public void SilentlySwitchToAnGroupItem(int groupIndex)
        {
            // SetValueWithoutNotify changes the shown value without firing onValueChanged, so a
            // revert does not send another request.
            dropdown.SetValueWithoutNotify(groupIndex);
        }

        public void UpdateObjectGroupToServer(int groupIndex)
        {
            PlacedObjectInfo objectInfo = GetFocusedPlacedObjectInfo();

            if (objectInfo == null || objectInfo.gameObject == null)
            {
                // Do nothing.
                return;
            }

            // Whiteboards, drawing lines, annotations and unknown types have no server-side group
            // here and are left unchanged.
            switch (objectInfo.type)
            {
                case PlacedObjectType.SharedModel:
                    UpdateObjectGroupForModelsToServer(groupIndex, objectInfo);

                    break;
                case PlacedObjectType.Document:
                case PlacedObjectType.Video:
                case PlacedObjectType.Image:
                case PlacedObjectType.WebBrowser:
                case PlacedObjectType.SharedScreen:
                    UpdateObjectGroupForWindowsToServer(groupIndex, objectInfo);

                    break;
                case PlacedObjectType.Whiteboard:
                case PlacedObjectType.DrawingLine:
                case PlacedObjectType.Annotation:
                default:
                    // Do nothing
                    break;
            }
        }

        private PlacedObjectInfo GetFocusedPlacedObjectInfo()
        {
            // The panel holds the focus in a Value wrapper; both the wrapper and its value are
            // checked, so an empty focus yields null.
            if (placedObjectsPanelView.focusedPlacedObjectInfo != null &&
                placedObjectsPanelView.focusedPlacedObjectInfo.Value != null)
            {
                return placedObjectsPanelView.focusedPlacedObjectInfo.Value;
            }
            return null;
        }

        private void UpdateObjectGroupForModelsToServer(int groupIndex, PlacedObjectInfo objectInfo)
        {
            // Captured before the request so a failed request can restore the dropdown to it.
            string originalDisplayGroup = objectInfo.displayGroup;

            ModelControl modelControl = objectInfo.gameObject.GetComponent<ModelControl>();

            if (modelControl == null)
            {
                Debug.LogError($"[ObjectDisplayGroupDropDownList::UpdateObjectGroupForModelsToServer] Do nothing. ModelControl is null on the model: {objectInfo.objectName}");
                return;
            }

            var sendData = new UpdateMultipleModelDisplayGroupInput();
            sendData.id = modelControl.ObjectId;
            // The index becomes the enum member's name, e.g. the index of VisibleGroup.Group2 is
            // sent as "Group2".
            sendData.displayGroup = ((VisibleGroup)groupIndex).ToString();
            var webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.UpdateContentRoomMultipleModelDisplayGroupRequest(sendData,
                (inData) =>
                {
                    Debug.Log($"[ObjectDisplayGroupDropDownList::UpdateObjectGroupForModelsToServer] {objectInfo.objectName}: Succeed!\n" + inData);
                    // Written only after the server accepts, then broadcast with the model's
                    // ObjectId.
                    objectInfo.displayGroup = sendData.displayGroup;

                    // 發送 VRMeeting 遠端多人連線同步事件
                    VRMeetingMultiplayerManager.instance.SendChange3DModelDisplayGroupMessage(sendData.id, sendData.displayGroup);
                },
                (inErrData) =>
                {
                    Debug.Log($"[ObjectDisplayGroupDropDownList::UpdateObjectGroupForModelsToServer] {objectInfo.objectName}: Failed!\n" + inErrData);
                    // The stored string must be a VisibleGroup name; Enum.Parse throws
                    // ArgumentException otherwise.
                    VisibleGroup originalVisibleGroup = (VisibleGroup)Enum.Parse(typeof(VisibleGroup), originalDisplayGroup);
                    SilentlySwitchToAnGroupItem((int)originalVisibleGroup);
                });
        }

        private void UpdateObjectGroupForWindowsToServer(int groupIndex, PlacedObjectInfo objectInfo)
        {
            string originalDisplayGroup = objectInfo.displayGroup;

            var sendData = new UpdateContentWindowDisplayGroupInputData();
            // Window-type objects are identified by the guid of the published content-window data
            // on their PDSUiStackObj component.
            sendData.guid = objectInfo.gameObject.GetComponent<PDSUiStackObj>().MyPublishedContentWindowData.guid;
            sendData.displayGroup = ((VisibleGroup)groupIndex).ToString();
            var webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.UpdateContentWindowDisplayGroupRequest(sendData,
                (inData) =>
                {
                    Debug.Log($"[ObjectDisplayGroupDropDownList::UpdateObjectGroupForWindowsToServer] {objectInfo.objectName}: Succeed!\n" + inData);
                    objectInfo.displayGroup = sendData.displayGroup;

                    // 發送 VRMeeting 遠端多人連線同步事件
                    VRMeetingMultiplayerManager.instance.SendChangeWindowDisplayGroupMessage(sendData.guid, sendData.displayGroup);
                },
                (inErrData) =>
                {
                    Debug.Log($"[ObjectDisplayGroupDropDownList::UpdateObjectGroupForWindowsToServer] {objectInfo.objectName}: Failed!\n" + inErrData);
                    VisibleGroup originalVisibleGroup = (VisibleGroup)Enum.Parse(typeof(VisibleGroup), originalDisplayGroup);
                    SilentlySwitchToAnGroupItem((int)originalVisibleGroup);
                }, false);
        }
    }
}
