using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PlacedObjects;

namespace VRMeeting.PlacedObjects
{
    // An image content window, published or still private; is360 when it is a 360 image.
    public class ImagePlacedInfo : PlacedObjectInfo, IGameObjectRef
    {
        /// <summary>
        /// Set once. The panel preview reads it to show the 360 image indicator.
        /// </summary>
        public readonly bool is360;

        public ImagePlacedInfo(string inObjectName, string inOwnerId, string inOwnerName, string inSharedTime, bool inIsPublic, bool inIsMine,
            string inGuid, GameObject inGameObject, bool inIs360, float inMemUsage, long inFileSize, string inDisplayGroup)
        {
            type = PlacedObjectType.Image;
            objectName = inObjectName;
            objectTypeLabelText = "Image";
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

        /// <summary>
        /// Unlike a plain content window, a public image also needs a non-empty guid to be removed
        /// as published. Otherwise only its local game object is closed.
        /// </summary>
        public override void EmitRemoveEvent()
        {
            // a window without a published guid can only be closed locally
            bool tempIsPublished = isPublic && !string.IsNullOrEmpty(guid);
            EventBus.TriggerEvent(new RemovePlacedContentWindowEvent(tempIsPublished, guid, gameObject));
        }
    }
}
