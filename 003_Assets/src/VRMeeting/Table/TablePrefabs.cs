using UnityEngine;

namespace VRMeeting.Table
{
    // The table prefabs of each size (an asset under Resources/Table).
    public class TablePrefabs : ScriptableObject
    {
        /// <summary>
        /// Set in the asset; an unassigned prefab is null.
        /// </summary>
        public GameObject smallUniversalTable;
        public GameObject mediumUniversalTable;
        public GameObject largeUniversalTable;
        public GameObject universalAuditorium;
    }
}
