using System;
using UnityEngine;

namespace Draw3D
{
    /// <summary> The color of a line, kept as plain numbers so that it goes into the line's JSON. </summary>
    [Serializable]
    public class LineColor
    {
        /// <summary>
        /// Defaults to opaque white. Value builds a new Color on each read, so changing the
        /// returned Color leaves the line's color as it was.
        /// </summary>
        public float r = 1f;
        public float g = 1f;
        public float b = 1f;
        public float a = 1f;

        public Color Value
        {
            get { return new Color(r, g, b, a); }
            set
            {
                r = value.r;
                g = value.g;
                b = value.b;
                a = value.a;
            }
        }
    }
}
