using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PlacedObjects;

namespace VRMeeting.PlacedObjects
{
    // A movie content window, published or still private; is360 when it plays as a 360 video.
    public class VideoPlacedInfo : PlacedObjectInfo, IGameObjectRef
    {
        public readonly bool is360;

        /// <summary>
        /// The guid may be null or empty for a window not yet published. EmitRemoveEvent then
        /// reports it as unpublished, even when isPublic is set.
        /// </summary>
        public VideoPlacedInfo(string inObjectName, string inOwnerId, string inOwnerName, string inSharedTime, bool inIsPublic, bool inIsMine,
            string inGuid, GameObject inGameObject, bool inIs360, float inMemUsage, long inFileSize, string inDisplayGroup)
        {
            type = PlacedObjectType.Video;
            objectName = inObjectName;
            // The label stays "Video" whether or not is360 is set.
            objectTypeLabelText = "Video";
            ownerId = inOwnerId;
            ownerName = inOwnerName;
            sharedTime = inSharedTime;
            isPublic = inIsPublic;
            isMine = inIsMine;
            guid = inGuid;
            gameObject = inGameObject;
            is360 = inIs360;
            memUsage = inMemUsage;
            fileSize = inFileSize;
            displayGroup = inDisplayGroup;
        }

        public override void EmitRemoveEvent()
        {
            // a window without a published guid can only be closed locally
            bool tempIsPublished = isPublic && !string.IsNullOrEmpty(guid);
            // The game object goes with the event, so an unpublished window can still be closed by
            // its object.
            EventBus.TriggerEvent(new RemovePlacedContentWindowEvent(tempIsPublished, guid, gameObject));
        }
    }
}
