/*
 * A serializable snapshot of a transform's position, rotation and scale, plus a timestamp; neither
 * constructor sets timestamp, so it stays 0 until assigned.
 */
namespace CommonComponent
{
    using System;
    using UnityEngine;

    [Serializable]
    public class TransformData
    {
        public long timestamp;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        public TransformData() { }

        public TransformData(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
        }
    }
}
