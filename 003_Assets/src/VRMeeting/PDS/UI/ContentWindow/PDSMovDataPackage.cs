/*
 * Holds one video's file data plus a 360-mode flag; the constructor sets only the file data, so
 * the flag stays false until set.
 */
using static VRMeeting.Events.UI.FileOpUiEvents;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// 影片相關資料
    /// </summary>
    public class PDSMovDataPackage
    {
        public SingleFileData fileData;

        /// <summary>
        /// 是否要開 360 模式
        /// </summary>
        public bool isOpenWith360Mode;

        public PDSMovDataPackage(SingleFileData inFileData)
        {
            fileData = inFileData;
        }
    }
}
