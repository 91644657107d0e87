using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VRMeeting.UI
{
    /// <summary>
    /// A slider that reports its value from 0 to 1: while it is dragged (ValueChangedCallback) and when the drag ends
    /// (ValueChangeEndCallback).
    /// </summary>
    public class VRMeetingSlider : MonoBehaviour, IPointerUpHandler
    {
        [SerializeField] private Slider slider = null;

        public Action OnEnableCallback;
        public Action<float> ValueChangedCallback;
        public Action<float> ValueChangeEndCallback;

        private void Awake()
        {
            if (slider == null)
            {
                // The true argument lets an inactive child slider be found too.
                slider = GetComponentInChildren<Slider>(true);
            }
            if (slider != null)
            {
                slider.onValueChanged.AddListener(OnSliderValueChanged);
            }
        }

        private void OnEnable()
        {
            OnEnableCallback?.Invoke();
        }

        private void OnDestroy()
        {
            if (slider != null)
            {
                slider.onValueChanged.RemoveListener(OnSliderValueChanged);
            }
        }

        public float Get01Value()
        {
            return slider != null ? slider.normalizedValue : 0f;
        }

        /// <summary> Moves the slider to the value, without raising the callbacks. </summary>
        public void Set01Value(float value01)
        {
            if (slider != null)
            {
                // Maps 0..1 onto the slider's own range, clamped first so out-of-range input lands
                // on an end. With min 10 and max 20, 0.25 becomes 12.5.
                slider.SetValueWithoutNotify(Mathf.Lerp(slider.minValue, slider.maxValue, Mathf.Clamp01(value01)));
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Reports the normalized value at release, not a tracked last value.
            ValueChangeEndCallback?.Invoke(Get01Value());
        }

        private void OnSliderValueChanged(float value)
        {
            // The raw value is ignored, so listeners always get 0..1 whatever minValue and
            // maxValue are.
            ValueChangedCallback?.Invoke(Get01Value());
        }
    }
}
