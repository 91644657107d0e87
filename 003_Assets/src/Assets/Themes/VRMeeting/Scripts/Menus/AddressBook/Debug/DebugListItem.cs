namespace Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Debug
{
    /// <summary> Data of one item of the debug vertical list: its id. </summary>
    public class DebugListItem
    {
        private int id;

        public void SetId(int id)
        {
            this.id = id;
        }

        public int GetId()
        {
            return id;
        }
    }
}
