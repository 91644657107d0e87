using System.Linq;
using FriendGraph;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Altatro.BusinessCommunity;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    // The users of the room: the whole list when the panel opens, one more item when someone joins.
    public partial class PeopleAroundYouListController
    {
        private void GeneratePeopleAroundYouList()
        {
            // If the data manager is not ready, an error is logged and the current list is left
            // untouched.
            if (null == VRMeetingDataManager.instance || null == VRMeetingDataManager.instance.UsersData)
            {
                Debug.LogError("[PeopleAroundYouListController][GeneratePeopleAroundYouList] VRMeetingDataManager is not ready");
                return;
            }

            VRMeeting.Users.User[] homeUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            // An empty room sends no request, so the list and count keep their previous values.
            if (homeUsers == null || homeUsers.Length == 0)
            {
                Debug.Log("[PeopleAroundYouListController][GeneratePeopleAroundYouList] No user in room");
                return;
            }

            // Room users are mapped from profile id to IRI and sent in a single request.
            IUser[] users = homeUsers.Select(ele => ToUserInfo(ele.Profile.Id)).ToArray();
            VRMeetingVFBCommunityManager.instance.GetUsersInfoListWithAvatarIconUrl(users, "vfb", OnGetPeopleAroundYouUsersInfo, OnGetPeopleAroundYouUsersInfoError);
        }

        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            // Events without a user id are ignored.
            if (theEvent == null || string.IsNullOrEmpty(theEvent.userId))
            {
                Debug.LogError("[PeopleAroundYouListController][OnOtherPlayerJoinedRoom] theEvent or theEvent.userId is null");
                return;
            }

            Debug.Log("[PeopleAroundYouListController][OnOtherPlayerJoinedRoom] " + theEvent.userId + " joined room");
            // The joining user is fetched alone with separate callbacks, so the existing list is
            // not rebuilt.
            IUser[] users = new IUser[] { ToUserInfo(theEvent.userId) };
            VRMeetingVFBCommunityManager.instance.GetUsersInfoListWithAvatarIconUrl(users, "vfb", OnGetJoinedPlayerUsersInfo, OnGetJoinedPlayerUsersInfoError);
        }

        /// <summary>
        /// Only Iri is filled in.
        /// </summary>
        private static IUser ToUserInfo(string accountId)
        {
            return new FriendGraph.Model.UserInfo()
            {
                Iri = VRMeetingVFBCommunityManager.instance.GetUserIriByBRARIBEXAccount(accountId)
            };
        }
    }
}
