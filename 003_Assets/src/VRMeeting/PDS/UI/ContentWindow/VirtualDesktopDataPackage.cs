using System;
using VRMeeting.RemoteDesktop;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// What a virtual desktop window shows: a local monitor, a conference call screen or a remote desktop screen;
    /// also the generic data of the published window.
    /// </summary>
    [Serializable]
    public class VirtualDesktopDataPackage
    {
        public int textureWidth;
        public int textureHeight;
        public int monitorId;
        public bool isConferenceCall;
        public bool useAgora;
        public bool isRemoteDesktop;
        public bool enableEncryption;
        public RemoteDesktopManager.RemoteDesktopData rdData;

        /// <summary>
        /// Lets a serializer create the object before it fills the fields.
        /// </summary>
        public VirtualDesktopDataPackage()
        {
        }

        /// <summary>
        /// rdData is optional and stays null when the caller does not pass it.
        /// </summary>
        public VirtualDesktopDataPackage(int inTextureWidth, int inTextureHeight, int inMonitorId, bool inIsConferenceCall,
            bool inUseAgora, bool inIsRemoteDesktop, bool inEnableEncryption, RemoteDesktopManager.RemoteDesktopData inRdData = null)
        {
            textureWidth = inTextureWidth;
            textureHeight = inTextureHeight;
            monitorId = inMonitorId;
            isConferenceCall = inIsConferenceCall;
            useAgora = inUseAgora;
            isRemoteDesktop = inIsRemoteDesktop;
            enableEncryption = inEnableEncryption;
            rdData = inRdData;
        }
    }
}
