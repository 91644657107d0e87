/*
 * Gizmo modes and hand choice; WhichHand uses minus one for None and zero for Left.
 */
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    public enum ContentWindowGizmoMode
    {
        Move = 0,
        Rotate,
        Scale,
        None
    }

    public enum WhichHand
    {
        None = -1,
        Left = 0,
        Right = 1
    }
}
