using System;
using System.Collections.Generic;
using UnityEngine;
using VRAvatar;

namespace VRMeeting.FacialTracking
{
    /// <summary>
    /// Deep facial tracking of the local user (camera face model): on/off, the latest face blend shapes and face mesh for the avatar
    /// </summary>
    public class VRMeetingFacialTrackingManager : MonoBehaviour
    {
        private static VRMeetingFacialTrackingManager _instance;

        /// <summary>
        /// Lazy singleton. It returns the scene's instance, or creates a new GameObject holding
        /// one, so callers always get an object.
        /// </summary>
        public static VRMeetingFacialTrackingManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<VRMeetingFacialTrackingManager>();
                    if (_instance == null)
                    {
                        _instance = new GameObject("VRMeetingFacialTrackingManager").AddComponent<VRMeetingFacialTrackingManager>();
                    }
                }
                return _instance;
            }
        }

        private bool isEnabled = false;
        private bool isShowingDebugInformation = false;
        private readonly Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float> latestBlendshapes = new Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float>();
        private Vector3[] latestFaceMeshVertices = new Vector3[0];

        public bool IsEnabled { get { return isEnabled; } }
        public bool IsShowingDebugInformation { get { return isShowingDebugInformation; } }

        private void Awake()
        {
            // The first instance wins. A later copy still runs, but instance does not return it.
            if (_instance == null)
            {
                _instance = this;
            }
            // Every enum key is filled with 0, so the getter returns a full neutral set even
            // before any result.
            foreach (FacialTrackingBlendshapeHandler.BlendshapeDef def in Enum.GetValues(typeof(FacialTrackingBlendshapeHandler.BlendshapeDef)))
            {
                latestBlendshapes[def] = 0f;
            }
        }

        public void EnableFacialTracking()
        {
            isEnabled = true;
            Debug.Log("[VRMeetingFacialTrackingManager::EnableFacialTracking]");
        }

        public void DisableFacialTracking()
        {
            isEnabled = false;
            ResetResult();
            Debug.Log("[VRMeetingFacialTrackingManager::DisableFacialTracking]");
        }

        public void ShowDebugInformation()
        {
            isShowingDebugInformation = true;
        }

        public void HideDebugInformation()
        {
            isShowingDebugInformation = false;
        }

        /// <summary>
        /// Face blend shape weights (0-1) of the last model result; all zero (neutral) while tracking is off
        /// </summary>
        public void GetARKitDataFromNNModel(ref Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float> blendshapes)
        {
            // A null dictionary is replaced with a new one. Keys already in the caller's
            // dictionary are overwritten, and other keys are left as they are.
            if (blendshapes == null)
            {
                blendshapes = new Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float>();
            }
            foreach (KeyValuePair<FacialTrackingBlendshapeHandler.BlendshapeDef, float> pair in latestBlendshapes)
            {
                // While tracking is off, zeros are returned instead of stale values.
                blendshapes[pair.Key] = isEnabled ? pair.Value : 0f;
            }
        }

        /// <summary>
        /// Face mesh vertices of the last model result; empty while tracking is off
        /// </summary>
        public Vector3[] GetFaceMeshVerticesFromNNModel()
        {
            // The stored array itself is returned, so a caller that writes into it changes the
            // kept result.
            return isEnabled ? latestFaceMeshVertices : new Vector3[0];
        }

        private void ResetResult()
        {
            // The keys are copied first, because assigning through the dictionary while
            // enumerating it would invalidate the enumerator.
            List<FacialTrackingBlendshapeHandler.BlendshapeDef> keys = new List<FacialTrackingBlendshapeHandler.BlendshapeDef>(latestBlendshapes.Keys);
            foreach (FacialTrackingBlendshapeHandler.BlendshapeDef key in keys)
            {
                latestBlendshapes[key] = 0f;
            }
            latestFaceMeshVertices = new Vector3[0];
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the field, so destroying a duplicate keeps the
            // real one reachable.
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
