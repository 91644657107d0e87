using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.UI
{
    /// <summary>
    /// A circular progress bar: fillValue (0 to 100) fills the radial image.
    /// </summary>
    public class CircleFillHandler : MonoBehaviour
    {
        [Range(0f, 100f)]
        public float fillValue = 0f;

        [SerializeField]
        private Image fillImage = null;

        private float shownValue = -1f;

        private void Awake()
        {
            if (fillImage == null)
            {
                fillImage = GetComponentInChildren<Image>(true);
            }
        }

        private void Update()
        {
            if (!Mathf.Approximately(shownValue, fillValue))
            {
                ApplyFill();
            }
        }

        private void ApplyFill()
        {
            shownValue = Mathf.Clamp(fillValue, 0f, 100f);
            if (fillImage != null)
            {
                fillImage.fillAmount = shownValue / 100f;
            }
        }
    }
}
