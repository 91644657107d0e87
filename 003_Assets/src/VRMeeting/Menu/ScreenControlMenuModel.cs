/*
 * Holds who is presenting on the shared screen: an id, a display name and whether that id belongs
 * to the current user. Both the PresenterId setter and SetPresenter recompute isPresenterMe from
 * the id before any name lookup, because UpdatePresenterNameById reads that flag. SetPresenter
 * uses a given name and looks one up only when the name is null or empty.
 */
using System;

using UnityEngine;

namespace VRMeeting.Menu
{
    public class ScreenControlMenuModel
    {
        private string presenterId;
        private string presenterName;
        private bool isPresenterMe;

        public string PresenterId
        {
            get
            {
                return presenterId;
            }
            set
            {
                presenterId = value;
                // A null or empty id is never treated as the current user, and this flag must be
                // set before the name update below.
                isPresenterMe = !string.IsNullOrEmpty(value) &&
                    string.Equals(presenterId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                UpdatePresenterNameById();
            }
        }

        public string PresenterName
        {
            get { return presenterName; }
        }

        public bool IsPresenterMe
        {
            get { return isPresenterMe; }
        }

        public void SetPresenter(string id, string name)
        {
            presenterId = id;
            isPresenterMe = !string.IsNullOrEmpty(id) &&
                string.Equals(presenterId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);

            if (!string.IsNullOrEmpty(name))
            {
                presenterName = name;
            }
            else
            {
                UpdatePresenterNameById();
            }
        }

        /// <summary>
        /// Picks the name in this order: empty when there is no presenter, then the current user's
        /// own name, then an online user's name, and otherwise "Unknown User" with a warning.
        /// </summary>
        private void UpdatePresenterNameById()
        {
            if (string.IsNullOrEmpty(presenterId))
            {
                presenterName = string.Empty;
                return;
            }

            if (isPresenterMe)
            {
                presenterName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                return;
            }

            var presenter = VRMeetingDataManager.instance.UsersData.GetOnlineUser(presenterId);
            if (presenter != null)
            {
                presenterName = presenter.Profile.Name;
                return;
            }

            Debug.LogWarning("presenterId: " + presenterId + "is no longer online.");
            presenterName = "Unknown User";
        }
    }
}
