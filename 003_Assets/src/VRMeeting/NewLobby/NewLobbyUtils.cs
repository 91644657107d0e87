using UnityEngine;

namespace VRMeeting.NewLobby
{
    public static class NewLobbyUtils
    {
        // All-in-one headsets run the Android player; PC VR and desktop run the Windows / Mac players.
        public static bool IsAIOHeadsetDevice()
        {
            // Play mode in the editor reports the editor platform, so this is false there.
            return Application.platform == RuntimePlatform.Android;
        }
    }
}
