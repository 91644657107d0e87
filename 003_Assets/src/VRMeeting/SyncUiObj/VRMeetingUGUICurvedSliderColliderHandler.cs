using System;
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.SyncUiObj
{
    /// <summary>
    /// Handles the laser pointer on a slider of a wall (curved) ui: hovering shows the value under the pointer
    /// in a hint (HintValueChanged), pressing or dragging sets the slider to it (SliderValueChanged).
    /// </summary>
    public class VRMeetingUGUICurvedSliderColliderHandler : MonoBehaviour
    {
        public class HintValueChangedEventArgs : EventArgs
        {
            public float sliderValue;
            public TextMeshProUGUI HitText;
        }

        public class SliderValueChangedEventArgs : EventArgs
        {
            public float sliderValue;
        }

        public event EventHandler<HintValueChangedEventArgs> HintValueChanged;
        public event EventHandler<SliderValueChangedEventArgs> SliderValueChanged;

        [SerializeField]
        private Slider slider = null;
        /// <summary> The rect that the slider value runs along (the slider's own rect if not set). </summary>
        [SerializeField]
        private RectTransform sliderRectTrans = null;
        [SerializeField]
        private GameObject hintRoot = null;
        [SerializeField]
        private TextMeshProUGUI hintText = null;

        private RectTransform SliderRect
        {
            get
            {
                // Falls back to the slider's own rect and keeps it.
                if (null == sliderRectTrans && null != slider)
                {
                    sliderRectTrans = slider.transform as RectTransform;
                }
                return sliderRectTrans;
            }
        }

        public void OnHoverEnter(Hand hand, InputInfo info)
        {
            SetHintActive(true);
            // Runs the stay step once, so the hint shows a value as soon as the pointer arrives.
            OnHoverStay(hand, info);
        }

        public void OnHoverStay(Hand hand, InputInfo info)
        {
            float value;
            if (!TryGetValueAtPointer(hand, info, out value))
            {
                return;
            }

            if (null != hintRoot)
            {
                // The hit was checked in TryGetValueAtPointer. The hint follows the hit on x and z
                // but keeps its own height.
                Vector3 hitPos = Menu.MenuUtil.GetControlOfHand(hand, info).raycastHit.Value.point;
                hintRoot.transform.position = new Vector3(hitPos.x, hintRoot.transform.position.y, hitPos.z);
            }

            // The hint text goes to listeners, which fill it; this handler never writes it.
            HintValueChanged?.Invoke(this, new HintValueChangedEventArgs { sliderValue = value, HitText = hintText });
        }

        public void OnHoverExit(Hand hand, InputInfo info)
        {
            SetHintActive(false);
        }

        public void OnPressDown(Hand hand, InputInfo info)
        {
            SetSliderValueAtPointer(hand, info);
        }

        public void OnPress(Hand hand, InputInfo info)
        {
            SetSliderValueAtPointer(hand, info);
        }

        private void SetSliderValueAtPointer(Hand hand, InputInfo info)
        {
            float value;
            if (null == slider || !TryGetValueAtPointer(hand, info, out value))
            {
                return;
            }

            // Pressing and each frame of dragging both jump the slider to the pointer, not by an
            // offset.
            slider.value = value;
            // The value is read back from the slider after setting it.
            SliderValueChanged?.Invoke(this, new SliderValueChangedEventArgs { sliderValue = slider.value });
        }

        /// <summary> The slider value at the point the laser pointer hits, from the hit's place along the slider rect. </summary>
        private bool TryGetValueAtPointer(Hand hand, InputInfo info, out float outValue)
        {
            outValue = 0.0f;
            if (null == slider || null == SliderRect)
            {
                return false;
            }

            ControllerInfo controllerInfo = Menu.MenuUtil.GetControlOfHand(hand, info);
            // With no hit, nothing changes and no event fires.
            if (null == controllerInfo || null == controllerInfo.raycastHit)
            {
                return false;
            }

            // Only local x is used, so the value runs along the slider's own axis even on a curved
            // ui.
            Vector3 localHit = SliderRect.InverseTransformPoint(controllerInfo.raycastHit.Value.point);
            Rect rect = SliderRect.rect;
            // A zero width would divide by zero.
            if (rect.width <= 0.0f)
            {
                return false;
            }

            // Hits past either end give min or max. Example: xMin -100, width 200, hit x 40 gives
            // 0.7, so 7 on a 0 to 10 slider.
            float normalized = Mathf.Clamp01((localHit.x - rect.xMin) / rect.width);
            outValue = Mathf.Lerp(slider.minValue, slider.maxValue, normalized);
            if (slider.wholeNumbers)
            {
                // The hint and the slider show the same rounded value.
                outValue = Mathf.Round(outValue);
            }
            return true;
        }

        private void SetHintActive(bool inActive)
        {
            if (null != hintRoot && hintRoot.activeSelf != inActive)
            {
                hintRoot.SetActive(inActive);
            }
        }
    }
}
