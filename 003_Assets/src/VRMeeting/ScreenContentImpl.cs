using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The content shown on a screen that the user can drag and scale (web view, menus ...):
    /// ScreenContentDraggable and ScreenContentScalable work through it.
    /// </summary>
    public abstract class ScreenContentImpl : MonoBehaviour
    {
        /// <summary>
        /// Checked by the dragging and scaling components that work through this content.
        /// </summary>
        public abstract bool IsInteractable();

        public abstract float GetScaleRatio();

        public abstract void SetScaleRatio(float scaleRatio);

        /// <summary>
        /// center is in the space SetScaleCenterTexResolutionSpace builds: origin at the middle, a
        /// local hit at x = -4.855, y = 2.76 gives (960, 540).
        /// </summary>
        public abstract void SetScaleRatio(float scaleRatio, Vector2 center);

        public abstract void Move(float x, float y, bool CheckBound);

        public abstract void OnInteractionFinish();
    }
}
