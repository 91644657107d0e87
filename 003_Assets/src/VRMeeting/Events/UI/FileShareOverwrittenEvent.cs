/*
 * Carries a single FileType value, readonly, set by the only constructor.
 */
namespace VRMeeting.Events.UI
{
    [System.Serializable]
    public class FileShareOverwrittenEvent
    {
        public readonly FileType fileType;

        public FileShareOverwrittenEvent(FileType fileType)
        {
            this.fileType = fileType;
        }
    }
}
