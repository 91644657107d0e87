namespace Braribex.Magnet.Apis.Log
{
    /// <summary>An api manager that carries the identity of the calling client.</summary>
    public interface IIdentifiable
    {
        /// <summary>
        /// Returns an IIdentifiable so the call can be chained.
        /// </summary>
        IIdentifiable SetClientIdentity(ClientIdentityInfo clientIdentity);
    }
}
