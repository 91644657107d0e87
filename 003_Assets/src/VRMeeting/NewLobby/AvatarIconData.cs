using System;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// One entry of an avatar category list (head, feet, color ...), set in the inspector.
    /// </summary>
    [Serializable]
    public class AvatarIconData
    {
        /// <summary>
        /// Defaults: a new entry is enabled and applies to every gender.
        /// </summary>
        public bool isEnable = true;
        public Gender gender = Gender.All;
    }
}
