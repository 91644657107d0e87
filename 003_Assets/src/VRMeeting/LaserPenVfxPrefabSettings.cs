using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The effects of the laser pen (line, start point, aim point on objects and on UI) and one texture set
    /// per LaserPenColor, indexed by the color.
    /// </summary>
    [CreateAssetMenu(fileName = "LaserPenVfxPrefabSettings", menuName = "VRMeeting/LaserPenVfxPrefabSettings")]
    public class LaserPenVfxPrefabSettings : ScriptableObject
    {
        public GameObject LineVfxPrefab;
        public GameObject StartPointVfxPrefab;
        public GameObject AimPointVfxPrefab;
        public GameObject AimPointVfxForUiPrefab;

        /// <summary>
        /// There is one entry per LaserPenColor value below Size, so (int)color indexes it. The
        /// array must keep that length when it is edited in the inspector.
        /// </summary>
        public LaserPenColorTextureSet[] ColorTextureSet = new LaserPenColorTextureSet[(int)LaserPenColor.Size];
    }
}
