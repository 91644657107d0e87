using CommonComponent;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.PlacedObjects
{
    // A content window of the room, as the window stack lists it (which sets its type): its title, owner and published
    // state; removing it closes the window.
    public class ContentWindowPlacedInfo : PlacedObjectInfo, IGameObjectRef
    {
        /// <summary>
        /// Built from a live window. Its type is left for the window stack to set.
        /// </summary>
        public ContentWindowPlacedInfo(PDSContentWindowBaseController inWindow)
        {
            objectName = inWindow.StatusBar.StatusBarView.GetTitleText();
            // a window not published yet has no published data: it is mine
            bool canAccessWindowData = inWindow.MyPublishedContentWindowData != null;
            ownerId = canAccessWindowData ? inWindow.MyPublishedContentWindowData.ownerId : VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            ownerName = canAccessWindowData ? inWindow.MyPublishedContentWindowData.ownerName : VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            isPublic = inWindow.IsPublished;
            // For an unpublished window ownerId is my own id, so isMine is always true for it.
            isMine = ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            displayGroup = canAccessWindowData ? inWindow.MyPublishedContentWindowData.displayGroup : string.Empty;
            if (canAccessWindowData) guid = inWindow.MyPublishedContentWindowData.guid;
            gameObject = inWindow.gameObject;
        }

        /// <summary>
        /// isPublic and guid let the handler tell a published window from a local one, and
        /// gameObject lets it close the window itself.
        /// </summary>
        public override void EmitRemoveEvent()
        {
            EventBus.TriggerEvent(new RemovePlacedContentWindowEvent(isPublic, guid, gameObject));
        }
    }
}
