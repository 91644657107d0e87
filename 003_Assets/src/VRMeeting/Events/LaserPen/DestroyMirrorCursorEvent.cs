/*
 * Identifies the mirror cursor by laser pen instance id. That field stays public and writable,
 * unlike the readonly payloads elsewhere.
 */
namespace VRMeeting.Events.LaserPen
{
    /// <summary>
    /// Destroy one mirror cursor
    /// </summary>
    public class DestroyMirrorCursorEvent
    {
        public int laserPenInstanceId;

        public DestroyMirrorCursorEvent(int laserPenInstanceId)
        {
            this.laserPenInstanceId = laserPenInstanceId;
        }
    }
}
