namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// View of one item of the debug vertical list of the address book detail area; laid out like the example list items.
    /// </summary>
    public class AddressBookDebugListItemView : AddressBookExampleListItemView
    {
    }
}
