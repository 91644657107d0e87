/*
 * Wraps one SingleFileData record, which the constructor stores as given in a public, reassignable
 * field.
 */
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSPptDataPackage
    {
        public FileOpUiEvents.SingleFileData fileData;

        public PDSPptDataPackage(FileOpUiEvents.SingleFileData inFileData)
        {
            fileData = inFileData;
        }
    }
}
