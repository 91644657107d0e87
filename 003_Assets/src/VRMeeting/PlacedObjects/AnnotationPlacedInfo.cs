using CommonComponent;
using VRMeeting.Events.PlacedObjects;

namespace VRMeeting.PlacedObjects
{
    // A published annotation (sticky note) of the room.
    public class AnnotationPlacedInfo : PlacedObjectInfo
    {
        /// <summary>
        /// Annotations are always listed as public, and removal goes by guid, so this must get the
        /// guid of the published annotation.
        /// </summary>
        public AnnotationPlacedInfo(string inObjectName, string inOwnerId, string inOwnerName, string inSharedTime, bool inIsMine,
            string inGuid, float inMemUsage, long inFileSize)
        {
            type = PlacedObjectType.Annotation;
            objectName = inObjectName;
            objectTypeLabelText = "Sticky Note";
            ownerId = inOwnerId;
            ownerName = inOwnerName;
            sharedTime = inSharedTime;
            isPublic = true;
            isMine = inIsMine;
            guid = inGuid;
            memUsage = inMemUsage;
            fileSize = inFileSize;
        }

        public override void EmitRemoveEvent()
        {
            // The remove is keyed by guid alone.
            EventBus.TriggerEvent(new RemovePlacedAnnotationEvent(guid));
        }
    }
}
