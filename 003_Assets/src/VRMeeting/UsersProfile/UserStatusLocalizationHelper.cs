/*
 * Maps each user status to the localization key of its display name, which the drop-down header
 * and its items look up.
 */
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.UsersProfile
{
    class UserStatusLocalizationHelper : MonoBehaviour
    {
        public const string StringStatusOnline = "STRING_PersonalOffice_OwnerStatus_Online";
        public const string StringStatusAway = "STRING_PersonalOffice_OwnerStatus_Away";
        public const string StringStatusBusy = "STRING_PersonalOffice_OwnerStatus_Busy";
        public const string StringStatusDoNotDisturb = "STRING_PersonalOffice_OwnerStatus_DoNotDisturb";
        public const string StringStatusOffline = "STRING_PersonalOffice_OwnerStatus_Offline";

        /// <summary>
        /// BeRightBack shares the away key. Any other value returns an empty string, which callers
        /// still pass to the language lookup.
        /// </summary>
        public static string GetStatusString(UserStatus statusType)
        {
            switch (statusType)
            {
                case UserStatus.Online:
                    return StringStatusOnline;
                case UserStatus.BeRightBack:
                    return StringStatusAway;
                case UserStatus.Offline:
                    return StringStatusOffline;
                case UserStatus.Busy:
                    return StringStatusBusy;
                case UserStatus.DoNotDisturb:
                    return StringStatusDoNotDisturb;
                default:
                    return string.Empty;
            }
        }
    }
}
