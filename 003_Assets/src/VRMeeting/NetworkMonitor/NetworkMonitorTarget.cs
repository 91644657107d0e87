/*
 * Services a network monitor can target; None is 0, the default value.
 */
namespace VRMeeting.NetworkMonitor
{ 
    public enum NetworkMonitorTarget
    {
        None,
        Photon,
        Http,
        Agora,
        MediaServer,
        FileDownload,
    }
}
