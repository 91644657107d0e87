namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Downloaded binary of an avatar, kept with the update time of the record it belongs to
    /// </summary>
    public class VRAvatarBinaryData
    {
        /// <summary>
        /// Compare with VRAvatarData.UpdateTime to tell whether this binary is out of date.
        /// </summary>
        public long updateTime;
        public byte[] binaryData;

        public VRAvatarBinaryData(long updateTime, byte[] binaryData)
        {
            this.updateTime = updateTime;
            this.binaryData = binaryData;
        }
    }
}
