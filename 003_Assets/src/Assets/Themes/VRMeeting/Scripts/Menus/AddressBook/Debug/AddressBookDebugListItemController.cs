using System;
using UnityEngine;
using VRMeeting.PDS.UI.Panel;

namespace Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Debug
{
    /// <summary> Controller of one item of the debug vertical list; pressing it opens the item as a grid item (its id is the count of the next list). </summary>
    public class AddressBookDebugListItemController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookDebugListItemView debugListItemView;

        public Action<DebugGridItem> selectedCallback;

        private DebugListItem itemInfo;

        public void SetItemInfo(DebugListItem item)
        {
            itemInfo = item;
            if (debugListItemView == null || item == null)
            {
                return;
            }
            debugListItemView.SetNameText("Name: " + item.GetId());
            debugListItemView.SetIdText("Id: " + item.GetId());
        }

        public void OnItemPressed()
        {
            if (itemInfo != null)
            {
                DebugGridItem gridItem = new DebugGridItem();
                gridItem.SetId(itemInfo.GetId());
                selectedCallback?.Invoke(gridItem);
            }
        }
    }
}
