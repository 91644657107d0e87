/*
 * Kinds of object interaction, and which hand, if any, is interacting.
 */
namespace VRMeeting.ObjectInteraction
{
    public enum InteractionType
    {
        NotDefined,
        Draggable,
        PetAI
    }

    public enum InteractionHand
    {
        None,
        LeftHand,
        RightHand
    }
}
