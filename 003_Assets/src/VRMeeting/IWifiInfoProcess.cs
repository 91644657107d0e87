/*
 * Contract for Wi-Fi state queries, SSID and signal strength, plus callback binding, permission
 * granting, and starting and stopping a listener.
 */
namespace VRMeeting
{
    public interface IWifiInfoProcess
    {
        bool IsEnable();
        bool IsSSIDConnected();
        bool IsInternetConnected();
        bool IsAuthNeeded();

        string GetSSID();
        int GetRSSI();

        void BindCallback();

        void GrantPermissions();

        void StartListener();

        void StopListener();
    }
}
