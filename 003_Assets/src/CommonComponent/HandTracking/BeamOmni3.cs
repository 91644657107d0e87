using UnityEngine;

namespace CommonComponent.HandTracking
{
    /// <summary> The beam model of the Omni3 hand laser pointer: normal, or highlighted while it points at something. </summary>
    public class BeamOmni3 : MonoBehaviour
    {
        public float startOffset = 0.0f;

        [SerializeField] Color normalColor = Color.white;
        [SerializeField] Color highlightColor = Color.cyan;

        public bool IsHighlighted { get; private set; }

        public void SetHighlight()
        {
            IsHighlighted = true;
            SetColor(highlightColor);
        }

        public void SetNormal()
        {
            IsHighlighted = false;
            SetColor(normalColor);
        }

        void SetColor(Color color)
        {
            // Looked up on every color change; only the first child renderer found is tinted.
            MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
            if (meshRenderer != null && meshRenderer.material != null)
            {
                // Reading material gives this renderer its own material instance, so other beams
                // sharing the material keep their color.
                meshRenderer.material.SetColor("_Color", color);
            }
        }
    }
}
