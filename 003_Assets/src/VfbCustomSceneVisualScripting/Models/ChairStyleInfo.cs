using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // The chair style (index of the chair prefab settings) used in a sub region.
    [Serializable]
    public class ChairStyleInfo
    {
        public GameObject subRegion;
        /// <summary>
        /// Index into the chair prefab settings; nothing here checks its range.
        /// </summary>
        public int chairStyleType;
    }
}
