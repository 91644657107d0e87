/*
 * Bundles one file's data from the file-operation UI events into a single package for the PDF
 * content window.
 */
using UnityEngine;

using VRMeeting.Events.UI;

namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>
    /// Pdf窗口应用的数据包
    /// </summary>
    public class NORVATECPdfDataPackage
    {
        /// <summary>
        /// 文件总数据
        /// </summary>
        public FileOpUiEvents.SingleFileData fileData;

        /// <summary>
        /// Stores the given file data as passed, without any validation.
        /// </summary>
        public NORVATECPdfDataPackage(FileOpUiEvents.SingleFileData inFileData)
        {
            fileData = inFileData;
        }
    }
}
