/*
 * Avatar collider kinds and touch phases; zero means Undefined and TouchStart.
 */
namespace VRMeeting.AvatarCollider
{
    public enum AvatarColliderType
    {
        Undefined = 0,
        LeftHandCollider,
        RightHandCollider,
        BodyCollider,
        DummyCollider
    }

    public enum TouchState
    {
        TouchStart = 0,
        TouchEnd,
    }
}
