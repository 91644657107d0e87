/*
 * Stalled or unstalled video playback state, with fixed values 0 and 1.
 */
namespace VRMeeting.Multiplayer
{
    public enum VideoPlayingState
    {
        Stalled = 0,
        Unstalled = 1,
    }
}
