/*
 * Returns the point at angle inRad on an axis-aligned ellipse around inCenter, long axis along x;
 * center origin, axes 2 and 1, π/2 give about (0, 1).
 */
using UnityEngine;

namespace VRMeeting.Altatro.Util
{
    public class AltatroEllipseCalculator
    {
        public AltatroEllipseCalculator()
        {

        }

        public Vector2 Calc(Vector2 inCenter, float inLongAxis, float inShortAxis, float inRad)
        {
            float x = inCenter.x + inLongAxis * Mathf.Cos(inRad);
            float y = inCenter.y + inShortAxis * Mathf.Sin(inRad);

            return new Vector2(x, y);
        }
    }
}
