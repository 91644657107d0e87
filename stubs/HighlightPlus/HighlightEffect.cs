// Stand-in for Highlight Plus: the highlight component is switched on and off; nothing is drawn.
using UnityEngine;

namespace HighlightPlus
{
    public class HighlightEffect : MonoBehaviour
    {
        public bool highlighted;
        public float overlay = 0.5f;
        public float outline = 1f;
        public Color outlineColor = Color.black;

        public void SetHighlighted(bool state) { highlighted = state; }
    }
}
