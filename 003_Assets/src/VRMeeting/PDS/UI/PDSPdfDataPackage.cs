using static VRMeeting.Events.UI.FileOpUiEvents;

namespace VRMeeting.PDS.UI
{
    /// <summary> Open data of a pdf content window: the cloud file it shows. </summary>
    public class PDSPdfDataPackage
    {
        public SingleFileData fileData;

        /// <summary>
        /// Keeps the given file data as passed; null is not checked.
        /// </summary>
        public PDSPdfDataPackage(SingleFileData inFileData)
        {
            fileData = inFileData;
        }
    }
}
