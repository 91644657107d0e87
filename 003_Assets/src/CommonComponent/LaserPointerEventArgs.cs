using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Follows the .NET event pattern of a sender plus an args object.
    /// </summary>
    public delegate void LaserPointerEventHandler(object sender, LaserPointerEventArgs e);

    /// <summary> What a controller laser pointer points at. </summary>
    public class LaserPointerEventArgs
    {
        public Hand handId;
        public float distance;
        public Transform target;
    }
}
