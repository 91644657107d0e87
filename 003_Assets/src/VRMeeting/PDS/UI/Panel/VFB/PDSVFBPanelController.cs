/*
 * Copies of four PDS panel types under the VFB namespace; as separate types, their enum values
 * need a cast to match the VRMeeting.PDS.UI.Panel ones.
 */
namespace VRMeeting.PDS.UI.Panel.VFB
{
    public enum AddressBookChatMessageItemType
    {
        None,
        System,
        User,
    }

    public enum ChatItemMode
    {
        General,
        SearchNote
    }

    public interface IRsrItem
    {
        int GetId();
        void SetId(int id);
    }

    internal enum ProfileStatus
    {
        Online,
        Idle,
        Away,
        Busy,
        BRB,
        DND,
        Offline,
        Unknown
    }
}
