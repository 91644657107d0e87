/*
 * Models an elliptic cylinder fixed to this transform and answers distance, containment and
 * surface-projection queries for world points. Each query converts the point to local space.
 * AdjustAxisInverse then remaps it so the cylinder axis is y and the ellipse lies in x (semi-axis
 * a) and z (semi-axis b). Results go back through AdjustAxis and TransformPoint, and the two
 * remaps are exact inverses for every direction. Update moves the closest transform onto the
 * projection of other, and the gizmo draws the surface when selected and visualizeInSceneView is
 * set.
 */
using UnityEngine;

namespace VRAvatar
{
    // The coordinates of the cylinder's axis align with itself
    public class EllipticalCylinder : MonoBehaviour
    {
        public enum Direction
        {
            XAxis,
            YAxis,
            ZAxis,
            NegativeXAxis,
            NegativeYAxis,
            NegativeZAxis
        };

        [SerializeField]
        private bool visualizeInSceneView;
        [SerializeField]
        private float a = 1;
        [SerializeField]
        private float b = 1;
        [SerializeField]
        private float height = 1;

        [SerializeField]
        private Direction direction = Direction.XAxis;

        /// <summary>
        /// Moves the cylinder's height range along its axis; Contains and the gizmo use it,
        /// ClosestPointOnSurface does not.
        /// </summary>
        [SerializeField]
        private float shiftAlongDirection = 0;

        public bool VisualizeInSceneView
        {
            set
            {
                visualizeInSceneView = value;
            }
        }

        public float A
        {
            get
            {
                return a;
            }
            set
            {
                a = value;
            }
        }

        public float B
        {
            get
            {
                return b;
            }
            set
            {
                b = value;
            }
        }

        public float Height
        {
            set
            {
                height = value;
            }
        }

