using System.Collections.Generic;
using UnityEngine;
using VfbCustomSceneVisualScripting.Models;

namespace VfbCustomSceneVisualScripting.Events
{
    // The chair styles of the room: the default one and the ones of sub regions.
    public class AddChairStyle
    {
        public GameObject theGameobject;
        /// <summary>
        /// Stored as the chair id of the region "DefaultRegion", in its text form.
        /// </summary>
        public int defaultChairStyle;
        /// <summary>
        /// Entries with a null subRegion, or with no ISubregion on it, are skipped.
        /// </summary>
        public List<ChairStyleInfo> listChairStyle = new List<ChairStyleInfo>();
    }
}
