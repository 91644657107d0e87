/*
 * Builds a top-down orthographic camera over the area described by the scene's MinimapFloorData,
 * and lets visualizeFloor narrow it to one floor. Awake finds the floor data, then the portal
 * posters, and only then creates the camera, because the camera's placement and size come from the
 * floor bounds. When visualizeFloor changes, Update destroys the previous floor's marker objects
 * and spawns a marker for every portal whose height lies inside the selected floor. Each frame it
 * then narrows the camera's clip planes to that floor's height range, or resets them to their
 * defaults when visualizeFloor is -1 or out of range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.Minimap
{
    public class MinimapVisualizer : MonoBehaviour
    {
        /// <summary>
        /// One instance is created for each portal on the selected floor; this component keeps and
        /// destroys those instances.
        /// </summary>
        [SerializeField] GameObject portalVisPrefab;

        private Camera minimapCamera;

        // Clip planes of the camera when all floors are shown
        private float defaultNearClipPlane;
        private float defaultFarClipPlane;
        
        private MinimapFloorData minimapFloorData;
        
        /// <summary>
        /// Collected once in Awake, so portal posters added to the scene later get no marker.
        /// </summary>
        private AltatroDeeplinkPosterUiHelper[] portalList;

        // Store the portal vis model that needs to be visualized
        private List<GameObject> portalVisList;

        // Control which floor is visible to camera. -1 shows all floor.
        public int visualizeFloor = -1;

        // To record last frame visualizeFloor state to check whether the visualizeFloor number has changed
        private int preVisualizeFloor = -1;

        void Awake()
        {
            InitializeMinimapFloorData();
            InitializeMinimapPortalData();
            InitializeMinimapCamera();
        }

        void Update()
        {
            // if visualizeFloor changed in this frame, destroy portal vis on last floor and visualize the new floor
            // if visualizeFloor is out of the boundries, show none of the portals
            if (visualizeFloor != preVisualizeFloor)
            {
                // Delete all portal that displys on last floor
                if (portalVisList != null)
                {
                    // Unity's Destroy takes effect at the end of the frame, but the list is
                    // cleared right away so it only ever holds the current floor's markers.
                    for (int i = 0; i < portalVisList.Count; ++i)
                    {
                        Destroy(portalVisList[i]);
                    }
                    portalVisList.Clear();
                }
                // Initialize the list
                if (portalVisList == null)
                {
                    // Both floor fields start at -1, so the list is first created on the first
                    // frame that visualizeFloor differs from -1.
                    portalVisList = new List<GameObject>();
                }

                // Visualize current floor
                if (visualizeFloor >= 0 && visualizeFloor < minimapFloorData.Floors.Length)
                {
                    for (int i = 0; i < portalList.Length; ++i)
                    {
                        // Half-open range: a portal exactly at MaxY is left out of this floor,
                        // while one exactly at MinY is included.
                        if (portalList[i].transform.position.y < minimapFloorData.Floors[visualizeFloor].MaxY && portalList[i].transform.position.y >= minimapFloorData.Floors[visualizeFloor].MinY)
                        {
                            GameObject visModel = Instantiate(portalVisPrefab);
                            // Placing the marker 0.01 below MaxY keeps it just past the near clip
                            // plane set below, so it stays inside the visible slab and above the
                            // floor's other geometry.
                            visModel.transform.position = new Vector3(portalList[i].transform.position.x, minimapFloorData.Floors[visualizeFloor].MaxY - 0.01f, portalList[i].transform.position.z);
                            portalVisList.Add(visModel);
                        }
                    }
                }
            }


            // The camera looks straight down, so clip distance equals height difference. Example:
            // a camera at y 30 and a floor spanning y 5 to 10 give near 20 and far 25, leaving
            // only geometry between y 5 and 10 visible. This runs every frame, so it follows any
            // camera move.
            if (visualizeFloor >= 0 && visualizeFloor < minimapFloorData.Floors.Length)
            {
                // change near clip plane and far clip plane to hide other floors
                minimapCamera.nearClipPlane = minimapCamera.transform.position.y - minimapFloorData.Floors[visualizeFloor].MaxY;
                minimapCamera.farClipPlane = minimapCamera.transform.position.y - minimapFloorData.Floors[visualizeFloor].MinY;

            }
            else
            {
                minimapCamera.nearClipPlane = defaultNearClipPlane;
                minimapCamera.farClipPlane = defaultFarClipPlane;
            }

            // Recorded after the rebuild, so markers are rebuilt only on a frame where
            // visualizeFloor was changed again.
            preVisualizeFloor = visualizeFloor;
        }

        /// <summary>
        /// Centers the camera on the X/Z midpoint of the floor data and places it 10 units above
        /// the highest floor bound, so every floor lies in front of it.
        /// </summary>
        private void InitializeMinimapCamera()
        {
            float avgX = (minimapFloorData.MinX + minimapFloorData.MaxX) * .5f;
            float avgZ = (minimapFloorData.MinZ + minimapFloorData.MaxZ) * .5f;
            float scaleX = Mathf.Abs(minimapFloorData.MaxX - minimapFloorData.MinX);
            float scaleZ = Mathf.Abs(minimapFloorData.MaxZ - minimapFloorData.MinZ);

            // Takes the largest of all MinY and MaxY values; with no floors it stays at -9999.
            float highestY = -9999;
            for (int i = 0; i < minimapFloorData.Floors.Length; ++i)
            {
                if (minimapFloorData.Floors[i].MinY > highestY)
                {
                    highestY = minimapFloorData.Floors[i].MinY;
                }
                if (minimapFloorData.Floors[i].MaxY > highestY)
                {
                    highestY = minimapFloorData.Floors[i].MaxY;
                }
            }

            // Create camera GO
            GameObject minimapCameraGo = new GameObject("MinimapCamera");
            minimapCameraGo.transform.SetParent(this.transform);
            minimapCameraGo.transform.position = new Vector3(avgX, highestY + 10, avgZ);
            minimapCameraGo.transform.rotation = Quaternion.Euler(90, 0, 0);
            minimapCamera = minimapCameraGo.AddComponent<Camera>();
            // Setup camera
            minimapCamera.orthographic = true;
            // Half the larger horizontal extent plus a 5-unit margin: X from 0 to 40 and Z from 0
            // to 20 give a size of 25.
            minimapCamera.orthographicSize = Mathf.Max(scaleX, scaleZ) * .5f + 5;
            minimapCamera.clearFlags = CameraClearFlags.SolidColor;
            minimapCamera.backgroundColor = new Color(19f / 255f, 27f / 255f, 38f / 255f);
            // StereoTargetEyeMask.None makes this a non-stereo camera instead of one that renders
            // to the headset's eyes.
            minimapCamera.stereoTargetEye = StereoTargetEyeMask.None;
            // Captured before any floor is selected, so these are the camera's own defaults; they
            // are restored whenever all floors are shown.
            defaultNearClipPlane = minimapCamera.nearClipPlane;
            defaultFarClipPlane = minimapCamera.farClipPlane;

            minimapCameraGo.AddComponent<MinimapCameraPostProcessing>();
        }

        private void InitializeMinimapFloorData()
        {
            // Takes the first active MinimapFloorData in the scene; the camera setup and Update
            // read it directly.
            minimapFloorData = FindObjectOfType<MinimapFloorData>();
        }

        private void InitializeMinimapPortalData()
        {
            portalList = (AltatroDeeplinkPosterUiHelper[])FindObjectsOfType(typeof(AltatroDeeplinkPosterUiHelper));
            Debug.LogError("[MinimapDevice::InitializeMinimapPortalData] Portal number in the scene: " + portalList.Length);
        }
    }
}
