using TMPro;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary> Layout helpers for 2D (uGUI) texts. </summary>
    public static class UGuiTextUtil
    {
        /// <summary> Widens the rect (a button background) so that the text fits in it, with padding on the sides. </summary>
        public static void UpdateRectToFitText(RectTransform objRect, TextMeshProUGUI textUgui, float padding)
        {
            if (objRect == null || textUgui == null)
            {
                return;
            }

            // Padding is the total width added, not per side: text 120 + padding 20 = 140.
            float width = textUgui.preferredWidth + padding;
            // Only ever widens the rect. A 160-wide rect keeps 160.
            if (width > objRect.sizeDelta.x)
            {
                objRect.sizeDelta = new Vector2(width, objRect.sizeDelta.y);
            }
        }
    }
}
