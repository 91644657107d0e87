/*
 * Binds one IBusinessUser to a serialized AddressBookUserItemView and forwards display calls to
 * it. SetUser resolves the head icon URL, falling back to the signed-in user's URL when the row
 * shows that user. The width methods map an item count of 1 to 4 onto the matching view layout.
 * DisplayHeadIcon and DisplayDefaultHeadIcon switch between the real icon and the default one.
 * RefreshUserOnlineAndLocation schedules a delayed status and location request through a
 * coroutine, and only one can be pending at a time.
 */
using System.Collections;
using System.Collections.Generic;
using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Model;
using UnityEngine;
using VRMeeting.Altatro.BusinessCommunity;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookUserItemController : MonoBehaviour
    {
        [SerializeField]
        protected AddressBookUserItemView addressBookUserItemView;
        /// <summary>
        /// Starts true and is flipped only by DisplayHeadIcon and DisplayDefaultHeadIcon, so
        /// repeated calls in the same state do not reload the icon.
        /// </summary>
        private bool isDefaultHeadIcon = true;

        [SerializeField]
        private Collider contactItemCollider;

        /// <summary>
        /// While non-null, RefreshUserOnlineAndLocation ignores new requests; only the failure
        /// callback sets it back to null.
        /// </summary>
        IEnumerator refreshUserOnlineAndLocationCoroutine;
        protected IBusinessUser businessUser;

        /// <summary>
        /// Defaults to 3 seconds and is overwritten by each refresh request that is accepted.
        /// </summary>
        private float refreshUserOnlineAndLocationDelaySeconds = 3f;

        /// <summary>
        /// Relocalizes the view each time the row becomes active, since a language change may have
        /// happened while it was disabled.
        /// </summary>
        private void OnEnable()
        {
            addressBookUserItemView.ChangeLanguage();
        }

        private void OnDisable()
        {
        }

        public string GetUserPreferredName()
        {
            if (businessUser != null)
            {
                return businessUser.PreferredUsername;
            }
            return string.Empty;
        }

        public string GetUserIri()
        {
            if (businessUser != null)
            {
                return businessUser.Iri;
            }
            return string.Empty;
        }

        /// <summary>
        /// businessUser must not be null. When its URL is empty and its Iri matches the signed-in
        /// user's Iri, that user's URL is used; otherwise the default icon is shown and SetHeadIcon
        /// is skipped.
        /// </summary>
        public void SetUser(IBusinessUser businessUser)
        {
            this.businessUser = businessUser;
            
            string imageUrl = this.businessUser.HeadIconDataUrl;
            if (string.IsNullOrEmpty(imageUrl))
            {
                if (VRMeetingVFBCommunityManager.instance.Me.Iri == businessUser.Iri)
                {
                    imageUrl = VRMeetingVFBCommunityManager.instance.Me.HeadIconDataUrl;
                }
                else
                {
                    addressBookUserItemView.SetHeadIconToDefault();
                    return;
                }
            }

            addressBookUserItemView.SetHeadIcon(imageUrl);
        }

        /// <summary>
        /// Counts outside 1 to 4 leave the layout unchanged; SetPreferredWidth follows the same
        /// mapping with the big layouts.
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

        /// <summary>
        /// Uses businessUser.HeadIconDataUrl directly, without SetUser's fallback, so SetUser must
        /// have run first.
        /// </summary>
        public void DisplayHeadIcon()
        {
            if (isDefaultHeadIcon)
            {
                isDefaultHeadIcon = false;
                addressBookUserItemView.SetHeadIcon(businessUser.HeadIconDataUrl);
            }
        }

        public void DisplayDefaultHeadIcon()
        {
            if (!isDefaultHeadIcon)
            {
                isDefaultHeadIcon = true;
                addressBookUserItemView.SetHeadIconToDefault();
            }
        }

        public void EnableCollider(bool enable)
        {
            if (contactItemCollider != null)
            {
                contactItemCollider.enabled = enable;
            }
        }

        /// <summary>
        /// Waits for the delay, then requests online status and location for this single user with
        /// the "vfb" tag and the current Unix time in milliseconds. The success callback is empty,
        /// and the failure callback logs the error and releases the handle.
        /// </summary>
        private IEnumerator RefreshUserOnlineAndLocationCoroutine()
        {
            yield return new WaitForSeconds(refreshUserOnlineAndLocationDelaySeconds);

            VRMeetingVFBCommunityManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[] { businessUser },
                "vfb", System.DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (session, requestTime, response) => { },
                (session, requestTime, errorResponse) =>
                {
                    Debug.LogError(
                        "[AddressBookContactChooseItemController][RefreshUserOnlineAndLocationCoroutine][OnFailed] " +
                        errorResponse.Msg);
                    refreshUserOnlineAndLocationCoroutine = null;
                });
        }

        /// <summary>
        /// The new delay applies only if no refresh is already pending; otherwise the whole call is
        /// ignored.
        /// </summary>
        public void RefreshUserOnlineAndLocation(float delaySeconds)
        {
            if (refreshUserOnlineAndLocationCoroutine == null)
            {
                this.refreshUserOnlineAndLocationDelaySeconds = delaySeconds;
                refreshUserOnlineAndLocationCoroutine = RefreshUserOnlineAndLocationCoroutine();
                this.StartCoroutine(refreshUserOnlineAndLocationCoroutine);
            }
        }
    }
}
