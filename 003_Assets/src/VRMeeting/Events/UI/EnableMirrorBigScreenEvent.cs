/*
 * Carries one enable flag; its false initializer is always overwritten by the constructor.
 */
namespace VRMeeting.Events.UI
{
    [System.Serializable]
    public class EnableMirrorBigScreenEvent
    {
        public readonly bool enable = false;

        public EnableMirrorBigScreenEvent(bool enable)
        {
            this.enable = enable;
        }
    }
}
