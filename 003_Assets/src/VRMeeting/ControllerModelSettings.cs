using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;

namespace VRMeeting
{
    /// <summary> The controller model prefabs, per controller render model type and hand. </summary>
    [CreateAssetMenu(fileName = "ControllerModelSettings", menuName = "VRMeeting/ControllerModelSettings")]
    public class ControllerModelSettings : ScriptableObject
    {
        [Serializable]
        public class ControllerModelPrefabs
        {
            public VRControllerRenderModelType renderModelType;
            public ControllerModel leftPrefab;
            public ControllerModel rightPrefab;
        }

        public List<ControllerModelPrefabs> controllerModelPrefabs = new List<ControllerModelPrefabs>();

        /// <summary>
        /// The first entry with a matching type decides, even if its prefab for the requested hand
        /// is unassigned. A later entry for the same type is never used. Returns null when no entry
        /// matches.
        /// </summary>
        public ControllerModel GetControllerModelPrefab(VRControllerRenderModelType renderModelType, bool isRight)
        {
            foreach (ControllerModelPrefabs prefabs in controllerModelPrefabs)
            {
                if (prefabs != null && prefabs.renderModelType == renderModelType)
                {
                    return isRight ? prefabs.rightPrefab : prefabs.leftPrefab;
                }
            }
            return null;
        }
    }
}
