using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.States.AppStates
{
    // Keeps the environment objects of the personal space scene, found by their root name.
    public class VRMeetingPersonalSpaceEnvObjManager
    {
        public const string EnvRootName = "PersonalSpaceEnv";

        private static VRMeetingPersonalSpaceEnvObjManager instance;

        private readonly List<GameObject> envObjs = new List<GameObject>();

        /// <summary>
        /// Created on first read of Instance; every caller shares this one list.
        /// </summary>
        public static VRMeetingPersonalSpaceEnvObjManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new VRMeetingPersonalSpaceEnvObjManager();
                }
                return instance;
            }
        }

        public IReadOnlyList<GameObject> EnvObjs
        {
            get { return envObjs; }
        }

        /// <summary>
        /// Only forgets the objects; they stay in the scene.
        /// </summary>
        public void ClearPersonalSpaceEnvObjs()
        {
            envObjs.Clear();
        }

        /// <summary>
        /// Adds only the direct children of the root and skips ones already listed, so repeated
        /// calls never duplicate entries. GameObject.Find skips inactive objects, so an inactive
        /// root counts as missing and the list is left unchanged.
        /// </summary>
        public void FindPersonalSpaceEnvObjs()
        {
            GameObject root = GameObject.Find(EnvRootName);
            if (root == null)
            {
                Debug.Log("[VRMeetingPersonalSpaceEnvObjManager][FindPersonalSpaceEnvObjs] No " + EnvRootName + " found");
                return;
            }

            foreach (Transform child in root.transform)
            {
                if (child != null && !envObjs.Contains(child.gameObject))
                {
                    envObjs.Add(child.gameObject);
                }
            }
        }
    }
}
