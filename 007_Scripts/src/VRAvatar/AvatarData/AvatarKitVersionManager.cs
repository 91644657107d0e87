namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Version of the avatar kit data format
    /// </summary>
    public static class AvatarKitVersionManager
    {
    }
}
