/*
 * Each frame, copies one set of inspector targets and flags onto every listed
 * AvatarCalibrationTest, so all test avatars calibrate to the same height and arm length.
 */
using UnityEngine;

namespace VRAvatarDevelop.Calibration
{
    public class TestingHeightAdjustment : MonoBehaviour
    {
        [SerializeField]
        [Range(1.2f, 1.9f)]
        private float calibratedHeight = 1.7f;

        [SerializeField]
        private float calibratedArmLength = 0.8f;

        [SerializeField]
        private AvatarCalibrationTest[] calibrationTestList;

        [SerializeField]
        private bool doCalibrateHeight = false;

        [SerializeField]
        private bool doCalibrateArmLength = false;

        private void Update()
        {
            // Unity fixes no Update order between components unless one is configured, so a test
            // may apply these values on the following frame.
            for (int i = 0; i < calibrationTestList.Length; ++i)
            {
                var test = calibrationTestList[i];
                test.CalibratedHeight = calibratedHeight;
                test.CalibratedArmLength = calibratedArmLength;
                test.DoCalibrateHeight = doCalibrateHeight;
                test.DoCalibrateArmLength = doCalibrateArmLength;
            }
        }
    }
}
