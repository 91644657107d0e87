using UnityEngine;

namespace SelteRen
{
    /// <summary>
    /// The cursor drawn where a hand points at a web view: one object for each cursor look (arrow, pointing
    /// hand, text caret); the look of the current type is shown.
    /// </summary>
    public class VRCursorWebViewOmni3 : MonoBehaviour
    {
        [SerializeField]
        private GameObject arrowCursorObj = null;

        [SerializeField]
        private GameObject pointCursorObj = null;

        [SerializeField]
        private GameObject typingCursorObj = null;

        private CursorWebViewType cursorType = CursorWebViewType.Arrow;

        public CursorWebViewType CursorType
        {
            get { return cursorType; }
        }

        /// <summary>
        /// Exactly one look stays active when the type matches one of the three; any other value
        /// hides all of them. Unassigned objects are skipped, and objects already in the wanted
        /// state are left alone.
        /// </summary>
        public void SetCursorType(CursorWebViewType type)
        {
            cursorType = type;
            SetActive(arrowCursorObj, type == CursorWebViewType.Arrow);
            SetActive(pointCursorObj, type == CursorWebViewType.Point);
            SetActive(typingCursorObj, type == CursorWebViewType.Typing);
        }

        private static void SetActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
