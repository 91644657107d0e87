/*
 * Lazily located scene singleton exposing a material, assigned in the Inspector, for outlining
 * selected objects; callers reach it through instance, which logs an error and returns null when
 * no such component exists in the scene.
 */
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting
{
    public class VRMeetingMaterialManager : MonoBehaviour
    {
        static VRMeetingMaterialManager materialMgr;
        [SerializeField]
        private Material objectSelectedOutlineMaterial;

        public static VRMeetingMaterialManager instance
        {
            get
            {
                if (!materialMgr)
                {
                    materialMgr = FindObjectOfType(typeof(VRMeetingMaterialManager)) as VRMeetingMaterialManager;

                    if (!materialMgr)
                    {
                        Debug.LogError("There need to be one active VRMeetingMaterialManager script on a GameObject in your scene.");
                    }
                }

                return materialMgr;
            }
        }

        /// <summary>
        /// Null if nothing was assigned in the Inspector.
        /// </summary>
        public Material ObjectSelectedOutlineMaterial { get { return objectSelectedOutlineMaterial; } }
    }
}
