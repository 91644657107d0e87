using System;
using PolyAndCode.UI;
using UnityEngine;
using VRMeeting.PDS.UI.Panel;

namespace Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Example
{
    /// <summary> Controller of one item (cell) of the example vertical list. </summary>
    public class AddressBookExampleListItemController : MonoBehaviour, ICell
    {
        [SerializeField]
        private AddressBookExampleListItemView exampleListItemView;

        public Action<ExampleListItem> selectedCallback;

        private ExampleListItem itemInfo;

        public void SetItemInfo(ExampleListItem item)
        {
            itemInfo = item;
            if (exampleListItemView == null || item == null)
            {
                return;
            }
            exampleListItemView.ShowStatusIcon(false);
            exampleListItemView.ShowAvatarIcon(true);
            exampleListItemView.ShowLocationIcon(false);
            exampleListItemView.SetNameText("Name: " + item.GetId());
            exampleListItemView.SetIdText("Id: " + item.GetId());
            exampleListItemView.SetLocationText("Location: ");
            exampleListItemView.SetCountText("Count: ");
        }

        public void OnItemPressed()
        {
            if (itemInfo != null)
            {
                selectedCallback?.Invoke(itemInfo);
            }
        }
    }
}
