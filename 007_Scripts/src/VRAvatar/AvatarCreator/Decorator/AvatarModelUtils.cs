using UnityEngine;

namespace VRAvatar.AvatarCreator.Decorator
{
    public static class AvatarModelUtils
    {
        /// <summary>
        /// Unity color of a model data color string (html, with or without '#')
        /// </summary>
        public static Color GetUnityColor(string colorString)
        {
            // Parsing is left to AvatarCreatorUtils.GetColor, so its handling of malformed strings
            // applies here.
            return AvatarCreatorUtils.GetColor(colorString);
        }
    }
}
