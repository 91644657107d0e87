using TMPro;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    // Cursor shown on the viewer's content window for another user's laser pen, with that user's name.
    public class ViewerContentWindowCursor : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text nameText = null;
        [SerializeField]
        private Renderer cursorRenderer = null;
        [SerializeField]
        private Transform cursorRoot = null;
        // One color for each LaserPenColor, in the enum's order.
        [SerializeField]
        private Color[] cursorColors = new Color[]
        {
            new Color(1.0f, 0.5f, 0.0f),
            Color.red,
            Color.yellow,
            Color.green,
            Color.blue,
            new Color(0.5f, 0.0f, 0.5f)
        };

        private Vector3 baseScale = Vector3.one;
        private bool isBaseScaleSet = false;

        public LaserPenColor CursorColor { get; private set; } = LaserPenColor.Orange;

        private Transform ScaleRoot
        {
            get { return cursorRoot != null ? cursorRoot : transform; }
        }

        private void Awake()
        {
            CacheBaseScale();
        }

        public void SetName(string inName)
        {
            if (nameText != null)
            {
                nameText.text = inName ?? string.Empty;
            }
        }

        public void SetCursorColor(LaserPenColor inColor)
        {
            CursorColor = inColor;
            // The cast relies on LaserPenColor values matching cursorColors indices. An
            // out-of-range value still updates CursorColor but leaves the material color as it
            // was.
            int index = (int)inColor;
            if (cursorColors == null || index < 0 || index >= cursorColors.Length)
            {
                return;
            }

            Color color = cursorColors[index];
            if (cursorRenderer != null && cursorRenderer.material != null)
            {
                // Renderer.material makes a per-renderer material instance on first access, so
                // other renderers sharing the material keep their color.
                cursorRenderer.material.SetColor("_Color", color);
            }
        }

        // The cursor follows the content window's scale so it keeps the same size on screen.
        public void SetSize(float inSize)
        {
            // The base scale is captured once, so each call scales the original size rather than
            // the last result. For example, base 2 with size 0.5 gives 1, and a later size 3 gives
            // 6.
            CacheBaseScale();
            ScaleRoot.localScale = baseScale * inSize;
        }

        private void CacheBaseScale()
        {
            if (isBaseScaleSet)
            {
                return;
            }
            baseScale = ScaleRoot.localScale;
            isBaseScaleSet = true;
        }
    }
}
