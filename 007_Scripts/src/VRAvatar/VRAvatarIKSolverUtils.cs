/*
 * Static helpers for AnimationCurve keyframe data. PrintCurve writes a curve's keys to the log as
 * C# assignments in the same layout the getters below use. Each getter builds a new Keyframe array
 * from fixed time, value and tangent numbers, so a caller may edit the result without affecting
 * later calls. In each table the listed key times start at 0 and end at 1.
 */
using UnityEngine;

namespace VRAvatar
{
    public static class VRAvatarIKSolverUtils
    {
        /// <summary>
        /// Builds one string with five lines per key and logs it once through Debug.LogError, so it
        /// shows as an error entry. An empty curve logs an empty string.
        /// </summary>
        public static void PrintCurve (AnimationCurve curve)
        {
            Keyframe[] keys = curve.keys;

            string curveText = string.Empty;

            for (int i = 0; i < keys.Length; ++i)
            {
                curveText += "keys[" + i + "].time = " + keys[i].time + ";\n";
                curveText += "keys[" + i + "].value = " + keys[i].value + ";\n";
                curveText += "keys[" + i + "].inTangent = " + keys[i].inTangent + ";\n";
                curveText += "keys[" + i + "].outTangent = " + keys[i].outTangent + ";\n";
                curveText += "keys[" + i + "].tangentMode = " + keys[i].tangentMode + ";\n";
            }

            Debug.LogError (curveText);
        }

        /// <summary>
        /// Rises from 0 at time 0 to a peak of about 0.066 near time 0.47 and returns to 0 at time
        /// 1.
        /// </summary>
        public static Keyframe[] GetStepHeightKeyframes()
        {
            Keyframe[] keys = new Keyframe[7];

            // Every key in this table has equal in and out tangents, so the slope is continuous
            // through each key.
            keys[0].time = 0.0f;
            keys[0].value = 0.0f;
            keys[0].inTangent = 0.0f;
            keys[0].outTangent = 0.0f;
            keys[0].tangentMode = 0;

            keys[1].time = 0.1893134f;
            keys[1].value = 0.01460169f;
            keys[1].inTangent = 0.1984881f;
            keys[1].outTangent = 0.1984881f;
            keys[1].tangentMode = 0;

            keys[2].time = 0.3445725f;
            keys[2].value = 0.05599254f;
            keys[2].inTangent = 0.1904755f;
            keys[2].outTangent = 0.1904755f;
            keys[2].tangentMode = 0;

            keys[3].time = 0.4682922f;
            keys[3].value = 0.06643158f;
            keys[3].inTangent = -0.00765909f;
            keys[3].outTangent = -0.00765909f;
            keys[3].tangentMode = 0;

            keys[4].time = 0.7979621f;
            keys[4].value = 0.02644646f;
            keys[4].inTangent = -0.0905854f;
            keys[4].outTangent = -0.0905854f;
            keys[4].tangentMode = 0;

            keys[5].time = 0.9353561f;
            keys[5].value = 0.02181731f;
            keys[5].inTangent = -0.1016489f;
            keys[5].outTangent = -0.1016489f;
            keys[5].tangentMode = 0;

            keys[6].time = 1.0f;
            keys[6].value = 0.0f;
            keys[6].inTangent = -0.1300099f;
            keys[6].outTangent = -0.1300099f;
            keys[6].tangentMode = 0;

            return keys;
        }

        /// <summary>
        /// Two keys, both with value 0 and flat tangents, so the curve evaluates to 0 across the
        /// range.
        /// </summary>
        public static Keyframe[] GetHeelHeightKeyframes()
        {
            Keyframe[] keys = new Keyframe[7];

            keys[0].time = 0.0f;
            keys[0].value = 0.0f;
            keys[0].inTangent = 0.0f;
            keys[0].outTangent = 0.0f;
            keys[0].tangentMode = 0;

            keys[1].time = 1.0f;
            keys[1].value = 0.0f;
            keys[1].inTangent = 0.0f;
            keys[1].outTangent = 0.0f;
            keys[1].tangentMode = 0;

            return keys;
        }

