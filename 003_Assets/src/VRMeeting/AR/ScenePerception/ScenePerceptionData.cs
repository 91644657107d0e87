using Unity.Collections;
using UnityEngine;

namespace VRMeeting.AR.ScenePerception
{
    /// <summary>
    /// ARColdray tracked data.
    /// </summary>
    public struct PlaneExtent
    {
        /// <summary>
        /// plane width
        /// </summary>
        public float width;
        /// <summary>
        /// plane height
        /// </summary>
        public float height;
    }

    /// <summary>
    /// Definition of all supported plane labels.
    /// </summary>
    public enum PlaneLabel
    {
        /// <summary>
        /// Values are explicit, so reordering members keeps each label's number. Give new labels
        /// new numbers. Unknown is zero, so an unset label reads as Unknown.
        /// </summary>
        Unknown = 0,
        Floor = 1,
        Ceiling = 2,
        Wall = 3,
        Desk = 4,
        Couch = 5,
        Door = 6,
        Window = 7,
        Stage = 8,
    }

    /// <summary>
    /// ARColdray mesh data.
    /// </summary>
    public struct PlaneMesh
    {
        public ulong meshBufferId;
    }

    /// <summary>
    /// ARColdray plane position and rotation.
    /// </summary>
    public struct PlanePose
    {
        /// <summary>
        /// ARColdray plane UnityEngine.Vector3 position
        /// </summary>
        public Vector3 position;
        /// <summary>
        /// ARColdray plane UnityEngine.Quaternion rotation
        /// </summary>
        public Quaternion rotation;
    }

    /// <summary>
    /// Definition of all supported plane types.
    /// </summary>
    public enum PlaneType
    {
        /// <summary>
        /// Planes are Unknown by default.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Horizontal upward-facing plane.
        /// </summary>
        HorizontalUpwardFacing = 1,
        /// <summary>
        /// Horizontal downward-facing plane.
        /// </summary>
        HorizontalDownwardFacing = 2,
        /// <summary>
        /// Vertical plane.
        /// </summary>
        Vertical = 3
    }

    /// <summary>
    /// Holds a reference to a byte array. Copying the struct shares the array, and a default value
    /// leaves it null.
    /// </summary>
    public struct PlaneUuid
    {
        public byte[] data;
    }
}
