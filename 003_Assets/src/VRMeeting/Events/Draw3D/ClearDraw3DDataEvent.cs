/*
 * A data-free marker type that receivers can act on by type alone.
 */
namespace VRMeeting.Events.Draw3D {

    public class ClearDraw3DDataEvent {

        public ClearDraw3DDataEvent() {

        }
    }
}
