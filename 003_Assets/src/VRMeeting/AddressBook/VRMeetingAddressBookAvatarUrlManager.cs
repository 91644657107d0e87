/*
 * Caches avatar head-icon and snapshot URLs per account and serves them back by account or by IRI.
 * A caller first runs GetUserAvatarData with IRIs or account ids. The reply is parsed, and each
 * avatar's two URLs are written into two dictionaries keyed by the avatar's TellemexId. Only then
 * does successCallback fire. Lookups by IRI reduce the IRI to its last path segment and read the
 * same dictionaries. Any URL not cached comes back as an empty string.
 */
using FriendGraph.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRMeeting.Session;

namespace VRMeeting.AddressBook
{
    public class VRMeetingAddressBookAvatarUrlManager : MonoBehaviour
    {

        #region singleton

        private static VRMeetingAddressBookAvatarUrlManager vRMeetingAddressBookAvatarUrlManager;
        /// <summary>
        /// The scene is searched only when the cached reference tests false. Unity's overloaded
        /// bool check also treats a destroyed component as false, so a new search runs. If no
        /// active instance exists, a warning is logged and null is returned.
        /// </summary>
        public static VRMeetingAddressBookAvatarUrlManager instance
        {
            get
            {
                if (!vRMeetingAddressBookAvatarUrlManager)
                {
                    vRMeetingAddressBookAvatarUrlManager = FindObjectOfType(typeof(VRMeetingAddressBookAvatarUrlManager)) as VRMeetingAddressBookAvatarUrlManager;

                    if (!vRMeetingAddressBookAvatarUrlManager)
                    {
                        Debug.LogWarning("[VRMeetingAddressBookAvatarUrlManager] There need to be one active VRMeetingAddressBookAvatarUrlManager script on a GameObject in your scene.");
                    }
                }
                return vRMeetingAddressBookAvatarUrlManager;
            }
        }

        /// <summary>
        /// Keyed by the TellemexId from the service reply. Entries are added or overwritten on each
        /// fetch and never removed here, so old URLs persist until replaced.
        /// </summary>
        public Dictionary<string, string> userAccountAndHeadIconUrlDictionary = new Dictionary<string, string>();
        public Dictionary<string, string> userAccountAndSnapshotDataUrlDictionary = new Dictionary<string, string>();

        #endregion singleton

        #region account and avatar logic


