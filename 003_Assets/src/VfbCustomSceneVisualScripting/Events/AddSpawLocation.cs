using System.Collections.Generic;
using UnityEngine;
using VfbCustomSceneVisualScripting.Models;

namespace VfbCustomSceneVisualScripting.Events
{
    // The object holds the spawn points of the room.
    public class AddSpawLocation
    {
        public GameObject theGameobject;
        /// <summary>
        /// Entries with a null go are skipped. A negative radius is clamped to zero.
        /// </summary>
        public List<SpawInfo> listSpawInfo = new List<SpawInfo>();
    }
}
