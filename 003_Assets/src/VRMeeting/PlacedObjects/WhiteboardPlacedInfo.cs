using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.PDS.UI;

namespace VRMeeting.PlacedObjects
{
    // An opened whiteboard, published or still private.
    public class WhiteboardPlacedInfo : PlacedObjectInfo, IGameObjectRef
    {
        public WhiteboardPlacedInfo(string inObjectName, string inOwnerId, string inOwnerName, string inSharedTime, bool inIsPublic, bool inIsMine,
            long inBoardId, GameObject inGameObject, float inMemUsage, long inFileSize)
        {
            type = PlacedObjectType.Whiteboard;
            objectName = inObjectName;
            // The type label shows the board's name rather than a fixed word.
            objectTypeLabelText = inObjectName;
            ownerId = inOwnerId;
            ownerName = inOwnerName;
            sharedTime = inSharedTime;
            isPublic = inIsPublic;
            isMine = inIsMine;
            id = inBoardId;
            gameObject = inGameObject;
            memUsage = inMemUsage;
            fileSize = inFileSize;

            // Unity's null check also treats a destroyed object as null. guid and displayGroup are
            // set only when the stack object carries published window data. Otherwise they keep
            // their defaults, and EmitRemoveEvent treats the board as unpublished.
            PDSUiStackObj tempStackObj = (null != inGameObject) ? inGameObject.GetComponent<PDSUiStackObj>() : null;
            if (null != tempStackObj && null != tempStackObj.MyPublishedContentWindowData)
            {
                guid = tempStackObj.MyPublishedContentWindowData.guid;
                displayGroup = tempStackObj.MyPublishedContentWindowData.displayGroup;
            }
        }

        public override void EmitRemoveEvent()
        {
            // a board without a published guid can only be closed locally
            bool tempIsPublished = isPublic && !string.IsNullOrEmpty(guid);
            EventBus.TriggerEvent(new RemovePlacedContentWindowEvent(tempIsPublished, guid, gameObject));
        }
    }
}
