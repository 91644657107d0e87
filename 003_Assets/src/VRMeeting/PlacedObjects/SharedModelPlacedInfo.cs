using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PlacedObjects;

namespace VRMeeting.PlacedObjects
{
    // A 3D model shared in the room.
    public class SharedModelPlacedInfo : PlacedObjectInfo, IGameObjectRef
    {
        public readonly bool isPolygonStreaming;

        public SharedModelPlacedInfo(GameObject inModel, string inObjectName, string inOwnerId, string inOwnerName, string inSharedTime,
            string inModelType, bool inIsMine, long inModelId, bool inIsPolygonStreaming, float inMemUsage, long inFileSize, string inDisplayGroup)
        {
            type = PlacedObjectType.SharedModel;
            gameObject = inModel;
            objectName = inObjectName;
            objectTypeLabelText = inModelType;
            ownerId = inOwnerId;
            ownerName = inOwnerName;
            sharedTime = inSharedTime;
            // A shared model is always public, whoever placed it.
            isPublic = true;
            isMine = inIsMine;
            id = inModelId;
            isPolygonStreaming = inIsPolygonStreaming;
            memUsage = inMemUsage;
            fileSize = inFileSize;
            displayGroup = inDisplayGroup;
        }

        /// <summary>
        /// Removal goes by the model id, not by a guid.
        /// </summary>
        public override void EmitRemoveEvent()
        {
            EventBus.TriggerEvent(new RemovePlacedSharedModelEvent(id));
        }
    }
}
