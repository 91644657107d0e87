using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// Transcribe part of the roles and permissions panel: shown only where transcribing is available,
    /// its button usable by the hosts and the space owners.
    /// </summary>
    public class TranscribeUIController : MonoBehaviour
    {
        [SerializeField] private GameObject transcribeRoot = null;
        [SerializeField] private Button transcribeButton = null;

        private readonly Dictionary<string, VfbOwnerInfoBasic> spaceOwners = new Dictionary<string, VfbOwnerInfoBasic>();
        private readonly HashSet<string> otherHosts = new HashSet<string>();
        private bool meIsHost = false;
        private bool isAvailable = false;

        public bool CanTranscribe
        {
            get { return isAvailable && (meIsHost || IsSpaceOwner(MyUserId)); }
        }

        // The hosts in the room (but me), who may start the transcription too.
        public IEnumerable<string> OtherHosts
        {
            get { return otherHosts; }
        }

        public void Initialize(Dictionary<string, VfbOwnerInfoBasic> spaceOwnerMap, bool isMeHost, bool isTranscribeAvailable)
        {
            // The owners are copied, so later changes to the caller's map are not seen here.
            spaceOwners.Clear();
            if (spaceOwnerMap != null)
            {
                foreach (var pair in spaceOwnerMap)
                {
                    spaceOwners[pair.Key] = pair.Value;
                }
            }
            // Other hosts are dropped on every Initialize, so callers must report them again
            // through SetOthersIsHost afterwards.
            otherHosts.Clear();
            meIsHost = isMeHost;
            isAvailable = isTranscribeAvailable;
            Refresh();
        }

        public void SetIsHost(bool isHost)
        {
            meIsHost = isHost;
            Refresh();
        }

        public void SetOthersIsHost(string userId, bool isHost)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }

            // Adding an id twice or removing an unknown id changes nothing. No Refresh is needed
            // here because the button depends only on my own role.
            if (isHost)
            {
                otherHosts.Add(userId);
            }
            else
            {
                otherHosts.Remove(userId);
            }
        }

        private void Refresh()
        {
            // The root is only touched when its active state differs from isAvailable.
            if (transcribeRoot != null && transcribeRoot.activeSelf != isAvailable)
            {
                transcribeRoot.SetActive(isAvailable);
            }
            if (transcribeButton != null)
            {
                transcribeButton.interactable = CanTranscribe;
            }
        }

        private bool IsSpaceOwner(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return false;
            }

            // A user counts as an owner if the id matches the acc_id of any non-null owner entry
            // or any key of the map.
            foreach (var owner in spaceOwners.Values)
            {
                if (owner != null && owner.acc_id == userId)
                {
                    return true;
                }
            }
            return spaceOwners.ContainsKey(userId);
        }

        private static string MyUserId
        {
            get
            {
                var usersData = VRMeetingDataManager.instance != null ? VRMeetingDataManager.instance.UsersData : null;
                // This is null when the data manager, users data, Me or Profile is missing.
                return (usersData != null && usersData.Me != null && usersData.Me.Profile != null) ? usersData.Me.Profile.Id : null;
            }
        }
    }
}
