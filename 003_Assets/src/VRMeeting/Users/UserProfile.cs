namespace VRMeeting.Users
{
    public class UserProfile
    {
        private const string CHINA_LOCATION_CODE = "CN";

        public string Id;
        public string Name;
        public string TellemexId;
        public string TellemexToken;
        public string OrgId;
        public string OrgName;
        public string Location;

        public UserProfile()
        {
        }

        public UserProfile(string id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Accepts "CN", "CHN" or "CHINA" in any letter case, with surrounding spaces allowed. For
        /// example, " cn " gives true, and null or empty gives false.
        /// </summary>
        public bool IsLocationChina()
        {
            if (string.IsNullOrEmpty(Location))
            {
                return false;
            }

            // The invariant upper-casing keeps the result independent of the current culture.
            string location = Location.Trim().ToUpperInvariant();
            return location == CHINA_LOCATION_CODE || location == "CHN" || location == "CHINA";
        }
    }
}
