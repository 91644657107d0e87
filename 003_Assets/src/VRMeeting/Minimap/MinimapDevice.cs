/*
 * Builds a top-down minimap from the scene's floor bounds and opens or closes a menu that shows
 * it. Awake finds the floor data and the portal helpers in the scene. If floor data exists, it
 * starts a coroutine that maps each portal's room token to a floor, creates an orthographic
 * camera, and renders one texture per floor into mapList. Open and close events then create or
 * destroy the menu instance, which is handed those textures, the floor data and the portals. The
 * static PortalToFloorDict is shared by every instance and is cleared in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.Minimap;
using VRMeeting.Altatro.Portal;
using VRMeeting.Data;
using System.Collections;

namespace VRMeeting.Minimap
{
    public class MinimapDevice : MonoBehaviour
    {
        [SerializeField]
        private GameObject mapMenuPrefab;
        [SerializeField]
        private Shader mapShader;

        /// <summary>
        /// Created only when floor data exists; it stays inactive and renders only through explicit
        /// Render calls.
        /// </summary>
        private Camera mapCamera;
        private RenderTexture mapRT;
        /// <summary>
        /// Holds one texture per floor in the same order as Floors. This component owns them and
        /// destroys them in OnDestroy.
        /// </summary>
        private List<Texture2D> mapList = new();
        private ViverseDeeplinkPosterUiHelper[] portalList;
        private MinimapFloorData mapFloorData;
        private GameObject menuObj;
        /// <summary>
        /// Kept so OnDestroy can stop the coroutine if it is still waiting for portal data.
        /// </summary>
        private IEnumerator initializeDictionaryCoroutine;

        /// <summary>
        /// Static, so any code can look up a room token's floor name. A later write for the same
        /// token replaces the earlier one.
        /// </summary>
        public static Dictionary<string, string> PortalToFloorDict = new Dictionary<string, string>();


        private void Awake()
        {
            InitializeMinimapFloorData();
            InitializeMinimapPortalData();

            // Without floor data, no camera or textures are made, and CreateMapMenu refuses to
            // open.
            if (HasMapFloorData())
            {
                initializeDictionaryCoroutine = InitializeDictionary();
                StartCoroutine(initializeDictionaryCoroutine);

                InitializeMinimapCamera();
                RenderMinimap();
            }
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<OpenMinimapEvent>(OnRequestOpenMinimap);
            EventBus.StartListeningEvent<CloseMinimapEvent>(OnRequestCloseMinimap);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<OpenMinimapEvent>(OnRequestOpenMinimap);
            EventBus.StopListeningEvent<CloseMinimapEvent>(OnRequestCloseMinimap);
        }

        private void OnDestroy()
        {
            // The textures are created at runtime, so destroying this component does not free them
            // unless they are destroyed here.
            for (int i = 0; i < mapList.Count; i++)
            {
                Destroy(mapList[i]);
            }

            PortalToFloorDict.Clear();

            if (initializeDictionaryCoroutine != null)
            {
                StopCoroutine(initializeDictionaryCoroutine);
                initializeDictionaryCoroutine = null;
            }
        }

        private void OnRequestOpenMinimap(OpenMinimapEvent theEvent)
        {
            Debug.Log("[MinimapDevice::OnRequestOpenMinimap] Disable interaction: " + theEvent.disableInteraction);
            CreateMapMenu(theEvent.disableInteraction);
        }
        
        private void OnRequestCloseMinimap(CloseMinimapEvent theEvent)
        {
            Debug.Log("[MinimapDevice::OnRequestCloseMinimap]");
            DestroyMapMenu();
        }

        private void InitializeMinimapCamera()
        {
            // The camera is centred on the XZ bounds. For example, X from -20 to 40 and Z from 0
            // to 30 give centre (10, 15), with sizes 60 and 30.
            float mapCenterX = (mapFloorData.MinX + mapFloorData.MaxX) * 0.5f;
            float mapCenterZ = (mapFloorData.MinZ + mapFloorData.MaxZ) * 0.5f;

            float mapSizeX = Mathf.Abs(mapFloorData.MaxX - mapFloorData.MinX);
            float mapSizeZ = Mathf.Abs(mapFloorData.MaxZ - mapFloorData.MinZ);

            // Determine camera's clip plane setting
            float topFloorMaxY = -9999f;

            // Checks both MinY and MaxY of every floor, so the result is the highest bound even if
            // a floor's Min and Max are swapped.
            for (int i = 0; i < mapFloorData.Floors.Length; i++)
            {
                if (mapFloorData.Floors[i].MinY > topFloorMaxY)
                {
                    topFloorMaxY = mapFloorData.Floors[i].MinY;
                }
                if (mapFloorData.Floors[i].MaxY > topFloorMaxY)
                {
                    topFloorMaxY = mapFloorData.Floors[i].MaxY;
                }
            }

            // Initialize camera to render minimap texture
            GameObject mapCameraObj = new GameObject("MinimapCamera");
            mapCameraObj.transform.SetParent(transform);
            // Placed 10 units above the highest floor bound. A 90-degree X rotation points the
            // camera straight down.
            mapCameraObj.transform.position = new Vector3(mapCenterX, topFloorMaxY + 10, mapCenterZ);
            mapCameraObj.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            // Kept inactive so it does not render every frame; RenderMinimap switches it on only
            // around each manual Render.
            mapCameraObj.SetActive(false);

            mapCamera = mapCameraObj.AddComponent<Camera>();
            mapCamera.orthographic = true;
            // Half of the larger extent gives a square view that covers both axes. With sizes 60
            // and 30 the size is 30, so the view is 60 by 60.
            mapCamera.orthographicSize = Mathf.Max(mapSizeX, mapSizeZ) * 0.5f;
            mapCamera.clearFlags = CameraClearFlags.SolidColor;
            mapCamera.backgroundColor = new Color(0.074509804f, 0.105882354f, 0.14901961f);
            // Renders to a texture only, never to a headset eye.
            mapCamera.stereoTargetEye = StereoTargetEyeMask.None;

            // Add post processing to the camera
            MinimapCameraPostProcessing postProcessing = mapCameraObj.AddComponent<MinimapCameraPostProcessing>();
            postProcessing.SetMapShader(mapShader);
        }

        private bool HasMapFloorData()
        {
            return mapFloorData != null;
        }

        private void InitializeMinimapFloorData()
        {
            mapFloorData = FindObjectOfType<MinimapFloorData>();
        }

        private void InitializeMinimapPortalData()
        {
            portalList = FindObjectsOfType<ViverseDeeplinkPosterUiHelper>();
            Debug.Log("[MinimapDevice::InitializeMinimapPortalData] Portal number in the scene: " + portalList.Length);
        }

        /// <summary>
        /// Runs as a coroutine because portal data fills in after the scene loads. Each portal is
        /// handled in turn, and the loop blocks on any portal whose data is still empty.
        /// </summary>
        private IEnumerator InitializeDictionary()
        {
            Debug.Log("[MinimapDevice::InitializeDictionary]");

            if (mapFloorData == null || portalList == null)
            {
                yield break;
            }

            for (int i = 0; i < portalList.Length; i++)
            {
                // Data is loaded after the scene is loaded. Wait until data is properly filled.
                while (portalList[i].NormalBtn.Data.Count == 0)
                {
                    yield return null;
                }

                for (int j = 0; j < portalList[i].NormalBtn.Data.Count; j++)
                {
                    string roomToken = portalList[i].NormalBtn.Data[j].RoomToken;

                    if (!string.IsNullOrEmpty(roomToken))
                    {
                        string roomName = "---";
                        string versionInfo = "version 1";
                        // The meeting lookup only provides the name and version for the log line.
                        // A failed lookup keeps the placeholders and still records the floor.
                        OrgMeetingAndTypeModel orgMeetingModel = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(roomToken);
                        
                        if (orgMeetingModel != null)
                        {
                            roomName = orgMeetingModel.name;
                            if(!string.IsNullOrEmpty(orgMeetingModel.versionInfo))
                            {
                                versionInfo = orgMeetingModel.versionInfo;
                            }
                        }

                        for (int z = 0; z < mapFloorData.Floors.Length; z++)
                        {
                            MinimapFloorData.FloorData floorData = mapFloorData.Floors[z];
                            string floorName = floorData.FloorName;

                            // Uses a half-open band [MinY, MaxY), so a portal exactly at a
                            // boundary belongs to the upper floor. If floor bands overlap, the
                            // last matching floor in the array wins.
                            if (portalList[i].transform.position.y < floorData.MaxY && portalList[i].transform.position.y >= floorData.MinY)
                            {
                                PortalToFloorDict[roomToken] = floorName;
                                Debug.Log($"[MinimapDevice::InitializeDictionary] Add portal data for room roomName({roomName}) - version({versionInfo}): roomToken({roomToken}) - floor({floorName})");
                            }
                        }
                    }
                }
            }
        }

        private void RenderMinimap()
        {
            // Create and get texture from camera
            mapRT = new RenderTexture(1500, 1500, 24);
            mapRT.name = "MinimapRT";
            mapCamera.targetTexture = mapRT;

            for (int i = 0; i < mapFloorData.Floors.Length; i++)
            {
                // Sets the clip planes so only geometry between the floor's MinY and MaxY is
                // drawn. With the camera at y 18 and a floor spanning 0 to 4, near is 14 and far
                // is 18.
                mapCamera.nearClipPlane = mapCamera.transform.position.y - mapFloorData.Floors[i].MaxY;
                mapCamera.farClipPlane = mapCamera.transform.position.y - mapFloorData.Floors[i].MinY;

                mapCamera.gameObject.SetActive(true);
                mapCamera.Render();
                mapCamera.gameObject.SetActive(false);

                // Copies the pixels out before the next floor overwrites the render texture, so
                // mapList index i matches Floors[i].
                Texture2D mapTexture = GetTexture(mapRT);
                mapList.Add(mapTexture);
            }

            if (mapRT != null)
            {
                Destroy(mapRT);
                mapRT = null;
            }
        }

        /// <summary>
        /// ReadPixels reads from whatever is in RenderTexture.active, so the target is swapped in
        /// and the previous active texture is restored afterwards. The caller owns the returned
        /// texture.
        /// </summary>
        private Texture2D GetTexture(RenderTexture renderTexture)
        {
            // Store current render texture and apply new one
            RenderTexture currRT = RenderTexture.active;
            RenderTexture.active = renderTexture;

            // Read pixel as 2D 
            bool createMipMap = true;
            Texture2D texture2D = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, createMipMap);
            texture2D.name = "CameraCapturedTexture";
            texture2D.ReadPixels(new Rect(0, 0, texture2D.width, texture2D.height), 0, 0);
            // Uploads the pixels to the GPU, including the mipmaps requested above.
            texture2D.Apply();

            // Reapply the original render texture
            RenderTexture.active = currRT;

            return texture2D;
        }

        private void CreateMapMenu(bool disableInteraction)
        {
            Debug.Log("[MinimapDevice::CreateMapMenu]");

            if (!HasMapFloorData())
            {
                Debug.Log("[MinimapDevice::CreateMapMenu] No map floor data in the scene. Failed to create map menu.");
                return;
            }

            // A surviving instance is only reactivated. It keeps its old position and interaction
            // setting, and disableInteraction is not applied again.
            if (menuObj != null)
            {
                menuObj.SetActive(true);
            }
            else
            {
                menuObj = Instantiate(mapMenuPrefab);
                BusinessMinimapMenuController mapMenuController = menuObj.GetComponent<BusinessMinimapMenuController>();
                mapMenuController.SetMapFloorData(mapFloorData);
                mapMenuController.SetMaps(mapList);
                mapMenuController.SetPortals(portalList);
                // The setters run before Initialize so that the controller has floors, maps and
                // portals when it sets itself up.
                mapMenuController.Initialize();

                if (disableInteraction)
                {
                    mapMenuController.BlockInteraction();
                }

                // Set up the position of map menu
                Vector3 spawnOffset = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
                // Flattening the head's forward direction keeps the menu level. If the head faces
                // straight down, the flattened vector is zero and the menu lands at the head
                // position.
                spawnOffset.y = 0;
                spawnOffset.Normalize();
                menuObj.transform.position = VRSystem.instance.HmdManager.CameraHeadObj.transform.position + spawnOffset * 1f;
                // Looks at a point further along the same direction, so the menu's forward axis
                // points away from the viewer, 1 unit in front of them.
                menuObj.transform.LookAt(VRSystem.instance.HmdManager.CameraHeadObj.transform.position + spawnOffset * 2f, Vector3.up);
            }

            EventBus.TriggerEvent(new MinimapPanelVisibleEvent(menuObj, true));
        }

        private void DestroyMapMenu()
        {
            if (menuObj != null)
            {
                // The hidden event fires before Destroy so listeners still receive a live object.
                // Clearing menuObj makes the next open build a fresh instance.
                EventBus.TriggerEvent(new MinimapPanelVisibleEvent(menuObj, false));

                // Destroy map menu
                Destroy(menuObj);
                menuObj = null;
            }
        }
    }
}
