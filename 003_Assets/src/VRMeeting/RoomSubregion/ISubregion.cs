using UnityEngine;

namespace VRMeeting.RoomSubregion
{
    // An area of the room (a meeting corner, a stage ...) that users can be in.
    public interface ISubregion
    {
        string SubregionId { get; }

        // height of the area's ceiling above its transform, used to find the floor inside it
        float Height { get; }

        /// <summary>
        /// Lowercase to match Component.transform, so a MonoBehaviour implements this without extra
        /// code.
        /// </summary>
        Transform transform { get; }

        bool IsInSubregion(Vector3 inPosition);
    }
}
