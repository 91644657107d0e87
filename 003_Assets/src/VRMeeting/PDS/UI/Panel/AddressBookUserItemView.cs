using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Base view of a user item of the address book lists: the head icon (downloaded from its url, or the
    /// default one) and the item width by how many users a row holds.
    /// </summary>
    public class AddressBookUserItemView : MonoBehaviour
    {
        [SerializeField]
        protected Image headIcon = null;
        [SerializeField]
        protected Sprite defaultHeadIcon = null;
        [SerializeField]
        protected LayoutElement itemLayoutElement = null;

        /// <summary>
        /// Holds one entry per count of users in a row: index 0 for one user, index 3 for four. The
        /// defaults split the one-user width evenly, so 800 / 3 gives about 266. Values serialized
        /// in the prefab take the place of these.
        /// </summary>
        [Header("Preferred width, small items (one to four in a row)")]
        [SerializeField]
        protected float[] smallPreferredWidths = { 800.0f, 400.0f, 266.0f, 200.0f };
        [Header("Preferred width, big items (one to four in a row)")]
        [SerializeField]
        protected float[] bigPreferredWidths = { 1200.0f, 600.0f, 400.0f, 300.0f };

        [SerializeField]
        protected GameObject rsrMsgHeadIconUserProfileDialog = null;

        /// <summary>
        /// The url of the icon last asked for. It is empty while the default icon shows. A download
        /// that finishes late is applied only while its url still matches.
        /// </summary>
        private string headIconUrl = string.Empty;

        // The profile card shown when hovering the head icon of a chat message.
        public virtual void ShowRsrMsgHeadIconUserProfileDialog(FriendGraph.Business.IBusinessUser user)
        {
            // The card opens only for a non-null user. A card that is already open is left as is.
            if (null != rsrMsgHeadIconUserProfileDialog && null != user && !rsrMsgHeadIconUserProfileDialog.activeSelf)
            {
                rsrMsgHeadIconUserProfileDialog.SetActive(true);
            }
        }

        public virtual void HideRsrMsgHeadIconUserProfileDialog()
        {
            if (null != rsrMsgHeadIconUserProfileDialog && rsrMsgHeadIconUserProfileDialog.activeSelf)
            {
                rsrMsgHeadIconUserProfileDialog.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing here. Items with localized text override it.
        /// </summary>
        public virtual void ChangeLanguage()
        {
        }

        public virtual void SetHeadIconToDefault()
        {
            // Clearing the url makes a pending download for an earlier url get dropped when it
            // arrives.
            headIconUrl = string.Empty;
            if (null != headIcon)
            {
                headIcon.sprite = defaultHeadIcon;
            }
        }

        public virtual void SetHeadIcon(string inUrl)
        {
            if (null == headIcon)
            {
                return;
            }

            // Without a url or the download manager, the default icon is shown.
            if (string.IsNullOrEmpty(inUrl) || null == VRMeetingImageDownloadManager.instance)
            {
                SetHeadIconToDefault();
                return;
            }

            // Set before the cache check and the download, so that the download callback can
            // compare against it.
            headIconUrl = inUrl;
            // A texture already cached is applied at once, with no download.
            Texture2D texture = VRMeetingImageDownloadManager.instance.GetTexture(inUrl);
            if (null != texture)
            {
                ApplyHeadIcon(texture);
                return;
            }

            // On failure only the error is logged, and the icon keeps the sprite it showed before.
            VRMeetingImageDownloadManager.instance.DownloadImage(inUrl, VRMeetingImageDownloadManager.ResizeLevel.Width_256,
                (string url, Texture2D downloaded) =>
                {
                    // The item may show another user by now.
                    if (this != null && url == headIconUrl)
                    {
                        // this != null uses Unity's null check, which is false once the component
                        // has been destroyed.
                        ApplyHeadIcon(downloaded);
                    }
                },
                (string error) =>
                {
                    Debug.LogError("[AddressBookUserItemView][SetHeadIcon] Download head icon failed : " + error);
                });
        }

        public void SetPreferredWidthSmallOnePerson() { SetPreferredWidth(smallPreferredWidths, 1); }
        public void SetPreferredWidthSmallTwoPerson() { SetPreferredWidth(smallPreferredWidths, 2); }
        public void SetPreferredWidthSmallThreePerson() { SetPreferredWidth(smallPreferredWidths, 3); }
        public void SetPreferredWidthSmallFourPerson() { SetPreferredWidth(smallPreferredWidths, 4); }
        public void SetPreferredWidthBigOnePerson() { SetPreferredWidth(bigPreferredWidths, 1); }
        public void SetPreferredWidthBigTwoPerson() { SetPreferredWidth(bigPreferredWidths, 2); }
        public void SetPreferredWidthBigThreePerson() { SetPreferredWidth(bigPreferredWidths, 3); }
        public void SetPreferredWidthBigFourPerson() { SetPreferredWidth(bigPreferredWidths, 4); }

        protected static void SetGameObjectActive(GameObject inGameObject, bool inActive)
        {
            AddressBookCommonUtils.SetGameObjectActive(inGameObject, inActive);
        }

        private void ApplyHeadIcon(Texture2D inTexture)
        {
            if (null == headIcon || null == inTexture)
            {
                return;
            }
            // Makes a new sprite on every call, covering the whole texture with its pivot at the
            // bottom left corner.
            headIcon.sprite = Sprite.Create(inTexture, new Rect(0, 0, inTexture.width, inTexture.height), Vector2.zero);
        }

        private void SetPreferredWidth(float[] inWidths, int inPersonCount)
        {
            // inPersonCount is 1-based, so 4 reads index 3. A count outside the array leaves the
            // width unchanged.
            if (null == itemLayoutElement || null == inWidths || inPersonCount < 1 || inPersonCount > inWidths.Length)
            {
                return;
            }
            itemLayoutElement.preferredWidth = inWidths[inPersonCount - 1];
        }
    }
}
