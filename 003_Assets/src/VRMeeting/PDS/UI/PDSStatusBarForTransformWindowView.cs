using UnityEngine;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// Status bar view of the windows that the user can scale (viewer mode): shows which scale ratio button
    /// matches the window's scale.
    /// </summary>
    public class PDSStatusBarForTransformWindowView : PDSStatusBarBaseView
    {
        /// <summary>
        /// The index must equal the UiScaleRatio value of the matching button, because SetScaleBtn
        /// casts the index straight to it.
        /// </summary>
        private static readonly float[] ratioScales = { 0.5f, 1.0f, 2.0f, 4.0f, 8.0f };

        /// <summary> Selects the ratio button nearest to the window's scale. </summary>
        public void SetScaleBtn(float inScale)
        {
            int nearest = 0;
            float nearestDiff = float.MaxValue;
            for (int i = 0; i < ratioScales.Length; ++i)
            {
                float diff = Mathf.Abs(ratioScales[i] - inScale);
                // Strict < keeps the lower ratio on a tie. For example, 1.5 is 0.5 from both 1.0
                // and 2.0 and selects 1.0, while 0.75 selects 0.5.
                if (diff < nearestDiff)
                {
                    nearestDiff = diff;
                    nearest = i;
                }
            }
            SetScaleRatioSelected((UiScaleRatio)nearest);
        }

        /// <summary> Back to the original size. </summary>
        public void ResetStatus()
        {
            SetScaleRatioSelected(UiScaleRatio.ONE);
        }
    }
}
