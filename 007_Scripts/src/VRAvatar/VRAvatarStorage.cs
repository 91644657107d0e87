using System.IO;
using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Where avatar files are kept on the device: [persistent data]/avatars/[avatar code]
    /// </summary>
    public class VRAvatarStorage
    {
        private const string AvatarsFolderName = "avatars";

        public string GetAvatarsDirectory()
        {
            return Path.Combine(Application.persistentDataPath, AvatarsFolderName);
        }

        public string GetAvatarDirectory(string avatarCode)
        {
            // Path.Combine throws on a null avatarCode, and a rooted avatarCode replaces the whole
            // base path.
            return Path.Combine(GetAvatarsDirectory(), avatarCode);
        }
    }
}
