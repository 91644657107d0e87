namespace VRMeeting.Events.UI
{
    // The shared web page became a video: the web preview shows the video control bar.
    public class WwwChangeToVideoControlBarEvent
    {
    }
}
