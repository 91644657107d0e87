/*
 * Serializable shapes for saved contents: one record per entry with its id, account, room token,
 * name and creation time, and a wrapper holding an array of them.
 */
namespace VRMeeting.Data.SavedContents
{
    [System.Serializable]
    public class SingleSavedContentsModel
    {
        public long id;
        public string account;
        public string roomToken;
        public string name;
        public long createTime;

    }
    [System.Serializable]
    public class SingleSavedContentsModels
    {
        public SingleSavedContentsModel[] savedContents;
    }
}
