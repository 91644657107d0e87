/*
 * A chat over business users that exposes its note as an IBusinessNote.
 */
using Newtonsoft.Json;

namespace FriendGraph.Business
{
    public interface IBusinessChat : IChatBase<IBusinessUser>
    {
        IBusinessNote Note { get; }
    }

}
