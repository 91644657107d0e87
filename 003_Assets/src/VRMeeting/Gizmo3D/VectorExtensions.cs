/*
 * Component-wise helpers for Vector3: division of each axis by the matching axis, and absolute
 * value of each axis. A zero denominator follows float rules and gives infinity or NaN.
 */
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    public static class VectorExtensions
    {
        public static Vector3 Divide(this Vector3 num, Vector3 denom)
        {
            num = new Vector3(num.x / denom.x, num.y / denom.y, num.z / denom.z);
            return num;
        }

        public static Vector3 Abs(this Vector3 vector)
        {
            vector = new Vector3(Mathf.Abs(vector.x), Mathf.Abs(vector.y), Mathf.Abs(vector.z));
            return vector;
        }
    }
}
