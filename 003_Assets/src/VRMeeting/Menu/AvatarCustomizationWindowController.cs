using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Holds the gender constants used by the avatar customization menus.
    /// </summary>
    public class AvatarCustomizationWindowController : MonoBehaviour
    {
        // Gender values as stored in the avatar model data (int field).
        public static class Gender
        {
            public const int Female = 0;
            public const int Male = 1;
        }
    }
}