        private string GetBRARIBEXAccountByIri(string userIri)
        {

            string braribexAccount = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(userIri))
                {
                    var iriSplit = new Uri(userIri).Segments;
                    braribexAccount = iriSplit.Last();
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"[VRMeetingAddressBookAvatarUrlManager][GetBRARIBEXAccountByIri] Exception: {e.Message}");
                return string.Empty;
            }
            return braribexAccount;
        }

        /// <summary>
        /// Each IRI maps to exactly one entry, unresolvable ones as empty strings, so the array
        /// keeps the caller's order and length.
        /// </summary>
        public void GetUserAvatarData(List<string> iris, Action successCallback, Action<string> failedCallback)
        {
            var accounts = new List<string>();
            foreach (var iri in iris)
            {
                accounts.Add(GetBRARIBEXAccountByIri(iri));
            }

            GetUserAvatarData(accounts.ToArray(), successCallback, failedCallback);
        }

        /// <summary>
        /// A null or empty array fails at once through failedCallback, and no request is sent.
        /// </summary>
        public void GetUserAvatarData(string[] userAccountIds, Action successCallback,Action<string> failedCallback)
        {
            if(userAccountIds == null || userAccountIds.Length == 0)
            {
                Debug.LogError($"[VRMeetingAddressBookAvatarUrlManager][GetUserAvatarData] Accounts are null.");
                failedCallback?.Invoke("Empty account");
                return;
            }

            VrMeetingWebServiceHelper vrHelper = new VrMeetingWebServiceHelper();

            NewGenAvatarAccountData newGenAvatarAccountData = new NewGenAvatarAccountData()
            {
                AccountIds = userAccountIds,
                IncludeEncryptedAvatar = true
            };

            vrHelper.GetCurrentAvatarListRequest(newGenAvatarAccountData,
                new CallbackDefs.StringDelegate(inStr => {
                    AvatarList avatarList = new AvatarList();
                    try
                    {
                        // A parse failure reports the exception message and returns before any
                        // cache entry changes, so successCallback does not run.
                        avatarList.data = JsonUtility.FromJson<AvatarList.Data>(inStr);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"[VRMeetingAddressBookAvatarUrlManager][GetUserAvatarData][OnGetUserAvatarDataCompleted] {e.Message}");
                        failedCallback?.Invoke(e.Message);
                        return;
                    }


                    // Both URLs of every returned avatar are stored before successCallback runs.
                    // Code in that callback can therefore read them straight away through the
                    // getters.
                    foreach (var avatar in avatarList.data.Avatars)
                    {
                        UpdateUserAvatarHeadIconUrl(avatar.TellemexId, avatar.HeadIconDataUrl);
                        UpdateUserAvatarSnapshotUrl(avatar.TellemexId, avatar.SnapshotDataUrl);
                    }

                    successCallback?.Invoke();
                }), 
                new CallbackDefs.StringDelegate(inErr => {
                    Debug.LogError($"[VRMeetingAddressBookAvatarUrlManager][GetUserAvatarData][OnGetUserAvatarDataFailed] {inErr}");
                    failedCallback?.Invoke(inErr);
                }));
        }

        /// <summary>
        /// Resolves the IRI with the same last-segment rule used when fetching, then reads the
        /// head-icon cache.
        /// </summary>
        public string GetUserAvatarHeadIconUrlByIri(string iri)
        {
            return GetUserAvatarHeadIconUrl(GetBRARIBEXAccountByIri(iri));
        }
        /// <summary>
        /// A missing account returns string.Empty rather than null. Callers cannot tell "not
        /// fetched yet" from "no URL cached".
        /// </summary>
        public string GetUserAvatarHeadIconUrl(string account)
        {
            if (userAccountAndHeadIconUrlDictionary.ContainsKey(account))
            {
                return userAccountAndHeadIconUrlDictionary[account];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same resolution as the head-icon lookup, but it reads the snapshot cache.
        /// </summary>
        public string GetUserAvatarSnapshotUrlByIri(string iri)
        {
            return GetUserAvatarSnapshotUrl(GetBRARIBEXAccountByIri(iri));
        }
        public string GetUserAvatarSnapshotUrl(string account)
        {
            if (userAccountAndSnapshotDataUrlDictionary.ContainsKey(account))
            {
                return userAccountAndSnapshotDataUrlDictionary[account];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Adds the account or replaces its URL. Skipping equal values leaves the stored result
        /// unchanged, so the net effect is a plain upsert.
        /// </summary>
        public void UpdateUserAvatarHeadIconUrl(string account,string newUrl)
        {
            if (userAccountAndHeadIconUrlDictionary.ContainsKey(account))
            {
                if (userAccountAndHeadIconUrlDictionary[account] != newUrl)
                {
                    userAccountAndHeadIconUrlDictionary[account] = newUrl;
                }
            }
            else
            {
                userAccountAndHeadIconUrlDictionary.Add(account, newUrl);
            }
        }

        /// <summary>
        /// Upsert for the snapshot cache, following the same rule as the head-icon update.
        /// </summary>
        public void UpdateUserAvatarSnapshotUrl(string account, string newUrl)
        {
            if (userAccountAndSnapshotDataUrlDictionary.ContainsKey(account))
            {
                if (userAccountAndSnapshotDataUrlDictionary[account] != newUrl)
                {
                    userAccountAndSnapshotDataUrlDictionary[account] = newUrl;
                }
            }
            else
            {
                userAccountAndSnapshotDataUrlDictionary.Add(account, newUrl);
            }
        }

        #endregion account and avatar logic
    }

}
