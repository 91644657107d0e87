namespace Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Debug
{
    /// <summary> One selected item of the debug grid; its id is the number of list items it opens. </summary>
    public class DebugGridItem : DebugListItem
    {
    }
}
