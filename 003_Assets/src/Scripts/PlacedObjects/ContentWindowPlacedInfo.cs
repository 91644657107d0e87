using CommonComponent;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.PlacedObjects
{
    // A content window of the room, as the window stack lists it (which sets its type): its title, owner and published
    // state; removing it closes the window.
    public class ContentWindowPlacedInfo : PlacedObjectInfo, IGameObjectRef
    {
        public ContentWindowPlacedInfo(PDSContentWindowBaseController inWindow)
        {
            objectName = inWindow.StatusBar.StatusBarView.GetTitleText();
            ownerId = inWindow.MyPublishedContentWindowData.ownerId;
            ownerName = inWindow.MyPublishedContentWindowData.ownerName;
            isPublic = inWindow.IsPublished;
            isMine = ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            displayGroup = inWindow.MyPublishedContentWindowData.displayGroup;
            gameObject = inWindow.gameObject;
        }

        public override void EmitRemoveEvent()
        {
            EventBus.TriggerEvent(new RemovePlacedContentWindowEvent(isPublic, guid, gameObject));
        }
    }
}
