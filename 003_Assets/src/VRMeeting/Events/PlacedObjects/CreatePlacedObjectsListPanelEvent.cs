/*
 * Holds two role flags and a position and rotation, all readonly; the constructor only copies its
 * four arguments, and the Vector3 and Quaternion values are struct copies, not links to a live
 * transform.
 */
using UnityEngine;

namespace VRMeeting.Events.PlacedObjects
{
    public class CreatePlacedObjectsListPanelEvent
    {
        public readonly bool isSpaceOwner;
        public readonly bool isCoOwner;
        public readonly Vector3 position;
        public readonly Quaternion rotation;

        public CreatePlacedObjectsListPanelEvent(bool isSpaceOwner, bool isCoOwner, Vector3 position, Quaternion rotation)
        {
            this.isSpaceOwner = isSpaceOwner;
            this.isCoOwner = isCoOwner;
            this.position = position;
            this.rotation = rotation;
        }
    }
}
