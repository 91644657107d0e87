using TMPro;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// View of one item of the example (and debug) vertical lists of the address book detail area:
    /// name, id, location and count texts with their icons.
    /// </summary>
    public class AddressBookExampleListItemView : MonoBehaviour
    {
        /// <summary>
        /// Every setter forwards to AddressBookCommonUtils. This view keeps no state beyond these
        /// references.
        /// </summary>
        [SerializeField] private GameObject statusIcon;
        [SerializeField] private GameObject avatarIcon;
        [SerializeField] private GameObject locationIcon;
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI idText;
        [SerializeField] private TextMeshProUGUI locationText;
        [SerializeField] private TextMeshProUGUI countText;

        /// <summary>
        /// The Show methods toggle the active state of whole icon objects, not just their images.
        /// </summary>
        public void ShowStatusIcon(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(statusIcon, show);
        }

        public void ShowAvatarIcon(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(avatarIcon, show);
        }

        public void ShowLocationIcon(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(locationIcon, show);
        }

        public void SetNameText(string text)
        {
            AddressBookCommonUtils.SetText(nameText, text);
        }

        public void SetIdText(string text)
        {
            AddressBookCommonUtils.SetText(idText, text);
        }

        public void SetLocationText(string text)
        {
            AddressBookCommonUtils.SetText(locationText, text);
        }

        public void SetCountText(string text)
        {
            AddressBookCommonUtils.SetText(countText, text);
        }
    }
}
