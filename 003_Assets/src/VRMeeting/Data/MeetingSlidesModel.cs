/*
 * Request and response shapes for file upload and download, shared slides, per-screen PDF and HLS
 * video control, personal notes, meeting tables, host control and meeting-minutes recording. Most
 * request types extend ClientVersionData and carry a meeting token. The slides types build on each
 * other by inheritance, each level adding fields such as a page index, a uid, a share flag, PDF
 * offsets and scale, or a player seek position. Parallel Screens variants add a screen index.
 */
using UnityEngine;

namespace VRMeeting.Data
{
    [System.Serializable]
    public class FileAndTokenData : ClientVersionData
    {
        public string token;
        public string uploadFolder;
        public string filepath;
        public string underFolder;
        public string tellemexId;

        /// <summary>
        /// Returns the text after the last '/' in filepath. For "docs/a/b.pdf" the index is 6,
        /// giving Substring(7, 5) = "b.pdf". With no slash, LastIndexOf returns -1 and the whole
        /// path comes back. A null filepath throws.
        /// </summary>
        public string GetFileName()
        {
            int iIndexStart = filepath.LastIndexOf('/');
            return filepath.Substring(iIndexStart + 1, filepath.Length - iIndexStart - 1);
        }
    }

    /// <summary>
    /// Like FileAndTokenData, but carries the file content itself as a byte array instead of a
    /// path.
    /// </summary>
    [System.Serializable]
    public class RawDataAndTokenData : ClientVersionData
    {
        public string token;
        public string filename;
        public string folder;
        public string underFolder;
        public byte[] data;
    }

    [System.Serializable]
    public class SlidesControlModel : FileAndTokenData
    {
        public int PageIndex;

    }

    [System.Serializable]
    public class FileNameTokenUid : SlidesControlModel
    {
        public string Uid;
    }

    /// <summary>
    /// Holds only a file name; unlike most requests here it carries neither a token nor the client
    /// version.
    /// </summary>
    [System.Serializable]
    public class DeleteFileInputData
    {
        public string filename;
    }

    /// <summary>
    /// This branch derives from SlidesControlModel directly, not from FileNameTokenUid. It
    /// therefore declares its own Uid, and the share flag, PDF offsets and seek position are
    /// declared again along this branch.
    /// </summary>
    [System.Serializable]
    public class FileNameTokenUidScreens : SlidesControlModel
    {
        public string Uid;
        public int screenIndex;
    }

    [System.Serializable]
    public class FileNameTokenUidWithShare : FileNameTokenUid
    {
        public bool IsShare;
    }

    /// <summary>
    /// The field names moveX, moveY and scale match those in PdfFileData.
    /// </summary>
    [System.Serializable]
    public class FilePdfInputData : FileNameTokenUidWithShare
    {
        public float moveX;
        public float moveY;
        public float scale;
    }

    [System.Serializable]
    public class FileNameTokenUidWithShareScreens : FileNameTokenUidScreens
    {
        public bool IsShare;
    }

    [System.Serializable]
    public class FilePdfInputDataScreens : FileNameTokenUidWithShareScreens
    {
        public float moveX;
        public float moveY;
        public float scale;
    }

    [System.Serializable]
    public class HLSSlidesControlModel : FileNameTokenUid
    {
        public double playerSeekPosition;
    }

    [System.Serializable]
    public class HLSSlidesControlModelScreens : FileNameTokenUidScreens
    {
        public double playerSeekPosition;
    }

    [System.Serializable]
    public class DownloadLogoFileInputData : ClientVersionData
    {
        public string token;
        public bool isDark;
    }

    #region Personal Note 个人笔记 相关

    [System.Serializable]
    public class GetPersonalNoteContentModel : ClientVersionData
    {
        public string Token;    //会议口令
        public string UnderFolder;
    }

    [System.Serializable]
    public class GetPersonalNoteContentResultModel
    {
        public string content;  //笔记内容
        public string underFolder;  //旧系统folder
    }

    [System.Serializable]
    public class AppendPersonalNoteContentModel : ClientVersionData
    {
        public string Content;  //笔记内容
        public string Token;    //会议口令
        public string Folder;
        public string UnderFolder;
    }

    [System.Serializable]
    public class ClearPersonalNoteContentModel : ClientVersionData
    {
        public string Token;    //会议口令
        public string UnderFolder;
    }

    #endregion Personal Note 个人笔记 相关

    #region meeting table 会议桌 相关

    [System.Serializable]
    public class GetMeetingTablesInputModel : ClientVersionData
    {
        public string token;
    }

    [System.Serializable]
    public class ShareMeetingTableInputModel : ClientVersionData
    {
        public string token;
        public int tableIndex;
        public string userGuid;
        public int shape;
        public int size;
    }

    [System.Serializable]
    public class EnterSeatOfTableInputModel : ClientVersionData
    {
        public string token;
        public int tableIndex;
        public int seatIndex;
        /// <summary>
        /// Enter后，用此ID查找需要Enter此Table的User
        /// </summary>
        public string userGuid;
    }

    [System.Serializable]
    public class GetHostControlInputModel : ClientVersionData
    {
        public string token;
    }

    [System.Serializable]
    public class SetHostControlInputModel : ClientVersionData
    {
        public string token;
        public string data;
        public string hostCode;
    }

    [System.Serializable]
    public class SetHostControlIndividualInputModel : ClientVersionData
    {
        public string token;
        public string hostCode;
        public string[] slaveUserIds;
        public bool isLock;
    }

    [System.Serializable]
    public class GetHostControleIndividualInputModel : ClientVersionData
    {
        public string token;
        public string[] slaveUserIds;
    }

    [System.Serializable]
    public class CheckHostCodeModel : ClientVersionData
    {
        public string token;
        public string hostCode;
    }
    #endregion meeting table 会议桌 相关

    #region Meeting Minutes 會議記錄 相關

    /// <summary>
    /// Carries the recorded audio bytes inline in FileToUpload, together with naming, folder and
    /// language fields.
    /// </summary>
    [System.Serializable]
    public class MeetingMinutesAudioWithTokenData : ClientVersionData
    {
        public string Token;
        public string Folder;
        public string UnderFolder;
        public string Filename;
        public string UserName;
        public string LanguageCode;
        public string AtlLangCode1;
        public string AtlLangCode2;
        public byte[] FileToUpload;
    }


    [System.Serializable]
    public class SetMeetingMinutesStatusData : ClientVersionData
    {
        public string token;
        public bool start;
        public long timeSpan;
    }

    [System.Serializable]
    public class GetMeetingMinutesStatusData : ClientVersionData
    {
        public string token;
    }

    /// <summary>
    /// Recording state for one meeting token: whether recording is on, the start and end
    /// timestamps, and the remaining time.
    /// </summary>
    [System.Serializable]
    public class MeetingMinuteRoomStatusModelDb
    {
        public long id;
        public string token;
        public bool isRecording;
        public long startRecordingTimeStamp;
        public long endRecordingTimeStamp;
        public long remainingTime;
    }

    #endregion Meeting Minutes 會議記錄 相關

    /// <summary>
    /// Holds a status payload as a string in data, tied to one screen index.
    /// </summary>
    [System.Serializable]
    public class PdfStatusDataWithScreenIndex
    {
        public long id;
        public string token;
        public string data;
        public int screenIndex;
    }

}
