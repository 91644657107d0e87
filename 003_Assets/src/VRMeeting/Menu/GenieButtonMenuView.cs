using UnityEngine;

namespace VRMeeting.Menu
{
    // Look of a 3D menu button: the localization key of the hint shown when the button is hovered.
    public class GenieButtonMenuView : MonoBehaviour
    {
        /// <summary>
        /// A localization key, not display text. It is empty until set in the inspector or through
        /// HintKey.
        /// </summary>
        [SerializeField]
        private string hintKey = string.Empty;

        public string HintKey
        {
            get { return hintKey; }
            set { hintKey = value; }
        }
    }
}