        /// <summary>
        /// Goes from 0 to 1, passing slightly above 1 (about 1.038 near time 0.89) before settling
        /// on 1 at time 1. The steepest slope, about 3.98, is at the middle key.
        /// </summary>
        public static Keyframe[] GetStepInterpolationCurveKeyframes()
        {
            Keyframe[] keys = new Keyframe[7];

            keys[0].time = 0.0f;
            keys[0].value = 0.0f;
            keys[0].inTangent = 0.0f;
            keys[0].outTangent = 0.0f;
            keys[0].tangentMode = 0;

            keys[1].time = 0.2424417f;
            keys[1].value = 0.0375144f;
            keys[1].inTangent = 0.2856418f;
            keys[1].outTangent = 0.2856418f;
            keys[1].tangentMode = 0;

            keys[2].time = 0.5705498f;
            keys[2].value = 0.5589306f;
            keys[2].inTangent = 3.981344f;
            keys[2].outTangent = 3.981344f;
            keys[2].tangentMode = 0;

            keys[3].time = 0.8905228f;
            keys[3].value = 1.037648f;
            keys[3].inTangent = 0.05485392f;
            keys[3].outTangent = 0.05485392f;
            keys[3].tangentMode = 0;

            keys[4].time = 1.0f;
            keys[4].value = 1.0f;
            keys[4].inTangent = -0.7312012f;
            keys[4].outTangent = -0.7312012f;
            keys[4].tangentMode = 0;

            return keys;
        }

        /// <summary>
        /// Its values are larger than in the other tables. It climbs to about 44 near the middle,
        /// dips to about -9.6 near time 0.92, and ends at 0 with a steep final tangent of about
        /// 195.
        /// </summary>
        public static Keyframe[] GetStepRotationCurveKeyframes()
        {
            Keyframe[] keys = new Keyframe[7];

            keys[0].time = 0.0f;
            keys[0].value = 0.0f;
            keys[0].inTangent = 0.0f;
            keys[0].outTangent = 0.0f;
            keys[0].tangentMode = 0;

            keys[1].time = 0.231047f;
            keys[1].value = 14.65687f;
            keys[1].inTangent = 126.4516f;
            keys[1].outTangent = 126.4516f;
            keys[1].tangentMode = 0;

            keys[2].time = 0.4970125f;
            keys[2].value = 44.04261f;
            keys[2].inTangent = 26.97406f;
            keys[2].outTangent = 26.97406f;
            keys[2].tangentMode = 0;

            keys[3].time = 0.771889f;
            keys[3].value = 0.5725474f;
            keys[3].inTangent = -33.07343f;
            keys[3].outTangent = -33.07343f;
            keys[3].tangentMode = 0;

            keys[4].time = 0.9221752f;
            keys[4].value = -9.640467f;
            keys[4].inTangent = -10.87571f;
            keys[4].outTangent = -10.87571f;
            keys[4].tangentMode = 0;

            keys[5].time = 1.0f;
            keys[5].value = 0.0f;
            keys[5].inTangent = 194.8275f;
            keys[5].outTangent = 194.8275f;
            keys[5].tangentMode = 0;

            return keys;
        }

        /// <summary>
        /// Stays at or below 0, dipping to about -0.047 near time 0.32 and recovering to 0 at time
        /// 1.
        /// </summary>
        public static Keyframe[] GetBodyYOffsetCurveKeyframes()
        {
            Keyframe[] keys = new Keyframe[7];

            keys[0].time = 0.0f;
            keys[0].value = 0.0f;
            keys[0].inTangent = 0.0f;
            keys[0].outTangent = 0.0f;
            keys[0].tangentMode = 0;

            keys[1].time = 0.1476437f;
            keys[1].value = -0.003045802f;
            keys[1].inTangent = -0.06905023f;
            keys[1].outTangent = -0.06905023f;
            keys[1].tangentMode = 0;

            // The only key in these tables with different in and out tangents and a non-zero
            // tangentMode, so the slope changes abruptly here.
            keys[2].time = 0.3161146f;
            keys[2].value = -0.04679326f;
            keys[2].inTangent = -0.2596737f;
            keys[2].outTangent = -0.0458191f;
            keys[2].tangentMode = 5;

            keys[3].time = 0.4126627f;
            keys[3].value = -0.04238509f;
            keys[3].inTangent = 0.07333908f;
            keys[3].outTangent = 0.07333908f;
            keys[3].tangentMode = 0;

            keys[4].time = 0.6963756f;
            keys[4].value = -0.007314055f;
            keys[4].inTangent = 0.06812061f;
            keys[4].outTangent = 0.06812061f;
            keys[4].tangentMode = 0;

            keys[5].time = 1.0f;
            keys[5].value = 0.0f;
            keys[5].inTangent = 0.0f;
            keys[5].outTangent = 0.0f;
            keys[5].tangentMode = 0;

            return keys;
        }
    }
}
