namespace Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Example
{
    /// <summary> Data of one item of the example vertical list: its id. </summary>
    public class ExampleListItem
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
