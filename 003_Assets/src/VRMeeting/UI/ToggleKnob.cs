namespace VRMeeting.UI
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Switch knob of a settings toggle: slides between its off and on positions.
    /// </summary>
    public class ToggleKnob : MonoBehaviour
    {
        [SerializeField]
        private Transform knob;
        [SerializeField]
        private Vector3 offLocalPosition;
        [SerializeField]
        private Vector3 onLocalPosition;
        [SerializeField]
        private GameObject onBackground;
        [SerializeField]
        private GameObject offBackground;
        [SerializeField]
        private float animDuration = 0.2f;

        private bool isOn;
        private Coroutine animCoroutine;

        public bool IsOn
        {
            get { return this.isOn; }
        }

        // Sets the state at once, without animation.
        public void SetValue(bool value)
        {
            // Stops a running slide first, or its next step would move the knob away from the
            // position set here.
            this.StopAnim();
            this.isOn = value;
            this.SetKnobPosition(value ? 1f : 0f);
            this.RefreshBackground();
        }

        // Flips the state with the slide animation.
        public void TriggerAnim()
        {
            this.StopAnim();
            this.isOn = !this.isOn;
            // The background switches at once; only the knob slides.
            this.RefreshBackground();

            // Coroutines cannot run on an inactive object, and a zero duration would divide by
            // zero below, so both cases snap to the end position.
            if (this.gameObject.activeInHierarchy && this.animDuration > 0f)
            {
                this.animCoroutine = this.StartCoroutine(this.AnimCoroutine(this.isOn));
            }
            else
            {
                this.SetKnobPosition(this.isOn ? 1f : 0f);
            }
        }

        private IEnumerator AnimCoroutine(bool toOn)
        {
            float time = 0f;
            while (time < this.animDuration)
            {
                time += Time.deltaTime;
                float t = Mathf.Clamp01(time / this.animDuration);
                // With duration 0.2 and 0.05 s elapsed, t is 0.25, so turning off puts the knob at
                // 0.75 of the way from off to on.
                this.SetKnobPosition(toOn ? t : 1f - t);
                yield return null;
            }

            this.SetKnobPosition(toOn ? 1f : 0f);
            // Cleared so StopAnim does not stop a coroutine that has already finished.
            this.animCoroutine = null;
        }

        private void StopAnim()
        {
            if (this.animCoroutine != null)
            {
                this.StopCoroutine(this.animCoroutine);
                this.animCoroutine = null;
            }
        }

        private void SetKnobPosition(float t)
        {
            if (this.knob != null)
            {
                this.knob.localPosition = Vector3.Lerp(this.offLocalPosition, this.onLocalPosition, t);
            }
        }

        private void RefreshBackground()
        {
            if (this.onBackground != null)
            {
                this.onBackground.SetActive(this.isOn);
            }

            if (this.offBackground != null)
            {
                this.offBackground.SetActive(!this.isOn);
            }
        }
    }
}
