/*
 * A property bag of a user's account details: names, two email fields, an identifier, a region, a
 * provider type, a verified flag, and a profile image held as a UserImageInfo.
 */
namespace Braribex.Magnet.Apis
{
    public class UserInternalDetailsInfo
    {
        public string ContactEmail { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string Id { get; set; }

        public string LastName { get; set; }

        public string Name { get; set; }

        public UserImageInfo ProfileImage { get; set; }

        public UserProviderType Provider { get; set; }

        public string PublicName { get; set; }

        public string RegionId { get; set; }

        public bool Verified { get; set; }
    }
}
