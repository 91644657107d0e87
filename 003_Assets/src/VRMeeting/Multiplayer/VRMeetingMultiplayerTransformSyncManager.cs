using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using CommonComponent.Events.Multiplayer;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Keeps the transform of the shared 3D models in sync: the owner sends the latest transform of a model,
    /// the other players apply it to their copy of the model.
    /// </summary>
    public class VRMeetingMultiplayerTransformSyncManager : MonoBehaviour
    {
        /// <summary>
        /// Cached instance. The getter searches the scene only when the cache is empty or the
        /// cached object was destroyed, because a destroyed Unity object tests as false.
        /// </summary>
        private static VRMeetingMultiplayerTransformSyncManager syncMgr;
        public static VRMeetingMultiplayerTransformSyncManager instance
        {
            get
            {
                if (!syncMgr)
                {
                    // FindObjectOfType returns null when no active manager is in the scene, so
                    // callers must check the result.
                    syncMgr = FindObjectOfType(typeof(VRMeetingMultiplayerTransformSyncManager)) as VRMeetingMultiplayerTransformSyncManager;
                }
                return syncMgr;
            }
        }

        /// <summary>
        /// State kept for each registered object. lastTransform holds the newest transform sent or
        /// received for it.
        /// </summary>
        private class SyncObject
        {
            public GameObject target;
            public string fileName;
            public string underFolder;
            public string objectName;
            public bool isOriginalModel;
            public bool isOwner;
            public bool isCoOwnerEmpty;
            public bool isAutoRotating;
            public TransformData lastTransform;
        }

        /// <summary>
        /// Keyed by object id. Every lookup below ignores ids that are not registered.
        /// </summary>
        private readonly Dictionary<string, SyncObject> syncObjects = new Dictionary<string, SyncObject>();

        /// <summary>
        /// The manager listens only while it is enabled, so a disabled manager ignores incoming
        /// transforms. OnDisable removes the same handler.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<MultiplayerObjectLatestTransformEvent>(OnObjectLatestTransform);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<MultiplayerObjectLatestTransformEvent>(OnObjectLatestTransform);
        }

        public void RegisterObject(string objectId, GameObject target, string fileName, string underFolder, string objectName,
            bool isOriginalModel, bool isOwner, bool isCoOwnerEmpty, bool isAutoRotating)
        {
            Debug.Log("[VRMeetingMultiplayerTransformSyncManager][RegisterObject] " + objectId + ", owner: " + isOwner);
            // Assigning by index means a second registration of the same id replaces the first and
            // drops its lastTransform.
            syncObjects[objectId] = new SyncObject
            {
                target = target,
                fileName = fileName,
                underFolder = underFolder,
                objectName = objectName,
                isOriginalModel = isOriginalModel,
                isOwner = isOwner,
                isCoOwnerEmpty = isCoOwnerEmpty,
                isAutoRotating = isAutoRotating
            };
        }

        public void UnregisterObject(string objectId)
        {
            // Removing an id that is not registered does nothing and does not throw.
            syncObjects.Remove(objectId);
        }

        public bool IsRegistered(string objectId)
        {
            return syncObjects.ContainsKey(objectId);
        }

        public void UpdateCoOwner(string objectId, bool isCoOwnerEmpty)
        {
            SyncObject syncObject;
            // Ids that are not registered are ignored.
            if (syncObjects.TryGetValue(objectId, out syncObject))
            {
                syncObject.isCoOwnerEmpty = isCoOwnerEmpty;
            }
        }

        /// <summary>
        /// Send the transform the registered object has now.
        /// </summary>
        public void SendCurrentTransform(string objectId)
        {
            SyncObject syncObject;
            // A destroyed Unity object also compares equal to null, so a destroyed model sends
            // nothing.
            if (!syncObjects.TryGetValue(objectId, out syncObject) || syncObject.target == null)
            {
                return;
            }
            Transform t = syncObject.target.transform;
            // Position and rotation are in world space, but scale is localScale. The receiver
            // applies them the same way.
            SendObjectTransform(objectId, new TransformData(t.position, t.rotation, t.localScale));
        }

        public void SendObjectTransform(string objectId, TransformData transformData)
        {
            UpdateObjectTransform(objectId, transformData, true);
        }

        /// <summary>
        /// Keep the latest transform of an object, and send it to the other players if sendToOthers is true.
        /// </summary>
        public void UpdateObjectTransform(string objectId, TransformData transformData, bool sendToOthers)
        {
            // Null data is dropped before anything is stored or sent.
            if (transformData == null) return;

            SyncObject syncObject;
            // The transform is still sent when the id is not registered; only the storing is
            // skipped.
            if (syncObjects.TryGetValue(objectId, out syncObject))
            {
                syncObject.lastTransform = transformData;
            }

            // The transform is sent only when a multiplayer manager exists and is in a room.
            // Otherwise the value is kept locally.
            if (sendToOthers && VRMeetingMultiplayerManager.instance != null && VRMeetingMultiplayerManager.instance.IsInRoom())
            {
                VRMeetingMultiplayerManager.instance.SendObjectLatestTransform(objectId, transformData.position, transformData.rotation, transformData.scale);
            }
        }

        /// <summary>
        /// Turn an auto rotating object by angle degrees around the up axis; its owner tells the others.
        /// </summary>
        public void DoAutoRotate(string objectId, float angle)
        {
            SyncObject syncObject;
            if (!syncObjects.TryGetValue(objectId, out syncObject) || syncObject.target == null)
            {
                return;
            }

            Transform t = syncObject.target.transform;
            // Multiplying from the left turns the object about the world up axis, not its own. For
            // example, an angle of 90 turns a model facing +Z to face +X.
            t.rotation = Quaternion.AngleAxis(angle, Vector3.up) * t.rotation;
            // Every player turns its own copy, but only the owner sends the result. The others
            // store it without sending.
            UpdateObjectTransform(objectId, new TransformData(t.position, t.rotation, t.localScale), syncObject.isOwner);
        }

        private void OnObjectLatestTransform(MultiplayerObjectLatestTransformEvent theEvent)
        {
            SyncObject syncObject;
            // Updates with null data, an unknown id or a destroyed target are dropped.
            if (theEvent.transformData == null || !syncObjects.TryGetValue(theEvent.objectId, out syncObject) || syncObject.target == null)
            {
                return;
            }

            // Received values are stored and applied as they are, with no smoothing: position and
            // rotation in world space, scale as localScale.
            syncObject.lastTransform = theEvent.transformData;
            Transform t = syncObject.target.transform;
            t.position = theEvent.transformData.position;
            t.rotation = theEvent.transformData.rotation;
            t.localScale = theEvent.transformData.scale;
        }
    }
}
