using CommonComponent;
using VRMeeting.Events.PlacedObjects;

namespace VRMeeting.PlacedObjects
{
    // All the 3D drawing lines of one user.
    public class DrawlinePlacedInfo : PlacedObjectInfo
    {
        /// <summary>
        /// Stands for every line of one user, so the name doubles as the type label.
        /// </summary>
        public DrawlinePlacedInfo(string inObjectName, string inOwnerId, string inOwnerName, string inSharedTime, bool inIsMine)
        {
            type = PlacedObjectType.DrawingLine;
            objectName = inObjectName;
            objectTypeLabelText = inObjectName;
            ownerId = inOwnerId;
            ownerName = inOwnerName;
            sharedTime = inSharedTime;
            isPublic = true;
            isMine = inIsMine;
        }

        public override void EmitRemoveEvent()
        {
            // All lines of the owner are removed together, keyed by owner id and not by a guid.
            EventBus.TriggerEvent(new RemovePlacedDrawlineEvent(ownerId));
        }
    }
}
