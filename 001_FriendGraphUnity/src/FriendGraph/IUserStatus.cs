namespace FriendGraph
{
    public interface IUserStatus : IUserUploadSetting, IUserSearchable, IShowOnlineStatus, IShowOnlineLocation, ISummary, IListFriend
    {
        /// <summary>
        /// The only member beyond the interfaces it joins, and it is settable.
        /// </summary>
        bool MessageNotification { get; set; }
    }
}
