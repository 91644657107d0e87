using VRMeeting.Data;

namespace VRAvatar.AvatarData
{
    public partial class VRAvatarData
    {
        /// <summary>
        /// Avatar data of a record from the avatar service
        /// </summary>
        public VRAvatarData(ServerAvatarData serverAvatarData) : this()
        {
            // A null record leaves the defaults of this(): no id, Unknown type, empty model data.
            if (serverAvatarData == null)
            {
                return;
            }
            // Starting from UpdateTime 0 and no url, a record with a time or a binary url counts
            // as changed, so both statuses are reset from its urls.
            UpdateData(serverAvatarData.id, serverAvatarData.binaryDataUrl, serverAvatarData.vrmBinaryDataUrl, serverAvatarData.dataType,
                serverAvatarData.data, serverAvatarData.updateTime, serverAvatarData.metadata, serverAvatarData.isEncrypted);
        }
    }
}
