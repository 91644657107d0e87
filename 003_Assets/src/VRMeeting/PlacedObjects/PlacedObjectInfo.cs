using UnityEngine;

namespace VRMeeting.PlacedObjects
{
    // One object placed in the room, as the placed objects panel lists it.
    public class PlacedObjectInfo
    {
        /// <summary>
        /// Cast to int, this indexes the panel's icons array, so the icon sprites must follow the
        /// enum order.
        /// </summary>
        public PlacedObjectType type;
        public string objectName;
        public string objectTypeLabelText;
        public string ownerId;
        public string ownerName;
        public string sharedTime;
        public bool isPublic;
        public bool isMine;
        public long id;
        public string guid;
        public string fileId;
        public string displayGroup;
        // memory usage in MB, negative when unknown
        public float memUsage = -1f;
        // file size in bytes, 0 when unknown
        public long fileSize;

        /// <summary>
        /// Set only by kinds that hold a scene object; null otherwise. The preview looks for a
        /// thumbnail on it.
        /// </summary>
        public GameObject gameObject { get; protected set; }

        // where the object stands in the room
        public Vector3 position;
        /// <summary>
        /// Identity, so an unset rotation means no rotation rather than an all-zero quaternion.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// System.Numerics type, not UnityEngine.Vector2.
        /// </summary>
        public System.Numerics.Vector2 size;

        public void SetPosition(Vector3 inPosition)
        {
            position = inPosition;
        }

        public void SetRotation(Quaternion inRotation)
        {
            rotation = inRotation;
        }

        public void SetSize(System.Numerics.Vector2 inSize)
        {
            size = inSize;
        }

        // Asks the owner of the object to remove it from the room.
        public virtual void EmitRemoveEvent()
        {
            Debug.LogWarning("[PlacedObjectInfo][EmitRemoveEvent] No remove event for type : " + type + ", name : " + objectName);
        }

        /// <summary>
        /// Equals is not overridden, so the panel's unit matching needs this same instance.
        /// </summary>
        public override string ToString()
        {
            return "type: " + type + ", name: " + objectName + ", owner: " + ownerName + ", shared time: " + sharedTime + ", public: " + isPublic;
        }
    }
}
