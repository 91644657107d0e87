using UnityEngine;

namespace VRMeeting.SyncMenu
{
    /// <summary>
    /// Describes one icon of the central functions of the sync menu (room info, leave, minimap, user guide, sign out).
    /// </summary>
    [CreateAssetMenu(fileName = "IconType", menuName = "VRMeeting/SyncMenu/IconType")]
    public class IconTypeSO : ScriptableObject
    {
        /// <summary>
        /// Unity stores enum fields by numeric value, so append new values instead of reordering
        /// existing ones.
        /// </summary>
        public enum IconType
        {
            info,
            viverse,
            minimap,
            userguide,
            signout
        }

        public IconType iconType = IconType.info;
        public Sprite icon = null;
        public string labelKey = string.Empty;
    }
}
