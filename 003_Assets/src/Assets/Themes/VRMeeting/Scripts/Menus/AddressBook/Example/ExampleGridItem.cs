using UnityEngine;

namespace Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Example
{
    /// <summary> One item of the example grid; its id is the number of list items it opens. </summary>
    public class ExampleGridItem : MonoBehaviour
    {
        [SerializeField]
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
