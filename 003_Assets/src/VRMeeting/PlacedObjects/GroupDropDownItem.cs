/*
 * One entry in a custom drop-down of visibility groups. VisibleGroupDropDownList creates each
 * entry and injects the owning list, label, group index and the shared selected-text field through
 * the setters. A click goes either to the room's display group or to the group of the placed
 * object that has focus in the panel. Each click updates the check icon and label at once, then
 * sends a web request. On success it stores the new group string locally and broadcasts a
 * multiplayer message; on failure it parses the previous string back to a VisibleGroup and
 * silently reverts the list's selection.
 */
using System;
using TMPro;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Gizmo3D;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI;
using VRMeeting.Session;
using VRMeeting.Multiplayer;

namespace VRMeeting.PlacedObjects
{
    public class GroupDropDownItem : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI itemText;
        [SerializeField]
        private GameObject checkIconObj;
        [SerializeField]
        private InteractButton interactButton;

        /// <summary>
        /// Cast to VisibleGroup; that enum member's name is the display-group string sent to the
        /// server.
        /// </summary>
        private int groupIndex = 0;
        private VisibleGroupDropDownList dropDownList;
        /// <summary>
        /// Label shared by every item of the list; whichever item is chosen writes its text into
        /// it.
        /// </summary>
        private TextMeshProUGUI selectedText;

        public void SetDropDownList(VisibleGroupDropDownList dropDownList)
        {
            this.dropDownList = dropDownList;
        }

        public void SetItemText(string text)
        {
            itemText.text = text;
        }

        public void SetGroupIndex(int groupIndex)
        {
            this.groupIndex = groupIndex;
        }

        public void SetSelectedTextField(TextMeshProUGUI selectedText)
        {
            this.selectedText = selectedText;
        }

        public void ShowHideCheckIcon(bool show)
        {
            // Calls SetActive only when the state actually changes.
            if (checkIconObj.activeSelf != show)
            {
                checkIconObj.SetActive(show);
            }
        }

        /// <summary>
        /// Adds to any listeners already on OnPressedUpEvent; nothing here removes them.
        /// </summary>
        public void AddAdditionalCallback(UnityEngine.Events.UnityAction callback)
        {
            interactButton.OnPressedUpEvent.AddListener(callback);
        }

        public void OnVisibleGroupItemClicked()
        {
            Debug.Log($"[GroupDropDownItem::OnVisibleGroupItemClicked] Group index: {groupIndex} is clicked. Now switch to show that group.");
            // The UI switches before the server answers, which is why the failure callback has to
            // restore the earlier selection.
            SilentlySwitchToThisItem();

            // Update to server
            UpdateVisibleGroupToServer();
        }

        private void UpdateVisibleGroupToServer()
        {
            // Captured before the request so the failure callback can restore it.
            string originalDisplayGroup = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup;

            var sendData = new UpdateDisplayGroupOfMeetingRoomData();
            sendData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            sendData.displayGroup = ((VisibleGroup)groupIndex).ToString();
            var webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.UpdateDisplayGroupOfMeetingRoomRequest(sendData,
                (inData) =>
                {
                    Debug.Log("[GroupDropDownItem::UpdateVisibleGroupToServer]: Succeed!\n" + inData);
                    // The local room value changes only after the server accepts, so it keeps
                    // matching the server.
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup = sendData.displayGroup;

                    // 發送 VRMeeting 遠端多人連線同步事件
                    VRMeetingMultiplayerManager.instance.SendChangeRoomDisplayGroupMessage(sendData.displayGroup);
                },
                (inErrData) =>
                {
                    Debug.Log("[GroupDropDownItem::UpdateVisibleGroupToServer]: Failed!\n" + inErrData);
                    // Enum.Parse needs the stored string to be a VisibleGroup member name; any
                    // other string throws ArgumentException.
                    VisibleGroup originalVisibleGroup = (VisibleGroup) Enum.Parse(typeof(VisibleGroup), originalDisplayGroup);
                    // The silent switch sends no request, so reverting cannot start another
                    // update.
                    dropDownList.SilentlySwitchToAnGroupItem((int) originalVisibleGroup);
                });
        }

        public void OnObjectGroupItemClicked()
        {
            Debug.Log($"[GroupDropDownItem::OnObjectGroupItemClicked] Group index: {groupIndex} is clicked. Now arrange the object into that group.");
            SilentlySwitchToThisItem();

            // Update to server
            UpdateObjectGroupToServer();
        }

