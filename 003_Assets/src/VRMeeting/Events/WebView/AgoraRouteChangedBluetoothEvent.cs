/*
 * Message with no fields, so its type alone is the signal.
 */
namespace VRMeeting.Events.WebView{
    public class AgoraRouteChangedBluetoothEvent{
        public AgoraRouteChangedBluetoothEvent(){
        }
    }
}
