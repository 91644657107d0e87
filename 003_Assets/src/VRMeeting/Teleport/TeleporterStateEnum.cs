/*
 * Teleporter states; Size, value 5, counts the five states above it.
 */
namespace VRMeeting.Teleport
{
    public enum TeleporterStateEnum
    {
        IdleState,
        MovingState,
        RotationState,
        DisabledState,
        IdleRotationOnlyState,
        Size
    }
}
