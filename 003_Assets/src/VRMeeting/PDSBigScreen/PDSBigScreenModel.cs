/*
 * Holds the presenter state of one big screen. Setting the presenter ID immediately resolves and
 * caches the presenter's display name. The name is a snapshot taken at set time and is not
 * refreshed if the user later leaves or is renamed. The room creator flag is a plain stored value.
 */
using VRMeeting.Users;

namespace VRMeeting.PDSBigScreen
{
    public class PDSBigScreenModel
    {
        //the id of users who occupied this big screen.
        string presenterId;

        public string PresenterId
        {
            get { return presenterId; }
            // Assigning the ID is the only path that updates presenterName, even when the same ID
            // is assigned again.
            set
            {
                presenterId = value;
                UpdatePresenterNameById();
            }
        }

        //the name of presenter who own the big screen.
        string presenterName;

        public string PresenterName
        {
            get { return presenterName; }
        }

        //Is the presenter of this big screen the RoomCreator.
        bool isOccupiedByRoomCreator;

        public bool IsOccupiedByRoomCreator
        {
            get
            {
                return isOccupiedByRoomCreator;
            }

            set
            {
                isOccupiedByRoomCreator = value;
            }
        }

        /// <summary>
        /// Compares against the local user's profile ID, so a null or empty presenterId is never
        /// treated as the local user unless that profile ID is also empty.
        /// </summary>
        public bool IsPresenterMe()
        {
            return presenterId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
        }

        /// <summary>
        /// Resolution order: an empty ID gives an empty name, the local user gives their own
        /// profile name, an online user gives that user's profile name, and anything else logs a
        /// warning and gives "Unknown User".
        /// </summary>
        void UpdatePresenterNameById()
        {
            if (string.IsNullOrEmpty(presenterId))
            {
                presenterName = string.Empty;
                return;
            }

            if (IsPresenterMe())
            {
                presenterName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                return;
            }

            User temp = VRMeetingDataManager.instance.UsersData.GetOnlineUser(presenterId);

            if (null != temp)
            {
                presenterName = temp.Profile.Name;
            }
            else
            {
                UnityEngine.Debug.LogWarning("[PDSBigScreenModel::UpdatePresenterNameById] PresenterId: " + presenterId + " is no longer online.");

                presenterName = "Unknown User";
            }
        }
    }
}
