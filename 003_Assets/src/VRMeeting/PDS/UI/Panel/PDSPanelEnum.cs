/*
 * Profile statuses, chat and group list modes, chat item kinds, share states, and IRsrItem, an id
 * getter and setter pair for list items. ProfileStatus is internal, so it is visible only inside
 * its own assembly.
 */
namespace VRMeeting.PDS.UI.Panel
{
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

    public interface IRsrItem
    {
        int GetId();
        void SetId(int id);
    }

    public enum ChatItemMode
    {
        General,
        SearchNote
    }

    public enum AddressBookChatMessageItemType
    {
        None,
        System,
        User,
    }

    public enum GroupItemMode
    {
        General,
        Search,
    }

    public enum ShareState
    {
        Normal,
        Preview,
        Shared,
        Disabled,
    }
}
