using System;
using UnityEngine;

namespace Tellemex.Data
{
    /// <summary>
    /// A class of user profile. Obtained by Tellemex.Core.TellemexAPI.Account.RequestEntitlement()
    /// </summary>
    [Serializable]
    public class UserProfile
    {
        [SerializeField] public string userId;
        [SerializeField] public string accountId;
        /// <summary>
        /// accountEmail and accountPhoneNumber are separate from email, and ToString prints only
        /// email.
        /// </summary>
        [SerializeField] public string accountEmail;  //Newly incollated from getProfile
        [SerializeField] public string accountPhoneNumber; //Newly incollated from getProfile
        [SerializeField] public string firstName;
        [SerializeField] public string lastName;
        [SerializeField] public string username;
        [SerializeField] public string publicName;
        [SerializeField] public string email;
        [SerializeField] public string location;
        [SerializeField] public string picture;
        [SerializeField] public bool isVerified;
        [SerializeField] public string accountProvider;
        [SerializeField] public string ethereumPublicAddr;  // 取得首款 NFT 產品金鑰必須提供的 Ethereum 公開錢包地址
        /// <summary>
        /// Prints publicName, email, picture, isVerified, accountProvider and ethereumPublicAddr.
        /// The ids, first and last names, username, location and phone number are left out.
        /// </summary>
        public override string ToString() { return string.Format("{0} [{1}][{2}][{3}][{4}][{5}]", publicName, email, picture, isVerified, accountProvider, ethereumPublicAddr); }
    }
}