        private void UpdateObjectGroupToServer()
        {
            // The focused object is read from the panel view through the owning list.
            PlacedObjectInfo objectInfo = dropDownList.GetFocusedPlacedObjectInfo();

            if (objectInfo == null || objectInfo.gameObject == null)
            {
                // Do nothing.
                return;
            }

            // Only shared models and window-type objects are sent to the server; for other types
            // the check icon has already moved but nothing is sent or reverted.
            switch (objectInfo.type)
            {
                case PlacedObjectType.SharedModel:
                    UpdateObjectGroupForModelsToServer(objectInfo);

                        break;
                case PlacedObjectType.Document:
                case PlacedObjectType.Video:
                case PlacedObjectType.Image:
                case PlacedObjectType.WebBrowser:
                case PlacedObjectType.SharedScreen:
                    UpdateObjectGroupForWindowsToServer(objectInfo);

                    break;
                case PlacedObjectType.Whiteboard:
                case PlacedObjectType.DrawingLine:
                case PlacedObjectType.Annotation:
                default:
                    // Do nothing
                    break;
            }
        }

        private void UpdateObjectGroupForModelsToServer(PlacedObjectInfo objectInfo)
        {
            string originalDisplayGroup = objectInfo.displayGroup;

            // Models are identified on the server by ModelControl.ObjectId; without that component
            // the request is skipped.
            ModelControl modelControl = objectInfo.gameObject.GetComponent<ModelControl>();

            if (modelControl == null)
            {
                Debug.LogError($"[GroupDropDownItem::UpdateObjectGroupForModelsToServer] Do nothing. ModelControl is null on the model: {objectInfo.objectName}");
                return;
            }

            var sendData = new UpdateMultipleModelDisplayGroupInput();
            sendData.id = modelControl.ObjectId;
            sendData.displayGroup = ((VisibleGroup)groupIndex).ToString();
            var webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.UpdateContentRoomMultipleModelDisplayGroupRequest(sendData,
                (inData) =>
                {
                    Debug.Log($"[GroupDropDownItem::UpdateObjectGroupForModelsToServer] {objectInfo.objectName}: Succeed!\n" + inData);
                    // Writes onto the shared PlacedObjectInfo, so later reads of this object see
                    // the new group.
                    objectInfo.displayGroup = sendData.displayGroup;

                    // 發送 VRMeeting 遠端多人連線同步事件
                    VRMeetingMultiplayerManager.instance.SendChange3DModelDisplayGroupMessage(sendData.id, sendData.displayGroup);
                },
                (inErrData) =>
                {
                    Debug.Log($"[GroupDropDownItem::UpdateObjectGroupForModelsToServer] {objectInfo.objectName}: Failed!\n" + inErrData);
                    VisibleGroup originalVisibleGroup = (VisibleGroup)Enum.Parse(typeof(VisibleGroup), originalDisplayGroup);
                    dropDownList.SilentlySwitchToAnGroupItem((int)originalVisibleGroup);
                });
        }

        private void UpdateObjectGroupForWindowsToServer(PlacedObjectInfo objectInfo)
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
                    Debug.Log($"[GroupDropDownItem::UpdateObjectGroupForWindowsToServer] {objectInfo.objectName}: Succeed!\n" + inData);
                    // Stored locally before broadcasting, matching the model path.
                    objectInfo.displayGroup = sendData.displayGroup;

                    // 發送 VRMeeting 遠端多人連線同步事件
                    VRMeetingMultiplayerManager.instance.SendChangeWindowDisplayGroupMessage(sendData.guid, sendData.displayGroup);
                },
                (inErrData) =>
                {
                    Debug.Log($"[GroupDropDownItem::UpdateObjectGroupForWindowsToServer] {objectInfo.objectName}: Failed!\n" + inErrData);
                    VisibleGroup originalVisibleGroup = (VisibleGroup)Enum.Parse(typeof(VisibleGroup), originalDisplayGroup);
                    dropDownList.SilentlySwitchToAnGroupItem((int)originalVisibleGroup);
                }, false);
        }

        /// <summary>
        /// Clears every check icon through the list, marks this one and copies its label; it never
        /// calls the server, so both clicks and failure reverts use it.
        /// </summary>
        public void SilentlySwitchToThisItem()
        {
            dropDownList.HideCheckIconForAllItems();
            ShowHideCheckIcon(true);
            selectedText.text = itemText.text;
        }
    }
}
