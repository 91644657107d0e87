using UnityEngine;

namespace VRMeeting.Table
{
    // The materials of the shared table that suit a room scene (an asset under Resources/Table).
    public class TableMaterials : ScriptableObject
    {
        /// <summary>
        /// Set in the asset; a field left unassigned is null.
        /// </summary>
        public Material tableMaterial;
        public Material seatMaterial;
    }
}
