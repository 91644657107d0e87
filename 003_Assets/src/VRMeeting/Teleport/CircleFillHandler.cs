using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Teleport
{
    /// <summary> Circular progress bar shown on the hand while the teleport gesture is being held. </summary>
    public class CircleFillHandler : MonoBehaviour
    {
        /// <summary> Progress in percent (0 - 100). </summary>
        public float fillValue = 0f;

        [SerializeField]
        private Image fillImage = null;

        private void Awake()
        {
            // Without an assigned image, the first Image found on this object or its children is
            // used.
            if (fillImage == null)
            {
                fillImage = GetComponentInChildren<Image>();
            }
        }

        private void Update()
        {
            if (fillImage != null)
            {
                // fillValue is in percent. For example, 50 gives a fillAmount of 0.5, and values
                // outside 0 to 100 clamp to empty or full.
                fillImage.fillAmount = Mathf.Clamp01(fillValue / 100f);
            }
        }
    }
}
