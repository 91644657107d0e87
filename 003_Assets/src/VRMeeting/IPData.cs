using System;
using UnityEngine;

namespace VRMeeting
{
    // Where the user connects from, as told by the meeting server (ip/getipdata).
    [Serializable]
    public class IPData
    {
        private const string CHINA_COUNTRY_CODE = "CN";

        public string CountryCode = string.Empty;
        public string CityName = string.Empty;
        public int UtcOffset = 0;
        public float Longitude = 0.0f;
        public float Latitude = 0.0f;

        /// <summary>
        /// NonSerialized keeps deserialization from setting this. Only SetData sets it to true.
        /// </summary>
        [NonSerialized]
        public bool IsInited = false;

        public bool IsContryCodeValid()
        {
            // Surrounding spaces are ignored, so " CN " is valid and a three-letter code is not.
            return !string.IsNullOrEmpty(CountryCode) && CountryCode.Trim().Length == 2;
        }

        public bool IsChina()
        {
            // The comparison ignores case, so "cn" counts as well.
            return IsContryCodeValid() && string.Equals(CountryCode.Trim(), CHINA_COUNTRY_CODE, StringComparison.OrdinalIgnoreCase);
        }

        public void SetData(IPData other)
        {
            if (other == null)
            {
                return;
            }
            // Null strings from the source become empty, so the checks above never see null.
            CountryCode = other.CountryCode ?? string.Empty;
            CityName = other.CityName ?? string.Empty;
            UtcOffset = other.UtcOffset;
            Longitude = other.Longitude;
            Latitude = other.Latitude;
            IsInited = true;
            Debug.Log("[IPData][SetData] country code: " + CountryCode);
        }
    }
}
