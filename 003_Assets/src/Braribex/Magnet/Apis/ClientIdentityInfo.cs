/*
 * Data holder for the client id and secret that the managers carry.
 */
namespace Braribex.Magnet.Apis
{
    public class ClientIdentityInfo
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }
}
