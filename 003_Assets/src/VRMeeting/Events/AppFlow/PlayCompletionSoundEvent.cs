namespace VRMeeting.Events.AppFlow
{
    /// <summary>
    /// Asks to play the sound of a finished step.
    /// </summary>
    public class PlayCompletionSoundEvent
    {
    }
}
