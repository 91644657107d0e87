/*
 * Data holders for account state: the live signed-in profile, the record kept between sessions,
 * enterprise organization and app entries, and a service token. AccountProfileSave.IsValidData
 * accepts a saved record only when it is wholly empty or has every required string set, so a
 * partly written record is rejected.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using UnityEngine;

namespace CommonComponent
{
    [Serializable]
    public class AccountProfile
    {
        public string AccessToken { get; set; }

        public string PublicId { get; set; }

        public string PublicName { get; set; }

        public string LanguageCode { get; set; }

        public string Mail { get; set; }

        public bool KeepInfo { get; set; }

        public string Location { get; set; }

        public bool IsEnterpriseUser { get; set; }

        /// <summary>
        /// Not initialized here, so it stays null until assigned; GetUserOrgList hands this
        /// reference out unchanged.
        /// </summary>
        public List<EnterpriseOrgInfo> OrgList {get;set;}

        public List<EnterpriseAppInfo> AppList { get; set; }
    }

    [Serializable]
    public class AccountProfileSave
    {
        public string RefreshToken { get; set; }

        public string Token { get; set; }

        public string PublicId { get; set; }

        public string PublicName { get; set; }

        public string Mail { get; set; }

        public bool KeepInfo { get; set; }

        public Int64 nExpiredTime { get; set; }

        public string Location { get; set; }

        public bool IsEnterpriseUser { get; set; }

        public string AccountId { get; set; }

        public string StaySigninExpiredDate { get; set; }

        /// <summary>
        /// Checks seven strings: RefreshToken, Token, PublicId, PublicName, Location, AccountId and
        /// StaySigninExpiredDate; Mail, KeepInfo, nExpiredTime and IsEnterpriseUser play no part.
        /// For example, with both tokens set but AccountId empty, the first test fails and the
        /// second returns false.
        /// </summary>
        public bool IsValidData()
        {
            // empty object
            if (string.IsNullOrEmpty(RefreshToken) && string.IsNullOrEmpty(Token) && string.IsNullOrEmpty(PublicId)
                && string.IsNullOrEmpty(PublicName) && string.IsNullOrEmpty(Location) && string.IsNullOrEmpty(AccountId)
                 && string.IsNullOrEmpty(StaySigninExpiredDate) )
                return true;

            if (string.IsNullOrEmpty(RefreshToken) || string.IsNullOrEmpty(Token) || string.IsNullOrEmpty(PublicId)
                || string.IsNullOrEmpty(PublicName) || string.IsNullOrEmpty(Location) || string.IsNullOrEmpty(AccountId)
                || string.IsNullOrEmpty(StaySigninExpiredDate) )
                return false;

            return true;
        }

    }

    [Serializable]
    public class EnterpriseOrgInfo
    {
        public string name { get; set; }

        public string organizationId { get; set; }

        public string country { get; set; }
    }

    [Serializable]
    public class EnterpriseAppInfo
    {
        public string title { get; set; }

        public string id { get; set; }
    }

    [Serializable]
    public class ServiceTokenInfo
    {
        /// <summary>
        /// Plain public fields rather than auto-properties; Unity's serializer reads fields and
        /// skips properties.
        /// </summary>
        public string accessToken;

        public int expiresIn;
    }
}
