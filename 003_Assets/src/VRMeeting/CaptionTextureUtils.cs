using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Avatar icons shown beside the caption lines, cached by user id for the time in a room.
    /// </summary>
    public static class CaptionTextureUtils
    {
        private static readonly Dictionary<string, Texture2D> cachedAvatarIcons = new Dictionary<string, Texture2D>();

        public static void ClearCachedAvatarIcons()
        {
            foreach (var icon in cachedAvatarIcons.Values)
            {
                if (icon != null)
                {
                    // Dropping a Texture2D from the dictionary does not free it, so it is
                    // destroyed here. Already destroyed entries compare equal to null and are
                    // skipped.
                    Object.Destroy(icon);
                }
            }
            cachedAvatarIcons.Clear();
        }
    }
}
