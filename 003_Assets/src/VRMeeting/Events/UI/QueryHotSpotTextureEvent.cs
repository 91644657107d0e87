/*
 * Holds no data, so its type is the only signal.
 */
namespace VRMeeting.Events.UI {
    public class QueryHotSpotTextureEvent {

        public QueryHotSpotTextureEvent() {

        }
    }
}
