/*
 * Pairs a RenderTexture with a capture mode; the texture is a shared Unity object reference, so it
 * is not copied and may change later.
 */
using UnityEngine;
using VRMeeting.ScreenCapture;
namespace VRMeeting.Events.ScreenCapture
{
    public class ScreenCaptureEvent
    {
        public readonly RenderTexture renderTexture;
        public readonly ScreenCaptureMode screenCaptureMode;

        public ScreenCaptureEvent(RenderTexture renderTexture, ScreenCaptureMode screenCaptureMode)
        {
            this.renderTexture = renderTexture;
            this.screenCaptureMode = screenCaptureMode;
        }
    }
}
