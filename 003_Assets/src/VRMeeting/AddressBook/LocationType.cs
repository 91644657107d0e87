/*
 * Where a user can be; Unknown is zero, the default value.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace VRMeeting.AddressBook
{
    public enum LocationType
    {
        Unknown = 0,
        AtHome,
        Space,
        Meeting
    }
}
