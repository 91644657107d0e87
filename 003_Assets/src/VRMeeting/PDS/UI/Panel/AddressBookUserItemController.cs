using FriendGraph;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Base controller of a user item of the address book lists: keeps the shown user relationship and
    /// drives the head icon and the item width of its view.
    /// </summary>
    public class AddressBookUserItemController : MonoBehaviour
    {
        [SerializeField]
        protected AddressBookUserItemView addressBookUserItemView;

        protected IUserRelationship userRelationship;

        /// <summary>
        /// Returns an empty string, not null, when no user is set. GetUserIri does the same.
        /// </summary>
        public string GetUserPreferredName()
        {
            if (userRelationship != null)
            {
                return userRelationship.PreferredUsername;
            }
            return string.Empty;
        }

        public string GetUserIri()
        {
            if (userRelationship != null)
            {
                return userRelationship.Iri;
            }
            return string.Empty;
        }

        public void SetUser(IUserRelationship userRelationship)
        {
            // The relationship is kept even when null, and the getters then return empty strings.
            this.userRelationship = userRelationship;
            // A null user or an empty icon url shows the default icon, so the previous user's icon
            // never stays on a reused item.
            if (userRelationship == null || string.IsNullOrEmpty(userRelationship.HeadIconDataUrl))
            {
                addressBookUserItemView.SetHeadIconToDefault();
                return;
            }

            addressBookUserItemView.SetHeadIcon(userRelationship.HeadIconDataUrl);
        }

        /// <summary>
        /// itemNum is how many users share a row, 1 to 4. Any other value leaves the width as it
        /// is. For example, 3 gives the small width for three in a row, 266 by default.
        /// </summary>
        public void SetPreferredWidthSmall(int itemNum)
        {
            if (itemNum == 1)
            {
                addressBookUserItemView.SetPreferredWidthSmallOnePerson();
            }
            else if (itemNum == 2)
            {
                addressBookUserItemView.SetPreferredWidthSmallTwoPerson();
            }
            else if (itemNum == 3)
            {
                addressBookUserItemView.SetPreferredWidthSmallThreePerson();
            }
            else if (itemNum == 4)
            {
                addressBookUserItemView.SetPreferredWidthSmallFourPerson();
            }
        }

        /// <summary>
        /// Same as SetPreferredWidthSmall, but with the big widths. For example, 2 gives 600 by
        /// default.
        /// </summary>
        public void SetPreferredWidth(int itemNum)
        {
            if (itemNum == 1)
            {
                addressBookUserItemView.SetPreferredWidthBigOnePerson();
            }
            else if (itemNum == 2)
            {
                addressBookUserItemView.SetPreferredWidthBigTwoPerson();
            }
            else if (itemNum == 3)
            {
                addressBookUserItemView.SetPreferredWidthBigThreePerson();
            }
            else if (itemNum == 4)
            {
                addressBookUserItemView.SetPreferredWidthBigFourPerson();
            }
        }
    }
}
