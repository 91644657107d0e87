using UnityEngine;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice
    {
        // Results of downloading and loading one shared model.
        internal delegate void DownloadSuccessDelegate(byte[] inData, string inLandingPath, SharedModel sharedModel);
        /// <summary>
        /// askRetryDownload says whether a retry is offered. Network errors pass true and the
        /// mobile size error passes false.
        /// </summary>
        internal delegate void DownloadErrorDelegate(string msg, bool askRetryDownload, SharedModel sharedModel);
        /// <summary>
        /// rawModel is the created object. For polygon streaming it is the parent holding the
        /// streaming model.
        /// </summary>
        internal delegate void LoadSuccessDelegate(GameObject rawModel, SharedModel sharedModel);
        internal delegate void LoadErrorDelegate(string msg, SharedModel sharedModel);
        internal delegate void SaveSuccessDelegate(SharedModel sharedModel);
        internal delegate void SaveErrorDelegate(string msg, SharedModel sharedModel);
    }
}