        public Direction AxisDirection
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
            }
        }

        public float ShiftAlongDirection
        {
            set
            {
                shiftAlongDirection = value;
            }
        }

        [SerializeField]
        private Transform other;
        [SerializeField]
        private Transform closest;

        private void Update()
        {
            if (other != null && closest != null)
            {
                closest.position = ClosestPointOnSurface(other.position);
            }
        }

        /// <summary>
        /// Distance from the axis in local units, measured after the transform's scale is removed.
        /// </summary>
        public float DistanceToCenter(Vector3 point)
        {
            point = transform.InverseTransformPoint(point);

            AdjustAxisInverse(ref point);
            return Mathf.Sqrt(point.x * point.x + point.z * point.z);
        }

        /// <summary>
        /// Returns where the ray from the axis through the point, at the point's own height, meets
        /// the surface. Example with a=2, b=1 and remapped point (1, y, 1): temp1=0.25, temp2=1, so
        /// t=√(1/1.25)≈0.894 and the result is about (0.894, y, 0.894), which lies on x²/4+z²=1.
        /// scaleOnT scales the radial result, so 2 gives twice that distance. y is never clamped to
        /// the height.
        /// </summary>
        public Vector3 ClosestPointOnSurface(Vector3 point, float scaleOnT = 1.0f, bool zAlwaysPositive = false)
        {
            Vector3 point2;
            point = transform.InverseTransformPoint(point);

            AdjustAxisInverse(ref point);

            // Mirrors points behind the x axis to the front half, so the result always has z ≥ 0.
            if (zAlwaysPositive && point.z < 0.0f)
            {
                point.z = Mathf.Abs(point.z);
            }

            // Avoids dividing by x. A point on the axis itself (x=z=0) also lands here and maps to
            // (0, y, b).
            if (point.x == 0.0f)
            {
                Vector3 p2;
                p2.x = 0.0f;
                p2.y = point.y;
                p2.z = point.z >= 0.0f ? b : -b;
                AdjustAxis(ref p2);
                return transform.TransformPoint(p2);
            }

            if (point.z == 0.0f)
            {
                Vector3 p2;
                p2.x = point.x >= 0.0f ? a : -a;
                p2.y = point.y;
                p2.z = 0.0f;
                AdjustAxis(ref p2);
                return transform.TransformPoint(p2);
            }

            float temp1 = 1 / a / a;
            float temp2 = (point.z * point.z / b / b) / point.x / point.x;

            float t = (point.x > 0 ? Mathf.Sqrt(1 / (temp1 + temp2)) : -Mathf.Sqrt(1 / (temp1 + temp2)));

            t *= scaleOnT;

            point2.x = t;
            point2.y = point.y;
            // The tiny addend keeps the division finite and makes z very slightly smaller than the
            // exact intersection.
            point2.z = point.z * t / (point.x + 0.00001f);

            AdjustAxis(ref point2);

            return transform.TransformPoint(point2);
        }

        /// <summary>
        /// Maps cylinder space (axis along y) back to local space, placing the axis on the chosen
        /// direction; YAxis leaves the point unchanged.
        /// </summary>
        void AdjustAxis(ref Vector3 point)
        {
            var x = point.x;
            var y = point.y;
            var z = point.z;

            if (direction == Direction.ZAxis)
            {
                point.y = x;
                point.x = z;
                point.z = y;
                return;
            }
            else if (direction == Direction.XAxis)
            {
                point.x = y;
                point.y = z;
                point.z = x;
                return;
            }
            else if (direction == Direction.NegativeZAxis)
            {
                point.y = x;
                point.x = z;
                point.z = -y;
                return;
            }
            else if (direction == Direction.NegativeXAxis)
            {
                point.x = -y;
                point.y = z;
                point.z = x;
                return;
            }
            else if (direction == Direction.NegativeYAxis)
            {
                point.y = -point.y;
                return;
            }
        }

        /// <summary>
        /// Maps local space into cylinder space so the chosen direction becomes +y; NegativeYAxis
        /// only flips y.
        /// </summary>
        void AdjustAxisInverse(ref Vector3 point)
        {
            var x = point.x;
            var y = point.y;
            var z = point.z;

            if (direction == Direction.ZAxis)
            {
                point.y = z;
                point.x = y;
                point.z = x;
                return;
            }
            else if (direction == Direction.XAxis)
            {
                point.x = z;
                point.y = x;
                point.z = y;
                return;
            }
            else if (direction == Direction.NegativeZAxis)
            {
                point.y = -z;
                point.x = y;
                point.z = x;
                return;
            }
            else if (direction == Direction.NegativeXAxis)
            {
                point.x = z;
                point.y = -x;
                point.z = y;
                return;
            }
            else if (direction == Direction.NegativeYAxis)
            {
                point.y = -point.y;
                return;
            }
        }

        public bool Contains(Vector3 point)
        {
            point = transform.InverseTransformPoint(point);

            AdjustAxisInverse(ref point);

            // The inside test is strict on the ellipse but inclusive at both caps, with the caps
            // at shift ± height/2.
            if (point.x * point.x / a / a + point.z * point.z / b / b < 1 &&
                point.y >= -height / 2 + shiftAlongDirection && point.y <= height / 2 + shiftAlongDirection)
            {
                return true;
            }

            return false;
        }

        private Vector3 posToDraw = Vector3.one;
        private void OnDrawGizmosSelected()
        {
            if (!visualizeInSceneView)
            {
                return;
            }

            Gizmos.color = Color.yellow;

            // Samples x from -1 to 0.98 in steps of 0.02 whatever a is, and draws the two surface
            // points ±z at each x.
            for (int i = -25; i < 75; i++)
            {
                float x = (i - 25.0f) / 50;

                float temp = x * x / (a * a);

                float yZero = (float)Mathf.Sqrt(b * b * (1 - temp));

                // j runs from 25−25·height to 25+25·height, so y spans −height/2 up to just under
                // height/2 in 0.02 steps; height 1 gives j 0..49 and y −0.5..0.48.
                int begin = (int)(-1 * 25 * height) + 25;
                int end = (int)(1 * 25 * height) + 25;

                for (int j = begin; j < end; j++)
                {
                    float y = (j - 25.0f) / 50;

                    posToDraw.x = x;
                    posToDraw.y = y + shiftAlongDirection;
                    posToDraw.z = yZero;
                    AdjustAxis(ref posToDraw);

                    Gizmos.DrawCube(transform.TransformPoint(posToDraw), Vector3.one * 0.01f);

                    posToDraw.x = x;
                    posToDraw.y = y + shiftAlongDirection;
                    posToDraw.z = -yZero;
                    AdjustAxis(ref posToDraw);
                    Gizmos.DrawCube(transform.TransformPoint(posToDraw), Vector3.one * 0.01f);
                }
            }
        }
    }

}
