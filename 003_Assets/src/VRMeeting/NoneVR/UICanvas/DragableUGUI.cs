using UnityEngine;
using UnityEngine.EventSystems;

namespace VRMeeting.NoneVR.UICanvas
{
    // Lets the user drag a UI element (e.g. the camera render image) around its canvas; off while disabled.
    public class DragableUGUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform dragTarget = null;

        public bool IsDragging { get; private set; }

        /// <summary>
        /// Falls back to this object's own RectTransform when no target is assigned. It is null if
        /// the object has none.
        /// </summary>
        private RectTransform Target => dragTarget != null ? dragTarget : transform as RectTransform;

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A drag that begins while the component is disabled stays ignored until it ends, even
            // if the component is enabled during it.
            IsDragging = enabled;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!enabled || !IsDragging || Target == null || eventData == null)
            {
                return;
            }

            // Moves the target by the pointer delta of each drag event.
            Target.anchoredPosition += eventData.delta;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            IsDragging = false;
        }
    }
}
