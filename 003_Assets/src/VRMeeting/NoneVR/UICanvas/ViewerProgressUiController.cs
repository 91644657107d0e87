using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VRMeeting.NoneVR.UICanvas
{
    // Progress panel of the viewer mode (scene download and the like).
    public class ViewerProgressUiController : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private Slider progressSlider;
        [SerializeField] private Image progressFillImage;
        [SerializeField] private TextMeshProUGUI progressText;

        private float progress = 0f;

        public float Progress => progress;

        /// <summary>
        /// Resets to 0 before showing, so a reopened panel never starts at the previous run's
        /// value.
        /// </summary>
        public void Open()
        {
            SetProgress(0f);
            SetGameObjectActive(RootObject, true);
        }

        public void Close()
        {
            SetGameObjectActive(RootObject, false);
        }

        public bool isVisible()
        {
            GameObject root = RootObject;
            return root != null && root.activeSelf;
        }

        public void SetProgress(float value)
        {
            // Out-of-range input is clamped, so 1.5 shows as full and -0.2 as empty.
            progress = Mathf.Clamp01(value);

            if (progressSlider != null)
                progressSlider.value = progress;

            if (progressFillImage != null)
                progressFillImage.fillAmount = progress;

            if (progressText != null)
                progressText.text = Mathf.RoundToInt(progress * 100f) + "%";
        }

        /// <summary>
        /// Without a uiRoot, the component's own object is the one shown and hidden.
        /// </summary>
        private GameObject RootObject => uiRoot != null ? uiRoot : gameObject;

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
