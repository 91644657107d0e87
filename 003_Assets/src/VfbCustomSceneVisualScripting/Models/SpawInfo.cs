using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // A spawn point: where avatars appear, within the radius.
    [Serializable]
    public class SpawInfo
    {
        public GameObject go;
        /// <summary>
        /// Spread around the position of go; nothing here checks the range.
        /// </summary>
        public float radius;
    }
}
