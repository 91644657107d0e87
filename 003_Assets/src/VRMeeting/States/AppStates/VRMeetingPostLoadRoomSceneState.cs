/*
 * Turns a freshly loaded user-made room scene into a working meeting room, then asks the state
 * machine to move on to connecting to the room. EnterState reads the custom scene configuration
 * held in the session data and looks up named marker objects under the scene's "Logic" and "Scene"
 * roots. For each configured entry it either attaches components to the marker or swaps the marker
 * for a prefab copy that takes over its parent, local position, rotation and scale. Interactive
 * buttons, timeline events and area triggers share one running counter that numbers the reaction
 * objects they create, and the configuration is cleared only after the assignment steps have read
 * it. A separate set of coroutine helpers can render two reflection cubemaps of the room, one with
 * its alternate appearance switched on and one with it switched off.
 */
using CommonComponent.Utility;
using Sos.StreamingOcclusionCulling;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Timeline;
using VRMeeting.PDSBigScreen;
using VRMeeting.SpaceInteract;
using VRMeeting.Altatro.Bulletin;
using VRMeeting.Altatro.CustomScene;
using VRMeeting.Altatro.Portal;
namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// State object driven by the CommonComponent state machine through EnterState, UpdateState and
    /// ExitState; all of its setup work happens synchronously inside EnterState.
    /// </summary>
    public class VRMeetingPostLoadRoomSceneState : CommonComponent.IState
    {
        /// <summary>
        /// Device that toggles the room's alternate appearance; both cubemap coroutines switch it
        /// on for the dark capture and off for the white one, and RenderCubeCoroutine logs and
        /// stops if it is null.
        /// </summary>
        private RoomAppearanceChangeDevice appearanceDevice;
        /// <summary>
        /// Receives the two captured cubemaps: CubeMap2 gets the copy taken with the alternate
        /// appearance on, and CubeMap1 gets the copy taken with it off.
        /// </summary>
        private TwoColorReflectionAdjuster reflectionAdjuster;
        /// <summary>
        /// Snapshot of the Rotator objects taken by HideDynamicObjectsInScene, so
        /// ShowDynamicObjectsInScene can reactivate exactly those objects; FindObjectsOfType skips
        /// inactive objects and could not find them again once they are deactivated.
        /// </summary>
        private Rotator[] rotators;

        /// <summary>
        /// Entry point of the state; custom scene setup, when it applies, completes within this
        /// call before the transition to the room connection state is requested.
        /// </summary>
        public override void EnterState()
        {
            // Setup runs only when the room data names a custom scene (ugcSceneId above zero) and
            // its configuration has been loaded; a room with id 0 or no configuration goes
            // straight to the state change at the end.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ugcSceneId > 0 && VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData != null)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][EnterState] assign custom scene data");
                // Resets the counter that SetInteractObjects increments, so reaction objects in
                // this scene are numbered from 1 whatever earlier rooms used.
                interactObjIndex = 0;

                // GameObject.Find only returns active objects, so an inactive Logic root is
                // treated the same as a missing one and every logic step is skipped.
                GameObject logicGo = GameObject.Find("Logic");
                if (null != logicGo)
                {
                    // Each Assign step reads its own section of CurrentCustomSceneData and looks
                    // up a fixed child name under Logic; each logs and returns on a missing child
                    // or missing data, so an absent feature does not stop the steps after it.
                    AssignSpawnLocations(logicGo);
                    AssignSeats(logicGo);
                    AssignBigScreens(logicGo);
                    AssignOpenPortalBtns(logicGo);
                    AssignTransferBtns(logicGo);
                    AssignDirectPortals(logicGo);
                    AssignSubregionDevice(logicGo);
                    AssignRoomSoundSettingDevice(logicGo);
                    AssignAvatarChair(logicGo);
                    AssignBulletins(logicGo);
                    AssignPostProcessVolume(logicGo);
                    AssignDecoWalls(logicGo);

                    // These three run last and in this order because they share interactObjIndex:
                    // buttons take the first reaction numbers, then timeline events, then area
                    // triggers. Example: two buttons with one reaction each get 1 and 2, and the
                    // first timeline reaction then gets 3.
                    AssignInteractBtns(logicGo);
                    AssignTimeLineEvents(logicGo);
                    AssignAreaTriggers(logicGo);
                }
                else
                {
                    Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][EnterState] Logic game object not found");
                }

                // Teleport surfaces and streamed models are looked up under a separate Scene root;
                // if it is absent only these two steps are skipped.
                GameObject sceneGo = GameObject.Find("Scene");
                if (null != sceneGo)
                {
                    AssignTeleportAreas(sceneGo);
                    AssignPolygonStreamingModel(sceneGo);
                }
                else
                {
                    Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][EnterState] Scene game object not found");
                }

                // Runs for custom scenes only, so built-in rooms keep their light culling masks
                // unchanged.
                AdjustLightCullMask();
                // Called only after AssignSpawnLocations has attached this scene's spawn info
                // components.
                VRMeetingAvatarSpawnLocationManager.instance.DetermineSpawnLocation();

                // Cleared only once every step that reads CurrentCustomSceneData has run in this
                // call.
                VRMeetingDataManager.instance.SessionData.ClearCustomSceneData();
            }

            // Reached for custom and built-in rooms alike; the transition is requested by raising
            // an event on the event bus rather than by calling the state machine directly.
            GoToRoomConnectionState();
        }

        /// <summary>
        /// EnterState finishes its work synchronously and hands off through an event, so there is
        /// nothing to undo on exit and nothing to poll each frame.
        /// </summary>
        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        #region Cube rendering

        /// <summary>
        /// Deactivates the rotating objects and both controller models so they are absent while the
        /// probes render; it must be paired with ShowDynamicObjectsInScene on the same instance,
        /// which relies on the cached rotators array.
        /// </summary>
        private void HideDynamicObjectsInScene()
        {
            // Overwrites any earlier snapshot; the array holds only objects that are active at
            // this moment.
            rotators = UnityEngine.Object.FindObjectsOfType<Rotator>();
            SetRotatorObjectsActive(false);

            CommonComponent.VRSystem.instance.LeftControllerManager.HideControllerModel("");
            CommonComponent.VRSystem.instance.RightControllerManager.HideControllerModel("");
        }

        private void ShowDynamicObjectsInScene()
        {
            SetRotatorObjectsActive(true);

            CommonComponent.VRSystem.instance.LeftControllerManager.ShowControllerModel("");
            CommonComponent.VRSystem.instance.RightControllerManager.ShowControllerModel("");
        }

        /// <summary>
        /// Does nothing until a snapshot has been taken, so calling Show before Hide leaves the
        /// rotators untouched while the controller models are still shown.
        /// </summary>
        private void SetRotatorObjectsActive(bool active)
        {
            if (rotators != null)
            {
                for (int i = 0; i < rotators.Length; i++)
                {
                    rotators[i].gameObject.SetActive(active);
                }
            }
        }

        /// <summary>
        /// Captures two realtime probe cubemaps, dark with the alternate appearance on and white
        /// with it off, copies each into a standalone render texture for reflectionAdjuster, then
        /// requests the room connection state. Each yield return null lets one frame pass, so
        /// hidden objects and appearance changes are applied before the next probe renders.
        /// </summary>
        private IEnumerator RenderCubeCoroutine(ReflectionProbe probeWhite, ReflectionProbe probeDark)
        {
            if (null == appearanceDevice)
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState::RenderCubeCoroutine] No RoomAppearanceChangeDevice found in scene. Cannot render.");
                yield break;
            }

            Debug.Log("[VRMeetingPostLoadRoomSceneState::RenderCubeCoroutine] Start render cubemap.");
            QualitySettings.realtimeReflectionProbes = true; // For some reason rendering wait would be infinity if disable realtime relfection probe, so enable it now

            // Don't use Time.time which is effected by Time.timeScale
            float startTimeForProfiling = Time.realtimeSinceStartup;
            yield return null;

            // Black room environment mode
            HideDynamicObjectsInScene();
            // The alternate appearance must be on while the dark probe renders and switched off
            // before the white probe, otherwise both cubemaps would capture the same look.
            appearanceDevice.TurnOnAppearance(true);
            yield return null;
            // The probe renders its faces over several frames (see RenderProbeCubeMapRealtime), so
            // the loop below waits frame by frame until the probe exposes a texture.
            RenderProbeCubeMapRealtime(probeDark);
            while (null == probeDark.texture) { yield return null; }
            // The probe's texture is rendered into again whenever that probe refreshes, so
            // reflectionAdjuster is given a separate copy made by CopyTexture.
            reflectionAdjuster.CubeMap2 = CopyTexture(probeDark.texture);
            appearanceDevice.TurnOffAppearance(true);
            yield return null;

            // White room environment mode
            RenderProbeCubeMapRealtime(probeWhite);
            while (null == probeWhite.texture) { yield return null; }
            reflectionAdjuster.CubeMap1 = CopyTexture(probeWhite.texture);
            yield return null;
            // Rotators and controller models come back only after both captures have been copied.
            ShowDynamicObjectsInScene();

            float endTimeForProfiling = Time.realtimeSinceStartup;
            Debug.Log($"[PostLoadRoomSceneState::RenderCubeCoroutine] Total spent time: {endTimeForProfiling-startTimeForProfiling}");
            GoToRoomConnectionState();
        }

        /// <summary>
        /// Shared exit of EnterState and both render coroutines; the target state is passed as its
        /// integer enum value.
        /// </summary>
        private void GoToRoomConnectionState()
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.RoomConnectionState));
        }

        // Mark: Not sure if can be used
        private void RenderProbeCubeMapRealtime(ReflectionProbe reflectionProbe)
        {
            // ViaScripting makes the probe render only when RenderProbe is called, and
            // IndividualFaces spreads the six faces over separate frames, which is why
            // RenderCubeCoroutine polls for the texture afterwards.
            reflectionProbe.mode = ReflectionProbeMode.Realtime;
            reflectionProbe.refreshMode = ReflectionProbeRefreshMode.ViaScripting;
            reflectionProbe.timeSlicingMode = ReflectionProbeTimeSlicingMode.IndividualFaces;
            reflectionProbe.RenderProbe();
        }

        /// <summary>
        /// Builds a mip-mapped cube render texture the same size as the source and copies every
        /// face at every mip level with Graphics.CopyTexture, which copies on the GPU and needs
        /// compatible formats on both sides; hence the format choice below.
        /// </summary>
        private RenderTexture CopyTexture(Texture srcCubmap)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState::CopyTexture] Source cubmap texture format: " + srcCubmap.graphicsFormat);
            // ARGB32 stays as the fallback for any source format other than the two matched below.
            RenderTextureFormat copyFormatForBlackRoomCube = RenderTextureFormat.ARGB32;
            // Quests use RenderTextureFormat.ARGB2101010 which can't copy
            // See here for formats they operate on: https://developer.oculus.com/documentation/unity/unity-cubemaps/#compatible-formats
            switch (srcCubmap.graphicsFormat)
            {
                // 8-bit normalized RGBA maps to ARGB32 and 16-bit float RGBA maps to ARGBHalf, so
                // the copy keeps the source's precision per channel.
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm:
                    copyFormatForBlackRoomCube = RenderTextureFormat.ARGB32;
                    break;
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16A16_SFloat:
                    copyFormatForBlackRoomCube = RenderTextureFormat.ARGBHalf;
                    break;
                default:
                    break;
            }

            // Borrow from ShaderlandCubemapBlender.CreateBlendTexture
            // Not sure but copy the format from pre-generated cube map to get more detail.
            RenderTexture result = new RenderTexture(srcCubmap.width, srcCubmap.height, 16, copyFormatForBlackRoomCube);
            result.name = "Cubemap render texture";
            result.dimension = TextureDimension.Cube;
            result.isPowerOfTwo = true;
            // A full mip chain on the destination gives each per-level copy below a target level
            // to write into.
            result.useMipMap = true;
            result.hideFlags = HideFlags.None;

            // Border from ShaderlandCubemapBlender.SyncBlendTextureSettings
            if (srcCubmap != null)
            {
                // Anisotropy, filter mode and mip bias are carried over from the source so the
                // copy samples the same way.
                result.anisoLevel = srcCubmap.anisoLevel;
                result.filterMode = srcCubmap.filterMode;
                result.mipMapBias = srcCubmap.mipMapBias;
            }

            // Loops from mip 0 up to log2 of the width inclusive. Example: a 128-pixel cubemap
            // gives log2 = 7, so levels 0 through 7 (128 down to 1 pixel) are copied, six faces
            // each, 48 copies in all.
            for (int i = 0; i <= (int)Mathf.Log(result.width, 2.0f); ++i)
            {
                Graphics.CopyTexture(srcCubmap, (int)CubemapFace.PositiveX, i, result, (int)CubemapFace.PositiveX, i);
                Graphics.CopyTexture(srcCubmap, (int)CubemapFace.NegativeX, i, result, (int)CubemapFace.NegativeX, i);
                Graphics.CopyTexture(srcCubmap, (int)CubemapFace.PositiveY, i, result, (int)CubemapFace.PositiveY, i);
                Graphics.CopyTexture(srcCubmap, (int)CubemapFace.NegativeY, i, result, (int)CubemapFace.NegativeY, i);
                Graphics.CopyTexture(srcCubmap, (int)CubemapFace.PositiveZ, i, result, (int)CubemapFace.PositiveZ, i);
                Graphics.CopyTexture(srcCubmap, (int)CubemapFace.NegativeZ, i, result, (int)CubemapFace.NegativeZ, i);
            }

            return result;
        }

        /// <summary>
        /// Makes a temporary camera for RenderToCubemap. Its depth is one below the headset eye
        /// camera so it comes earlier in the camera order, it targets no eye so it takes no part in
        /// stereo output, and HDR is off, in line with the 8-bit ARGB32 cubemap that
        /// RenderProbeCubeMap renders into.
        /// </summary>
        private Camera CreateRenderCamera()
        {
            GameObject cameraGo = new GameObject("CubemapCamera");
            Camera renderProbeCamera = cameraGo.AddComponent<Camera>();
            renderProbeCamera.depth = CommonComponent.VRSystem.instance.HmdManager.CameraEyeObj.GetComponent<Camera>().depth - 1;
            renderProbeCamera.stereoTargetEye = StereoTargetEyeMask.None;
            renderProbeCamera.allowHDR = false;
            renderProbeCamera.clearFlags = CameraClearFlags.Skybox;
            renderProbeCamera.useOcclusionCulling = true;
            
            return renderProbeCamera;
        }

        /// <summary>
        /// Destroys the camera's whole GameObject rather than only the component, so no empty
        /// object remains.
        /// </summary>
        private void DestroyRenderCamera(Camera camera)
        {
            GameObject.Destroy(camera.gameObject);
        }

        /// <summary>
        /// Variant of RenderCubeCoroutine that renders each probe through a temporary camera into a
        /// new cubemap installed as the probe's custom texture; RenderToCubemap finishes within the
        /// call, so no texture polling is needed. appearanceDevice must be set before this
        /// coroutine starts.
        /// </summary>
        private IEnumerator RenderCubeCoroutineCustom(ReflectionProbe probeWhite, ReflectionProbe probeDark)
        {
            // Don't use Time.time which is effected by Time.timeScale
            float startTimeForProfiling = Time.realtimeSinceStartup;
            yield return null;
            Camera cubemapRenderCamera = CreateRenderCamera();
            yield return null;

            // Black room environment mode
            HideDynamicObjectsInScene();
            // Same order as RenderCubeCoroutine: appearance on for the dark probe, off before the
            // white one, with a frame in between for the change to take effect.
            appearanceDevice.TurnOnAppearance(true);
            yield return null;
            RenderProbeCubeMap(probeDark, cubemapRenderCamera);
            appearanceDevice.TurnOffAppearance(true);
            yield return null;

            // White room environment mode
            RenderProbeCubeMap(probeWhite, cubemapRenderCamera);
            yield return null;

            ShowDynamicObjectsInScene();
            // The camera is destroyed only after both probes are rendered, since both calls reuse
            // it.
            DestroyRenderCamera(cubemapRenderCamera);

            float endTimeForProfiling = Time.realtimeSinceStartup;
            Debug.Log($"[PostLoadRoomSceneState::RenderCubeCoroutineCustom] Total spent time: {endTimeForProfiling - startTimeForProfiling}");
            GoToRoomConnectionState();
        }

        /// <summary>
        /// Renders a probe's surroundings with camera.RenderToCubemap into a new 1024x1024 ARGB32
        /// cube render texture, switches the probe to Custom mode and installs the result as its
        /// customBakedTexture; the time taken is logged for profiling.
        /// </summary>
        private void RenderProbeCubeMap(ReflectionProbe reflectionProbe, Camera camera)
        {
            float profilingTimeStart = Time.realtimeSinceStartup;
            Texture previousTexture = null;
            // Reads whichever texture the probe currently uses in Baked or Custom mode so its
            // sampling settings can be reused; a Realtime probe has none here, and the new texture
            // keeps Unity's default sampling settings.
            if (ReflectionProbeMode.Baked == reflectionProbe.mode)
            {
                previousTexture = reflectionProbe.bakedTexture;
            }
            else if (ReflectionProbeMode.Custom == reflectionProbe.mode)
            {
                previousTexture = reflectionProbe.customBakedTexture;
            }
            // Custom mode makes the probe use customBakedTexture, which is assigned at the end of
            // this method.
            reflectionProbe.mode = ReflectionProbeMode.Custom;

            // The size is fixed whatever the probe's previous resolution was; the previous texture
            // contributes only its anisotropy, filter mode and mip bias.
            RenderTexture renderTexture = new RenderTexture(1024, 1024, 16, RenderTextureFormat.ARGB32);
            renderTexture.name = "Cubemap render texture";
            renderTexture.dimension = TextureDimension.Cube;
            renderTexture.isPowerOfTwo = true;
            renderTexture.useMipMap = true;
            renderTexture.hideFlags = HideFlags.None;
            if (previousTexture != null)
            {
                renderTexture.anisoLevel = previousTexture.anisoLevel;
                renderTexture.filterMode = previousTexture.filterMode;
                renderTexture.mipMapBias = previousTexture.mipMapBias;
            }
            reflectionProbe.customBakedTexture = null; // To destroy unused cubemap
            camera.gameObject.transform.position = reflectionProbe.transform.position;
            camera.gameObject.transform.rotation = reflectionProbe.transform.rotation;
            // A failed render only logs a warning; the texture is still assigned to the probe
            // below.
            if (!camera.RenderToCubemap(renderTexture))
            {
                Debug.LogWarning("[PostLoadRoomSceneState::RenderProbeCubeMap] Render fail");
            }

            float profilingTimeEnd = Time.realtimeSinceStartup;
            reflectionProbe.customBakedTexture = renderTexture;
            Debug.Log($"[PostLoadRoomSceneState::RenderProbeCubeMap] Render time: {profilingTimeEnd-profilingTimeStart}");
        }
        #endregion Cube rendering

        /// <summary>
        /// Adds one VRMeetingAvatarSpawnInfo component per configured spawn point that exists as a
        /// child of SpawnLocations, next to a single VRMeetingAvatarSpawnLocations component.
        /// Configured names with no matching child are skipped apart from the log line.
        /// </summary>
        private void AssignSpawnLocations(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignSpawnLocations][Enter]");
            // Transform.Find looks only at direct children unless given a slash-separated path,
            // and it does find inactive children.
            Transform tempSpawnLocationsTrans = inLogicGo.transform.Find("SpawnLocations");
            if (null == tempSpawnLocationsTrans)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignSpawnLocations][Leave] Cannot find tempSpawnLocationsTrans");
                return;
            }
            VRMeetingAvatarSpawnLocations selfAvatarSpawnLocations = null;
            if (null == selfAvatarSpawnLocations)
            {
                selfAvatarSpawnLocations = tempSpawnLocationsTrans.gameObject.AddComponent<VRMeetingAvatarSpawnLocations>();
            }

            VRMeeting.Data.CustomSceneConfigSpawnLocationData[] tempSpawnLocations = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.spawnLocations;
            if (null != tempSpawnLocations)
            {
                for (int i = 0; i < tempSpawnLocations.Length; ++i)
                {
                    string tempTransName = tempSpawnLocations[i].transformName;
                    Transform tempSpawnLocationTrans = tempSpawnLocationsTrans.Find(tempTransName);
                    Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignSpawnLocations] tempSpawnLocationTrans : " + tempTransName);
                    if (null != tempSpawnLocationTrans)
                    {
                        // The info component goes on the SpawnLocations object, not on the child,
                        // so that one object carries one VRMeetingAvatarSpawnInfo per found spawn
                        // point, in configuration order.
                        VRMeetingAvatarSpawnInfo tempAvatarSpawnInfo = tempSpawnLocationsTrans.gameObject.AddComponent<VRMeetingAvatarSpawnInfo>();
                        // World position and rotation are stored as values, so moving the child
                        // afterwards does not move the spawn point.
                        tempAvatarSpawnInfo.avatarSpawnPosition = tempSpawnLocationTrans.position;
                        tempAvatarSpawnInfo.avatarSpawnRotation = tempSpawnLocationTrans.rotation;
                        tempAvatarSpawnInfo.avatarSpawnRadius = tempSpawnLocations[i].radius;
                    }
                }
            }
            else
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignSpawnLocations][Leave] No spawnLocations data");
                return;
            }
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignSpawnLocations][Leave]");
        }

        /// <summary>
        /// Marks configured children of the Scene root as teleport targets: entries in
        /// teleportAreas get a TeleportableObject tagged Valid and entries in nonTeleportAreas one
        /// tagged Invalid. The two lists are processed independently, so a null list only skips its
        /// own half.
        /// </summary>
        private void AssignTeleportAreas(GameObject inSceneGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTeleportAreas][Enter]");
            var tempTeleportAreas = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.scene.teleportAreas;
            var tempNonTeleportAreas = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.scene.nonTeleportAreas;
            if (null != tempTeleportAreas)
            {
                for (int i = 0; i < tempTeleportAreas.Length; ++i)
                {
                    string tempTransName = tempTeleportAreas[i].transformName;
                    Transform tempTeleportTrans = inSceneGo.transform.Find(tempTransName);
                    Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTeleportAreas] Teleport transform name : " + tempTransName);
                    if (null != tempTeleportTrans)
                    {
                        VRMeeting.Teleport.TeleportableObject teleportableObject = tempTeleportTrans.gameObject.AddComponent<VRMeeting.Teleport.TeleportableObject>();
                        if (null != teleportableObject)
                        {
                            teleportableObject.CurrentTeleportingTag = VRMeeting.Teleport.TeleportingTag.Valid;
                            tempTeleportTrans.gameObject.layer = LayerMask.NameToLayer("Teleport");
                        }
                    }
                }
            }
            else
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTeleportAreas] tempTeleportAreas is null");
            }

            if (null != tempNonTeleportAreas)
            {
                for (int i = 0; i < tempNonTeleportAreas.Length; ++i)
                {
                    string tempTransName = tempNonTeleportAreas[i].transformName;
                    Transform tempTeleportTrans = inSceneGo.transform.Find(tempTransName);
                    Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTeleportAreas] Non Teleport transform name : " + tempTransName);
                    if (null != tempTeleportTrans)
                    {
                        VRMeeting.Teleport.TeleportableObject teleportableObject = tempTeleportTrans.gameObject.AddComponent<VRMeeting.Teleport.TeleportableObject>();
                        if (null != teleportableObject)
                        {
                            // Valid and invalid areas both go onto the Teleport layer, so the tag,
                            // not the layer, tells them apart.
                            teleportableObject.CurrentTeleportingTag = VRMeeting.Teleport.TeleportingTag.Invalid;
                            tempTeleportTrans.gameObject.layer = LayerMask.NameToLayer("Teleport");
                        }
                    }
                }
            }
            else
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTeleportAreas] tempNonTeleportAreas is null");
            }
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTeleportAreas][Leave]");
        }

        /// <summary>
        /// Turns the Table child of Logic into a custom-shaped table and gives it one seat target
        /// per configured seat found under Table. A missing marker, prefab or seat script skips
        /// only that seat, so the array handed to the table can be shorter than the configuration.
        /// </summary>
        private void AssignSeats(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignSeats][Enter]");
            Transform tempTableTrans = inLogicGo.transform.Find("Table");
            if (null == tempTableTrans)
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignSeats][Leave] Table game object not found");
                return;
            }

            VRMeeting.Table.Table table = null;
            if (null != tempTableTrans)
            {
                table = tempTableTrans.gameObject.AddComponent<VRMeeting.Table.Table>();
                table.ForceSetShapeAndSizeToCustom();
            }

            VRMeeting.Data.CustomSceneConfigSeatData[] tempSeat = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.seats;
            if (null != tempSeat)
            {
                var tempSeatList = new List<VRMeeting.Table.TeleportableSeat>();
                for (int i = 0; i < tempSeat.Length; ++i)
                {
                    // The path form "Table/<name>" lets Transform.Find reach a grandchild of Logic
                    // in one call; any further slashes in the configured name are followed deeper.
                    string tempTransName = "Table/" + tempSeat[i].transformName;
                    Transform tempSeatTrans = inLogicGo.transform.Find(tempTransName);
                    if (null != tempSeatTrans)
                    {
                        Debug.Log($"[VRMeetingPostLoadRoomSceneState][AssignSeats] Try to create prefab for seat : {tempSeat[i].transformName}, index : {tempSeat[i].index}");
                        // Resources.Load returns null when no asset exists at this path, which
                        // leads to the warning branch for this seat.
                        UnityEngine.Object tempSeatPrefab = Resources.Load("Table/SeatTarget");
                        if (null != tempSeatPrefab)
                        {
                            var tempObject = UnityEngine.Object.Instantiate(tempSeatPrefab) as GameObject;
                            var teleportableSeatScript = tempObject.GetComponent<VRMeeting.Table.TeleportableSeat>();
                            if (null != teleportableSeatScript)
                            {
                                teleportableSeatScript.SeatIndex = tempSeat[i].index;
                                teleportableSeatScript.CurrentTeleportingTag = VRMeeting.Teleport.TeleportingTag.Valid;

                                tempObject.transform.SetParent(tempSeatTrans);
                                // Scale is local, so the seat target ends up at a tenth of the
                                // marker's scale; position and rotation are zeroed so it sits
                                // exactly on the marker.
                                tempObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                                tempObject.transform.localPosition = Vector3.zero;
                                tempObject.transform.localRotation = Quaternion.identity;

                                tempSeatList.Add(teleportableSeatScript);

                                var chairTransName = tempSeat[i].chairTransformName;
                                if (false == string.IsNullOrEmpty(chairTransName))
                                {
                                    Debug.Log($"[VRMeetingPostLoadRoomSceneState][AssignSeats] chairTransformName{chairTransName}");
                                    // Unlike the seat lookup, the chair is searched by name across
                                    // all active objects in the scene, not only under Table.
                                    var chairObject = GameObject.Find(chairTransName);
                                    if (null != chairObject)
                                    {
                                        // The ChairHelper receives the same seat index as the seat
                                        // target created for this entry.
                                        var chairHelper = chairObject.AddComponent<VRMeeting.Table.FixedChair.ChairHelper>();
                                        chairHelper.SeatIndex = tempSeat[i].index;
                                    }
                                    else
                                    {
                                        Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignSeats] chairTransformName{chairTransName} not found");
                                    }
                                }
                            }
                            else
                            {
                                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignSeats] TeleportableSeat script not found");
                            }
                        }
                        else
                        {
                            Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignSeats] SeatTarget not found in resources folder");
                        }
                    }
                    else
                    {
                        Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignSeats] Not found : {tempSeat[i].transformName} in the scene");
                    }
                }

                // Assignment and setup happen once after the loop, so the table receives the
                // complete seat list; both calls run even when that list is empty.
                table.AssignSeats(tempSeatList.ToArray());
                table.SetupSeats();
                // AlwaysOnTableHandler is added only when seat data exists, since it sits inside
                // the branch for a non-null seat array.
                tempTableTrans.gameObject.AddComponent<VRMeeting.Table.AlwaysOnTableHandler>();
            }
            else
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignSeats] No seat found in custom scene data");
            }
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignSeats][Leave]");
        }

        /// <summary>
        /// Replaces each configured marker under BigScreens with an instance of the BigScreenRoot
        /// prefab, giving it the configured screen index and the marker's parent and local pose,
        /// then destroys the marker.
        /// </summary>
        private void AssignBigScreens(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignBigScreens][Enter]");
            var tempBigScreenTrans = inLogicGo.transform.Find("BigScreens");
            if (null == tempBigScreenTrans)
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignBigScreens][Leave] BigScreens not found");
                return;
            }

            var tempBigScreens = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.bigScreens;
            if (null != tempBigScreens)
            {
                for (int i = 0; i < tempBigScreens.Length; ++i)
                {
                    string tempTransName = tempBigScreens[i].transformName;
                    var sourceTrans = tempBigScreenTrans.Find(tempTransName);
                    Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignBigScreens] big screen transform name : " + tempTransName);
                    if (null == sourceTrans)
                    {
                        Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignBigScreens] {tempTransName} not found");
                        continue;
                    }

                    // A missing BigScreenRoot prefab is reported once per entry and leaves that
                    // marker in place.
                    UnityEngine.Object tempBigScreen = Resources.Load("BigScreen/BigScreenRoot");
                    if (null != tempBigScreen)
                    {
                        var replaceObject = UnityEngine.Object.Instantiate(tempBigScreen) as GameObject;
                        if (null != replaceObject)
                        {
                            PDSBigScreenController bigScreenController = replaceObject.GetComponent<PDSBigScreenController>();
                            if (null != bigScreenController)
                            {
                                bigScreenController.SetScreenIndex(tempBigScreens[i].index);
                                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignBigScreens] Set big screen index : " + tempBigScreens[i].index);
                            }

                            // The parent is set first so the local values copied next are read in
                            // the same space as the marker's, which puts the new object exactly
                            // where the marker was.
                            replaceObject.transform.SetParent(sourceTrans.parent);
                            replaceObject.transform.localScale = sourceTrans.localScale;
                            replaceObject.transform.localPosition = sourceTrans.localPosition;
                            replaceObject.transform.localRotation = sourceTrans.localRotation;

                            // Destroy takes effect at the end of the frame, so the marker still
                            // exists for the rest of this frame.
                            GameObject.Destroy(sourceTrans.gameObject);
                        }
                        else
                        {
                            Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignBigScreens] Create tempBigScreenGo failed");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignBigScreens] Unable to load BigScreen/BigScreenRoot");
                    }
                }
            }
            else
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignBigScreens] No big screen data of custom scene");
                return;
            }
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignBigScreens][Leave]");
        }

        /// <summary>
        /// Replaces each configured marker under OpenPortalBtns with the open-portal switcher
        /// prefab. The UI helper on the switcher's normal button gets the configured index and the
        /// closed-state visuals, the helper on its pressed button gets the opened-state visuals,
        /// and a deep-link poster helper on the prefab root receives both helpers, the portal
        /// position and rotation, the tag, the poster object names and the marker. The switcher
        /// then takes the marker's parent and local pose and the marker is destroyed.
        /// </summary>
        private void AssignOpenPortalBtns(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns][Enter]");
            var tempOpenPortalBtnTrans = inLogicGo.transform.Find("OpenPortalBtns");
            if (null == tempOpenPortalBtnTrans)
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns][Leave] OpenPortalBtns not found");
                return;
            }

            var tempOpenPortalBtnDatas = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.openPortalBtns;
            if (null != tempOpenPortalBtnDatas)
            {
                for (int i = 0; i < tempOpenPortalBtnDatas.Length; ++i)
                {
                    string tempTransName = tempOpenPortalBtnDatas[i].transformName;
                    var sourceTrans = tempOpenPortalBtnTrans.Find(tempTransName);
                    Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] transform name : " + tempTransName);
                    if (null == sourceTrans)
                    {
                        Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] {tempTransName} not found");
                        continue;
                    }

                    var tempOpenPortalBtnObject = Resources.Load("CustomScenePrefabs/CustomSceneOpenPortalSwitcherObj");
                    if (null != tempOpenPortalBtnObject)
                    {
                        var openPortalBtnGo = UnityEngine.Object.Instantiate(tempOpenPortalBtnObject) as GameObject;
                        if (null != openPortalBtnGo)
                        {
                            var openPortalBtnSwitcher = openPortalBtnGo.GetComponent<ViverseOpenSuperAppPortalBtnSwitcher>();
                            // Without the switcher component the new instance is neither set up
                            // nor moved, and the marker stays.
                            if (null != openPortalBtnSwitcher)
                            {
                                var closedPortalUiHelper = openPortalBtnSwitcher.normalBtn.gameObject.GetComponent<ViverseCustomSceneOpenPortalUiHelper>();
                                // Everything in this block depends on the closed-state helper; if
                                // it is absent, the prefab is still moved into place and the
                                // marker destroyed.
                                if (null != closedPortalUiHelper)
                                {
                                    closedPortalUiHelper.SetIndex(tempOpenPortalBtnDatas[i].index);
                                    Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] Set index : " + tempOpenPortalBtnDatas[i].index);
                                    // Portal position and rotation are built from separate X, Y
                                    // and Z fields of the entry; the rotation vector is passed on
                                    // as is.
                                    Vector3 portalPos = new Vector3(tempOpenPortalBtnDatas[i].portalPositionX,
                                                                    tempOpenPortalBtnDatas[i].portalPositionY,
                                                                    tempOpenPortalBtnDatas[i].portalPositionZ);
                                    Vector3 portalRot = new Vector3(tempOpenPortalBtnDatas[i].portalRotationX,
                                                                    tempOpenPortalBtnDatas[i].portalRotationY,
                                                                    tempOpenPortalBtnDatas[i].portalRotationZ);
                                    var openedPortalUiHelper = openPortalBtnSwitcher.pressedBtn.gameObject.GetComponent<ViverseCustomSceneOpenPortalUiHelper>();
                                    // The poster helper is read from the prefab root, while the
                                    // two portal helpers come from the switcher's buttons; without
                                    // the poster helper the deep link is skipped but the button
                                    // visuals below are still set up.
                                    var deeplinkPosterUiHelper = openPortalBtnGo.GetComponent<ViverseDeeplinkPosterUiHelper>();
                                    if (null == deeplinkPosterUiHelper)
                                    {
                                        Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] deeplinkPosterUiHelper is null");
                                    }
                                    else
                                    {
                                        deeplinkPosterUiHelper.SetCustomSceneDeepLink(
                                           closedPortalUiHelper,
                                           openedPortalUiHelper,
                                           portalPos,
                                           portalRot,
                                           tempOpenPortalBtnDatas[i].tag,
                                           tempOpenPortalBtnDatas[i].posterRendererTransNames,
                                           tempOpenPortalBtnDatas[i].posterTitleTransNames,
                                           sourceTrans);
                                    }

                                    // All six state visuals are looked up under the marker, as
                                    // direct children or by path, before the marker is destroyed
                                    // at the end of this iteration.
                                    Transform normalTransform = sourceTrans.Find(tempOpenPortalBtnDatas[i].normalBtnTransName);
                                    Transform hoverTransform = sourceTrans.Find(tempOpenPortalBtnDatas[i].hoverBtnTransName);
                                    Transform pressedTransform = sourceTrans.Find(tempOpenPortalBtnDatas[i].pressedBtnTransName);
                                    Transform openedNormalTransform = sourceTrans.Find(tempOpenPortalBtnDatas[i].openedNormalBtnTransName);
                                    Transform openedHoverTransform = sourceTrans.Find(tempOpenPortalBtnDatas[i].openedHoverBtnTransName);
                                    Transform openedPressedTransform = sourceTrans.Find(tempOpenPortalBtnDatas[i].openedPressedBtnTransName);

                                    // The else-if chain reports only the first missing
                                    // closed-state visual and then skips the closed-state
                                    // SetupInteractBtn; the opened state is checked on its own
                                    // below.
                                    if (null == normalTransform)
                                    {
                                        Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] normalTransform {tempOpenPortalBtnDatas[i].normalBtnTransName} not found");
                                    }
                                    else if (null == hoverTransform)
                                    {
                                        Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] hoverTransform {tempOpenPortalBtnDatas[i].hoverBtnTransName} not found");
                                    }
                                    else if (null == pressedTransform)
                                    {
                                        Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] pressedTransform {tempOpenPortalBtnDatas[i].pressedBtnTransName} not found");
                                    }
                                    else
                                    {
                                        closedPortalUiHelper.SetupInteractBtn(normalTransform.gameObject, hoverTransform.gameObject, pressedTransform.gameObject, sourceTrans);
                                    }

                                    // Fetched the same way as openedPortalUiHelper above, from the
                                    // switcher's pressed button.
                                    var openedSuperappPortalFromUsefulHelper = openPortalBtnSwitcher.pressedBtn.gameObject.GetComponent<ViverseCustomSceneOpenPortalUiHelper>();
                                    if (null == openedSuperappPortalFromUsefulHelper)
                                    {
                                        Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] openedOpenPortalUiHelper not found");
                                    }
                                    else if (null == openedNormalTransform)
                                    {
                                        Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] openedNormalTransform {tempOpenPortalBtnDatas[i].openedNormalBtnTransName} not found");
                                    }
                                    else if (null == openedHoverTransform)
                                    {
                                        Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] openedHoverTransform {tempOpenPortalBtnDatas[i].openedHoverBtnTransName} not found");
                                    }
                                    else if (null == openedPressedTransform)
                                    {
                                        Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] openedPressedTransform {tempOpenPortalBtnDatas[i].openedPressedBtnTransName} not found");
                                    }
                                    else
                                    {
                                        openedSuperappPortalFromUsefulHelper.SetupInteractBtn(openedNormalTransform.gameObject, openedHoverTransform.gameObject, openedPressedTransform.gameObject, sourceTrans);
                                    }
                                }

                                // Same parent-then-local-pose placement as in AssignBigScreens.
                                openPortalBtnGo.transform.SetParent(sourceTrans.parent);
                                openPortalBtnGo.transform.localScale = sourceTrans.localScale;
                                openPortalBtnGo.transform.localPosition = sourceTrans.localPosition;
                                openPortalBtnGo.transform.localRotation = sourceTrans.localRotation;
                                GameObject.Destroy(sourceTrans.gameObject);
                            }
                            else
                            {
                                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] ViverseOpenSuperAppPortalBtnSwitcher not found");
                            }
                        }
                        else
                        {
                            Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] Create tempOpenPortalBtnGo failed");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] Unable to load CustomScenePrefabs/CustomSceneOpenPortalObj");
                    }
                }
            }
            else
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] No open portal btns data of custom scene");
                return;
            }
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns][Leave]");
        }

        /// <summary>
        /// For each transfer button entry, instantiates the CustomSceneTransferObj prefab, moves
        /// the marker's three state visuals into it, copies the marker's box colliders, gives it
        /// the marker's parent and local pose, hands the entry data to the transfer UI helper and
        /// destroys the marker.
        /// </summary>
        private void AssignTransferBtns(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTransferBtns][Enter]");
            var tempTransferBtnTrans = inLogicGo.transform.Find("TransferBtns");
            if (null == tempTransferBtnTrans)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTransferBtns][Leave] TransferBtns not found");
                return;
            }

            var tempWorldTransferBtnDatas = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.transferBtns;
            if (null != tempWorldTransferBtnDatas)
            {
                foreach (VRMeeting.Data.CustomSceneTransferData btnData in tempWorldTransferBtnDatas)
                {
                    // The prefab is loaded before the marker lookup, so a missing prefab logs its
                    // warning once per entry, even for entries whose marker is absent.
                    var tempTransferBtnObject = Resources.Load("CustomScenePrefabs/CustomSceneTransferObj");
                    if (null != tempTransferBtnObject)
                    {
                        Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignOpenPortalBtns] transform name : " + btnData.transformName);
                        var sourceTrans = tempTransferBtnTrans.Find(btnData.transformName);
                        if (null == sourceTrans)
                        {
                            Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignTransferBtns] {btnData.transformName} not found");
                            continue;
                        }
                        var transferBtnGo = UnityEngine.Object.Instantiate(tempTransferBtnObject) as GameObject;
                        if (null != transferBtnGo)
                        {
                            var viverseCustomSceneTransferUiHelper = transferBtnGo.GetComponent<ViverseCustomSceneTransferUiHelper>();
                            if (null == viverseCustomSceneTransferUiHelper)
                            {
                                Debug.LogWarning("[ViverseCustomSceneTransferUiHelper][Setup] ViverseCustomSceneTransferUiHelper not found");
                            }

                            Transform normalTransform = sourceTrans.Find(btnData.normalBtnTransName);
                            Transform hoverTransform = sourceTrans.Find(btnData.hoverBtnTransName);
                            Transform pressedTransform = sourceTrans.Find(btnData.pressedBtnTransName);

                            if (null == normalTransform)
                            {
                                Debug.LogWarning($"[ViverseCustomSceneTransferUiHelper][Setup] normalTransform {btnData.normalBtnTransName} not found");
                            }
                            else if (null == hoverTransform)
                            {
                                Debug.LogWarning($"[ViverseCustomSceneTransferUiHelper][Setup] hoverTransform {btnData.hoverBtnTransName} not found");
                            }
                            else if (null == pressedTransform)
                            {
                                Debug.LogWarning($"[ViverseCustomSceneTransferUiHelper][Setup] pressedTransform {btnData.pressedBtnTransName} not found");
                            }
                            else
                            {
                                // SetParent with worldPositionStays false keeps each visual's
                                // local position, rotation and scale. The button still sits at the
                                // origin here, but because it then takes the marker's exact parent
                                // and local pose, the visuals end up where they were in the scene.
                                normalTransform.SetParent(transferBtnGo.transform, false);
                                hoverTransform.SetParent(transferBtnGo.transform, false);
                                pressedTransform.SetParent(transferBtnGo.transform, false);

                                // The visuals are moved into the button even when the helper is
                                // absent; only the setup call is skipped.
                                if (null != viverseCustomSceneTransferUiHelper)
                                {
                                    viverseCustomSceneTransferUiHelper.SetupInteractBtn(
                                        normalTransform.gameObject,
                                        hoverTransform.gameObject,
                                        pressedTransform.gameObject);
                                }
                            }

                            // Colliders are copied from the marker so the new button keeps the
                            // marker's hit area; see AssignBoxColliderValues for which settings
                            // carry over.
                            AssignBoxColliderValues(sourceTrans, transferBtnGo);

                            transferBtnGo.transform.SetParent(sourceTrans.parent);
                            transferBtnGo.transform.localScale = sourceTrans.localScale;
                            transferBtnGo.transform.localPosition = sourceTrans.localPosition;
                            transferBtnGo.transform.localRotation = sourceTrans.localRotation;

                            if (null != viverseCustomSceneTransferUiHelper)
                            {
                                // Setup runs after placement, so the helper is already at its
                                // final position when it receives the entry data.
                                viverseCustomSceneTransferUiHelper.Setup(btnData);
                            }
                            // The state visuals were re-parented above, so destroying the marker
                            // no longer takes them with it.
                            GameObject.Destroy(sourceTrans.gameObject);
                        }
                        else
                        {
                            Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignTransferBtns] Create newGameObject failed");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignTransferBtns] Unable to load CustomScenePrefabs/CustomSceneTransferObj");
                    }
                }
            }
            else
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignTransferBtns] No open transfer btns data of custom scene");
                return;
            }
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTransferBtns][Leave]");
        }

        /// <summary>
        /// Same replacement pattern as AssignTransferBtns, for the DirectLinkBtns folder and the
        /// CustomSceneDirectLinkObj prefab: the entry data goes to the portal UI helper first, then
        /// the state visuals, box colliders and pose are taken from the marker, and the marker is
        /// destroyed.
        /// </summary>
        private void AssignDirectPortals(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignDirectPortals][Enter]");
            var tempDirectLinkBtnTrans = inLogicGo.transform.Find("DirectLinkBtns");
            if (null == tempDirectLinkBtnTrans)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignDirectPortals][Leave] DirectLinkBtns not found");
                return;
            }

            var tempDirectLinkBtnDatas = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.directLinkBtns;
            if (tempDirectLinkBtnDatas != null)
            {
                foreach (VRMeeting.Data.CustomSceneDirectLinkData btnData in tempDirectLinkBtnDatas)
                {
                    var tempTransferBtnObject = Resources.Load("CustomScenePrefabs/CustomSceneDirectLinkObj");
                    if (null != tempTransferBtnObject)
                    {
                        Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignDirectPortals] transform name : " + btnData.transformName);
                        var sourceTrans = tempDirectLinkBtnTrans.Find(btnData.transformName);
                        if (null == sourceTrans)
                        {
                            Debug.LogWarning($"[VRMeetingPostLoadRoomSceneState][AssignDirectPortals] {btnData.transformName} not found");
                            continue;
                        }
                        var directLinkBtnGo = UnityEngine.Object.Instantiate(tempTransferBtnObject) as GameObject;
                        if (null != directLinkBtnGo)
                        {
                            var ViverseDirectLinkPortalUiHelper = directLinkBtnGo.GetComponent<ViverseOpenSuperAppPortalUiHelper>();
                            if (null == ViverseDirectLinkPortalUiHelper)
                            {
                                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignDirectPortals] No ViverseOpenSuperAppPortalUiHelper, please check prefab.");
                                return;
                            }
                            ViverseDirectLinkPortalUiHelper.SetupCustomSceneDirectLinkData(btnData);

                            // Moving the state visuals and hiding hover and pressed is left to
                            // AssignBtnNormalHoverPress, which also needs an interact-button UI
                            // helper on the prefab.
                            AssignBtnNormalHoverPress(
                                directLinkBtnGo,
                                sourceTrans,
                                btnData.normalBtnTransName,
                                btnData.hoverBtnTransName,
                                btnData.pressedBtnTransName);

                            AssignBoxColliderValues(sourceTrans, directLinkBtnGo);

                            directLinkBtnGo.transform.SetParent(sourceTrans.parent);
                            directLinkBtnGo.transform.localScale = sourceTrans.localScale;
                            directLinkBtnGo.transform.localPosition = sourceTrans.localPosition;
                            directLinkBtnGo.transform.localRotation = sourceTrans.localRotation;

                            GameObject.Destroy(sourceTrans.gameObject);
                        }
                        else
                        {
                            Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignTransferBtns] Create newGameObject failed");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignTransferBtns] Unable to load CustomScenePrefabs/CustomSceneDirectLinkObj");
                    }
                }
            }
            else
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignDirectPortals] No direct link btns data of custom scene");
                return;
            }

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignDirectPortals][Leave]");
        }

        /// <summary>
        /// Adds a SubregionDevice to the SubregionDevice child only when no active one exists
        /// anywhere in the scene; this step reads no custom scene data at all.
        /// </summary>
        private void AssignSubregionDevice(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignSubregionDevice][Enter]");

            Transform tempSubregionDeviceTrans = inLogicGo.transform.Find("SubregionDevice");
            if (null == tempSubregionDeviceTrans)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignSubregionDevice][Leave] SubregionDevice not found");
                return;
            }

            var subregionDevice = UnityEngine.Object.FindObjectOfType<VRMeeting.RoomSubregion.SubregionDevice>();
            if (null == subregionDevice)
            {
                tempSubregionDeviceTrans.gameObject.AddComponent<VRMeeting.RoomSubregion.SubregionDevice>();
            }

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignSubregionDevice][Leave]");
        }

        /// <summary>
        /// Needs both the RoomSoundSetting child and its configuration. An active
        /// RoomSoundSettingDevice already in the scene is reused, otherwise one is created on a new
        /// object under Logic; the device then receives the configuration together with the
        /// RoomSoundSetting transform.
        /// </summary>
        private void AssignRoomSoundSettingDevice(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignRoomSoundSettingDevice][Enter]");
            Transform roomSoundSettingTransform = inLogicGo.transform.Find("RoomSoundSetting");
            if (null == roomSoundSettingTransform)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignRoomSoundSettingDevice][Leave] RoomSoundSetting not found");
                return;
            }

            var roomSoundSettingCustomSceneData = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.roomSoundSetting;
            if (null == roomSoundSettingCustomSceneData)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignRoomSoundSettingDevice][Leave] No data of custom scene");
                return;
            }

            var roomSoundSettingDevice = UnityEngine.Object.FindObjectOfType<RoomSoundSettingDevice>();
            if (null == roomSoundSettingDevice)
            {
                // The object initializer assigns transform.parent on the new GameObject's existing
                // transform; setting a parent this way keeps the world pose, which for a new
                // object is the origin.
                roomSoundSettingDevice = new GameObject("RoomSoundSettingDevice") { transform = { parent = inLogicGo.transform } }.AddComponent<RoomSoundSettingDevice>();
            }
            roomSoundSettingDevice.SetCustomSceneData(roomSoundSettingCustomSceneData, roomSoundSettingTransform);
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignRoomSoundSettingDevice][Leave]");
        }

        /// <summary>
        /// Looks up no child under Logic: it needs only chair style data, reuses an active
        /// AvatarChairStyleDevice or creates one under Logic, and adds the configured styles to it.
        /// </summary>
        private void AssignAvatarChair(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignAvatarChair][Enter]");
            var roomAvatarChairStyleCustomSceneDatas = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.chairStyles;
            if (null == roomAvatarChairStyleCustomSceneDatas)
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignDirectPortals][Leave] No chair style data of custom scene");
                return;
            }

            var avatarChairStyleDevice = UnityEngine.Object.FindObjectOfType<AvatarChairStyleDevice>();
            if (null == avatarChairStyleDevice)
            {
                avatarChairStyleDevice = new GameObject("ChairStyleDevice") { transform = { parent = inLogicGo.transform } }.AddComponent<AvatarChairStyleDevice>();
            }

            if (null != avatarChairStyleDevice)
            {
                avatarChairStyleDevice.AddChairStyle(roomAvatarChairStyleCustomSceneDatas);
            }

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignAvatarChair][Leave]");
        }

        /// <summary>
        /// Instantiates the bulletin template from the prefab manager under each configured marker
        /// in Bulletins and sets its UI tag. The marker stays in the scene as the bulletin's
        /// parent, and the bulletin's local scale, position and rotation are copied from the
        /// Bulletins folder transform rather than from the marker, so the folder's local pose acts
        /// as the same offset under every marker.
        /// </summary>
        private void AssignBulletins(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignBulletins][Enter]");

            const string logId = "[VRMeetingPostLoadRoomSceneState][AssignBulletins]";

            var tempBulletinTrans = inLogicGo.transform.Find("Bulletins");
            if (null == tempBulletinTrans)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignBulletins][Leave] Bulletins not found");
                return;
            }

            var tempBulletins = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.bulletins;
            if (null != tempBulletins)
            {
                for (int i = 0; i < tempBulletins.Length; ++i)
                {
                    var bulletinData = tempBulletins[i];
                    Debug.Log(logId + " UiTag: " + bulletinData.uiTag);

                    string tempTransName = tempBulletins[i].transformName;
                    var sourceTrans = tempBulletinTrans.Find(tempTransName);
                    if (null == sourceTrans)
                    {
                        Debug.Log($"{logId} tempBulletinTrans[{i}] transformName: {tempBulletins[i].transformName} is null");
                        continue;
                    }

                    var newGameObject = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.viverseBulletinTemplate);
                    newGameObject.transform.SetParent(sourceTrans);
                    newGameObject.transform.localScale = tempBulletinTrans.transform.localScale;
                    newGameObject.transform.localPosition = tempBulletinTrans.transform.localPosition;
                    newGameObject.transform.localRotation = tempBulletinTrans.transform.localRotation;
                    newGameObject.GetComponent<ViverseBulletinUIHelper>().SetUITag(bulletinData.uiTag);
                }
            }
            else
            {
                Debug.LogWarning(logId + " No bulletins data of custom scene");
                return;
            }

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignBulletins][Leave]");
        }

        /// <summary>
        /// Uses the first PostProcessLayer found on Logic or its active children to decide which
        /// volumes count. The camera on that layer's object is switched off, and for every active
        /// volume in the scene whose layer is in the layer's volumeLayer mask, a child volume on
        /// the PostProcess layer is created with the same blend distance, global flag, weight,
        /// priority and profile.
        /// </summary>
        private void AssignPostProcessVolume(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignPostProcessVolume][Enter]");
            var postProcessLayer = inLogicGo.GetComponentInChildren<PostProcessLayer>();
            if (null == postProcessLayer)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignPostProcessVolume][Leave] inPostProcessLayer is null");
                return;
            }

            const string logId = "[VRMeetingPostLoadRoomSceneState][AssignPostProcessVolume]";
            var camera = postProcessLayer.gameObject.GetComponent<Camera>();
            // Unity's object truthiness is false for both null and destroyed cameras; only a
            // camera that is present and enabled gets disabled and logged.
            if (camera && camera.enabled)
            {
                Debug.Log($"{logId} disable camera on {camera.gameObject.name}");
                camera.enabled = false;
            }

            // The array is taken before any new volume is added, so the loop does not visit the
            // copies it creates.
            var findPostProcessVolumes = UnityEngine.Object.FindObjectsOfType<PostProcessVolume>();
            foreach (PostProcessVolume tempPostProcessVolume in findPostProcessVolumes)
            {
                Debug.Log($"{logId} postProcessVolume.gameObject.layer {tempPostProcessVolume.gameObject.layer}");
                // Example: with volumeLayer holding only layer 8, a volume on layer 8 is copied
                // and one on layer 0 is not.
                bool result = IsInLayerMask(tempPostProcessVolume.gameObject.layer, postProcessLayer.volumeLayer);
                if (result)
                {
                    Debug.Log($"{logId} layer included {tempPostProcessVolume.profile}");
                    var newPostProcessVolumeGo = new GameObject()
                    {
                        name = "CustomScenePostProcessVolume",
                        layer = LayerMask.NameToLayer("PostProcess"),
                        transform = { parent = tempPostProcessVolume.transform }
                    };
                    var newPostProcessVolume = newPostProcessVolumeGo.AddComponent<PostProcessVolume>();
                    newPostProcessVolume.blendDistance = tempPostProcessVolume.blendDistance;
                    newPostProcessVolume.isGlobal = tempPostProcessVolume.isGlobal;
                    newPostProcessVolume.weight = tempPostProcessVolume.weight;
                    newPostProcessVolume.priority = tempPostProcessVolume.priority;
                    newPostProcessVolume.profile = tempPostProcessVolume.profile;
                }
            }
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignPostProcessVolume][Leave]");
        }

        /// <summary>
        /// Under each configured marker in DecoWalls, removes the marker's box collider and
        /// attaches an instance of the deco wall template at the marker's origin with identity
        /// rotation and unit local scale, so the wall takes on the marker's full transform.
        /// </summary>
        private void AssignDecoWalls(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignDecoWalls][Enter]");
            const string logId = "[VRMeetingPostLoadRoomSceneState][AssignDecoWalls]";

            var tempDecoWallsTrans = inLogicGo.transform.Find("DecoWalls");
            if (null == tempDecoWallsTrans)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignDecoWalls][Leave] DecoWall not found");
                return;
            }

            var tempDecoWalls = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.decoWalls;
            if (null != tempDecoWalls)
            {
                for (int i = 0; i < tempDecoWalls.Length; ++i)
                {
                    var decoWallData = tempDecoWalls[i];

                    Debug.Log(logId + " UiTag: " + decoWallData.uiTag);

                    string tempTransName = tempDecoWalls[i].transformName;
                    var sourceTrans = tempDecoWallsTrans.Find(tempTransName);
                    if (null == sourceTrans)
                    {
                        Debug.Log($"{logId} tempDecoWallTrans[{i}] transformName: {tempDecoWalls[i].transformName} is null");
                        continue;
                    }

                    // GetComponent returns only the first BoxCollider, and Destroy removes it at
                    // the end of the frame.
                    if (sourceTrans.GetComponent<BoxCollider>())
                    {
                        GameObject.Destroy(sourceTrans.GetComponent<BoxCollider>());
                    }

                    var newGameObject = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.viverseDecoWallTemplate);
                    newGameObject.transform.SetParent(sourceTrans);
                    newGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                    newGameObject.transform.localPosition = Vector3.zero;
                    newGameObject.transform.localRotation = Quaternion.identity;
                }
            }
            else
            {
                Debug.LogWarning(logId + " No decowalls data of custom scene");
                return;
            }

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignDecoWalls][Leave]");
        }

        /// <summary>
        /// For each configured entry under Scene/PolygonStreamingModels, spawns a stream controller
        /// and a streaming model as children of the marker and copies the configured options into
        /// them. An entry is skipped before anything is spawned when its marker, model data or
        /// controller data is missing, or its source URL is null or empty.
        /// </summary>
        private void AssignPolygonStreamingModel(GameObject inSceneGo)
        {
            const string logId = "[VRMeetingPostLoadRoomSceneState][AssignPolygonStreamingModel]";
            Debug.Log(logId + "[Enter]");

            var tempPolygonStreamingModelsTrans = inSceneGo.transform.Find("PolygonStreamingModels");
            if (null == tempPolygonStreamingModelsTrans)
            {
                Debug.Log(logId + "[Leave] PolygonStreamingModels not found");
                return;
            }

            var tempPolygonStreamingModels = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.scene.polygonStreamingModels;
            if (null == tempPolygonStreamingModels)
            {
                Debug.Log(logId + "[Leave] No Polygon Streaming data of custom scene");
                return;
            }

            for (int i = 0; i < tempPolygonStreamingModels.Length; ++i)
            {
                var transformName = tempPolygonStreamingModels[i].transformName;
                var tempStreamingModelData = tempPolygonStreamingModels[i].streamingModel;
                var tempStreamControllerData = tempPolygonStreamingModels[i].streamController;

                Debug.Log(logId + " PolygonStreaming transform name : " + transformName);

                var sourceTrans = tempPolygonStreamingModelsTrans.Find(transformName);
                if (null == sourceTrans)
                {
                    Debug.LogWarning(logId + $" {transformName} not found");
                    continue;
                }

                if (null == tempStreamingModelData)
                {
                    Debug.LogWarning(logId + " streamingModelData is null");
                    continue;
                }

                if (null == tempStreamControllerData)
                {
                    Debug.LogWarning(logId + " streamControllerData is null");
                    continue;
                }

                if (string.IsNullOrEmpty(tempStreamingModelData.sourceUrl))
                {
                    Debug.LogWarning(logId + " sourceUrl is Null Or Empty");
                    continue;
                }

                // Both prefabs come from the prefab manager and are instantiated with the marker
                // as parent, keeping the prefab's local pose relative to it.
                StreamController streamController = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamControllerPrefab, sourceTrans).GetComponent<StreamController>();
                StreamingModel streamingModel = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamModelPrefab, sourceTrans).GetComponent<StreamingModel>();

                if (null == streamingModel)
                {
                    Debug.LogWarning(logId + " StreamingModel is Null");
                    continue;
                }

                if (null == streamController)
                {
                    Debug.LogWarning(logId + " StreamController is Null");
                    continue;
                }

                streamingModel.sourceUrl = tempStreamingModelData.sourceUrl;
                // The model is linked to the controller created in the same iteration, so each
                // entry gets its own controller.
                streamingModel.streamController = streamController;
                streamingModel.normals = tempStreamingModelData.normals;
                streamingModel.lightProbeUsage = tempStreamingModelData.lightProbeUsage;
                streamingModel.StreamingRuntimeOptionsSettings.qualityPriority = tempStreamingModelData.qualityPriority;

                // Triangle budget, distance factors, close-up distance, download size and maximum
                // quality, then occlusion culling, time slicing and rays per frame, are copied
                // field for field from the configuration.
                streamController.streamControllerInitOptions.TriangleBudget = tempStreamControllerData.triangleBudget;
                streamController.streamControllerInitOptions.DistanceFactor = tempStreamControllerData.distanceFactor;
                streamController.streamControllerInitOptions.CloseUpDistance = tempStreamControllerData.closeUpDistance;
                streamController.streamControllerInitOptions.CloseUpDistanceFactor = tempStreamControllerData.closeUpDistanceFactor;
                // Enum.TryParse reads the distance mode from its text name; when the text does not
                // match, TryParse sets the out field to the enum's default value and the returned
                // flag is ignored.
                Enum.TryParse(tempStreamControllerData.distanceTo, out streamController.streamControllerInitOptions.DistanceTo);
                streamController.streamControllerInitOptions.MaxDownloadSizeInMB = tempStreamControllerData.maxDownloadSizeInMB;
                streamController.streamControllerInitOptions.MaximumQuality = tempStreamControllerData.maximumQuality;
                streamController.streamControllerMonobehaviourConfiguration.occlusionCulling = tempStreamControllerData.occlusionCulling;
                streamController.streamControllerMonobehaviourConfiguration.timeSlicing = tempStreamControllerData.timeSlicing;
                streamController.streamControllerMonobehaviourConfiguration.raysPerFrame = tempStreamControllerData.raysPerFrame;
            }

            Debug.Log(logId + "[Leave]");
        }

        /// <summary>
        /// Running number shared by every reaction object SetInteractObjects creates; reset to 0 in
        /// EnterState and incremented before use, so the first reaction in a scene gets 1.
        /// </summary>
        private int interactObjIndex;

        /// <summary>
        /// Replaces each configured marker in InteractBtns with a CustomSceneInteractBtnObj
        /// instance that keeps the marker's name, state visuals, box colliders and pose, sets the
        /// id and flags of its SpaceInteractBtnController, and builds one reaction object per
        /// configured click reaction through SetInteractObjects. A second pass then finishes all
        /// created buttons together.
        /// </summary>
        private void AssignInteractBtns(GameObject inLogicGo)
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignInteractBtns][Enter]");

            var tempInteractBtnTrans = inLogicGo.transform.Find("InteractBtns");
            if (null == tempInteractBtnTrans)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignInteractBtns][Leave] InteractBtns folder not found");
                return;
            }

            var tempInteractBtnDatas = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.interactBtns;
            if (null == tempInteractBtnDatas)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignInteractBtns] No interactBtns data of custom scene");
                return;
            }

            var superInteractBtnsList = new List<GameObject>();

            for (int i = 0; i < tempInteractBtnDatas.Length; ++i)
            {

                var btnCustomSceneData = tempInteractBtnDatas[i];

                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignInteractBtns] each transform");
                var sourceTrans = tempInteractBtnTrans.Find(btnCustomSceneData.transformName);
                if (null == sourceTrans)
                {
                    Debug.Log($"[VRMeetingPostLoadRoomSceneState][AssignInteractBtns] tempInteractBtnTrans[{i}] transformName: {tempInteractBtnDatas[i].transformName} is null");
                    continue;
                }

                var tempTransferBtnObject = Resources.Load("CustomScenePrefabs/CustomSceneInteractBtnObj");
                if (null == tempTransferBtnObject)
                {
                    Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignInteractBtns] Unable to load CustomScenePrefabs/CustomSceneInteractBtnObj");
                    continue;
                }

                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignInteractBtns] transform name : " + btnCustomSceneData.transformName);

                GameObject newGameObject = UnityEngine.Object.Instantiate(tempTransferBtnObject) as GameObject;
                if (null == newGameObject)
                {
                    Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignInteractBtns] Create button Object failed");
                    continue;
                }

                // Keeping the marker's name lets the button be found under the same name once the
                // marker is destroyed.
                newGameObject.name = sourceTrans.name;
                superInteractBtnsList.Add(newGameObject);
                AssignBtnNormalHoverPress(newGameObject, sourceTrans, btnCustomSceneData.normalBtnTransName, btnCustomSceneData.hoverBtnTransName, btnCustomSceneData.pressedBtnTransName);
                AssignBoxColliderValues(sourceTrans, newGameObject);

                // Setup interact btn.
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractBtnController>().SetId(i.ToString());
                // The id set just above is the loop index i, counted over all entries including
                // skipped ones: if entry 1's marker is missing, entry 2 still gets id "2".
                // Timeline events and area triggers take their id from the entry's index field
                // instead.
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractBtnController>().isHideDefault = btnCustomSceneData.isHideDefault;
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractBtnController>().isInteractedMultiPlayer = btnCustomSceneData.isInteractedMultiPlayer;

                // Each reaction is created with the new button as its source object; the object
                // SetInteractObjects returns is not kept here.
                for (int j = 0; j < btnCustomSceneData.interactBtnClickReactions.Length; j++)
                {
                    var btnClickReaction = btnCustomSceneData.interactBtnClickReactions[j];
                    var typeName = btnClickReaction.clickReactionType;
                    var parameters = btnClickReaction.parameters;
                    var parameterArray = btnClickReaction.parameterArray;
                    var localPosition = btnClickReaction.localPosition;
                    var localRotation = btnClickReaction.localRotation;
                    var localScale = btnClickReaction.localScale;

                    Debug.Log($"[VRMeetingPostLoadRoomSceneState][AssignInteractBtns] tempInteractBtnTrans[{i}] interactBtnClickReactions[{j}]: clickReactionType: {typeName} parameters: {parameters}");

                    SetInteractObjects(typeName, newGameObject, parameters, parameterArray, localPosition, localRotation, localScale);
                }

                newGameObject.transform.SetParent(sourceTrans.parent);
                newGameObject.transform.localScale = sourceTrans.localScale;
                newGameObject.transform.localPosition = sourceTrans.localPosition;
                newGameObject.transform.localRotation = sourceTrans.localRotation;

                // Destroy is deferred to the end of the frame; when AssignBtnNormalHoverPress
                // succeeded, the state visuals were already moved into the button and are not
                // destroyed with the marker.
                UnityEngine.Object.Destroy(sourceTrans.gameObject);
            }

            // Setup all interact btns after SpaceInteractVideoController Awake.
            for (int o = 0; o < superInteractBtnsList.Count; o++)
            {
                // This pass runs once every button in the folder exists and sits at its final
                // pose; the two FindButtons calls run only on buttons whose object carries the
                // matching controller component.
                superInteractBtnsList[o].GetComponent<VRMeeting.SpaceInteract.SpaceInteractBtnController>().SetDefaultY();

                if (superInteractBtnsList[o].GetComponent<VRMeeting.SpaceInteract.SpaceInteractActiveBtnController>()) superInteractBtnsList[o].GetComponent<VRMeeting.SpaceInteract.SpaceInteractActiveBtnController>().FindButtons();
                if (superInteractBtnsList[o].GetComponent<VRMeeting.SpaceInteract.SpaceInteractInActiveBtnController>()) superInteractBtnsList[o].GetComponent<VRMeeting.SpaceInteract.SpaceInteractInActiveBtnController>().FindButtons();

            }

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignInteractBtns][Leave]");
        }

        /// <summary>
        /// Maps a reaction type name to a SpaceInteract controller and returns the GameObject that
        /// holds it. Each call creates an empty GameObject named after the type and takes the next
        /// interactObjIndex; the video, image, web, button active and inactive, stop-all, close-all
        /// and timeline types add their controller to that object. Audio and animator types first
        /// look for an existing controller of the same kind under objBtn and reuse the first one
        /// found, returning its object instead. An unmatched type name returns the empty object
        /// with no controller.
        /// </summary>
        private GameObject SetInteractObjects(string typeName, GameObject objBtn, string parameters, string[] parameterArray, Vector3 v3Pos, Vector3 v3Rot, Vector3 v3Sca)
        {
            //創一個空物件
            var newGameObject = new GameObject();
            newGameObject.name = typeName;
            // Incremented before the type is checked, so every call consumes a number, even for
            // unknown types or reused controllers. Example: after the reset in EnterState, three
            // calls use 1, 2 and 3.
            interactObjIndex += 1;

            if (typeName == "PlayVideoClip")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractVideoController>();
                // Video, image and web controllers receive the configured local position, rotation
                // and scale; the button-state, stop-all, close-all and timeline controllers below
                // get objBtn.transform and no placement.
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractVideoController>().SetSource(interactObjIndex, null, objBtn, parameters, v3Pos, v3Rot, v3Sca);
            }

            else if (typeName == "ShowImage")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractImageController>();
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractImageController>().SetSource(interactObjIndex, null, objBtn, parameters, v3Pos, v3Rot, v3Sca);
            }

            else if (typeName == "OpenWebPage")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractWebController>();
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractWebController>().SetSource(interactObjIndex, null, objBtn, parameters, v3Pos, v3Rot, v3Sca);
            }

            else if (typeName == "SetButtonActive")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractActiveBtnController>();
                // Button active and inactive controllers, like the timeline ones, receive
                // parameterArray, a list of strings, rather than the single parameters string.
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractActiveBtnController>().SetSource(interactObjIndex, objBtn.transform, objBtn, parameterArray);
            }

            else if (typeName == "SetButtonInactive")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractInActiveBtnController>();
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractInActiveBtnController>().SetSource(interactObjIndex, objBtn.transform, objBtn, parameterArray);
            }

            else if (typeName == "StopAllVideo")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractStopAllVideoController>();
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractStopAllVideoController>().SetSource(interactObjIndex, objBtn.transform, objBtn);
            }

            else if (typeName == "CloseAllImage")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractCloseAllImageController>();
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractCloseAllImageController>().SetSource(interactObjIndex, objBtn.transform, objBtn);
            }

            else if (typeName == "CloseAllWeb")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractCloseAllWebController>();
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractCloseAllWebController>().SetSource(interactObjIndex, objBtn.transform, objBtn);
            }
            else if (typeName == "StopAllAudio")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractStopAllAudioController>();
                newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractStopAllAudioController>().SetSource(interactObjIndex, objBtn.transform, objBtn);
            }
            else if (typeName == "StartTimeLineEvent")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.StartTimeLineEventController>();
                newGameObject.GetComponent<VRMeeting.SpaceInteract.StartTimeLineEventController>().SetSource(interactObjIndex, objBtn.transform, objBtn, parameterArray);
            }
            else if (typeName == "StopTimeLineEvent")
            {
                newGameObject.AddComponent<VRMeeting.SpaceInteract.StopTimeLineEventController>();
                newGameObject.GetComponent<VRMeeting.SpaceInteract.StopTimeLineEventController>().SetSource(interactObjIndex, objBtn.transform, objBtn, parameterArray);
            }

            //audio
            else if (typeName == "PlayAudioClip")
            {
                // GetComponentsInChildren covers objBtn itself and its active children; when audio
                // controllers are found there, the first one is reused and the newly created
                // object is given no component.
                var SpaceInteractAudioControllers = objBtn.transform.GetComponentsInChildren<VRMeeting.SpaceInteract.SpaceInteractAudioController>();
                if (SpaceInteractAudioControllers.Length == 0)
                {
                    newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractAudioController>();
                    newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractAudioController>().SetSource(interactObjIndex, parameters, objBtn.transform);
                    // A newly added controller gets its source first and then the play binding to
                    // the button; the reuse branch adds only the play binding.
                    newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractAudioController>().SetPlay(objBtn);
                }
                else
                {
                    newGameObject = SpaceInteractAudioControllers[0].gameObject;
                    SpaceInteractAudioControllers[0].SetPlay(objBtn);
                }
            }

            else if (typeName == "StopAudioSource")
            {
                var SpaceInteractAudioControllers = objBtn.transform.GetComponentsInChildren<VRMeeting.SpaceInteract.SpaceInteractAudioController>();
                if (SpaceInteractAudioControllers.Length == 0)
                {
                    newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractAudioController>();
                    newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractAudioController>().SetSource(interactObjIndex, parameters, objBtn.transform);
                    newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractAudioController>().SetStop(objBtn);
                }
                else
                {
                    newGameObject = SpaceInteractAudioControllers[0].gameObject;
                    SpaceInteractAudioControllers[0].SetStop(objBtn);
                }

            }

            else if (typeName == "SetAudioSource")
            {
                var SpaceInteractAudioControllers = objBtn.transform.GetComponentsInChildren<VRMeeting.SpaceInteract.SpaceInteractAudioController>();
                if (SpaceInteractAudioControllers.Length == 0)
                {
                    newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractAudioController>();
                    newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractAudioController>().SetSource(interactObjIndex, parameters, objBtn.transform);
                }
                else
                {
                    newGameObject = SpaceInteractAudioControllers[0].gameObject;
                    // Reuse here calls SetSource again on the existing controller with this
                    // reaction's parameters and the current interactObjIndex.
                    SpaceInteractAudioControllers[0].SetSource(interactObjIndex, parameters, objBtn.transform);
                }
            }

            else if (typeName == "SetAudioSourceTime")
            {
                var SpaceInteractAudioControllers = objBtn.transform.GetComponentsInChildren<VRMeeting.SpaceInteract.SpaceInteractAudioController>();
                // SetAudioSourceTime only updates an existing controller; with none under objBtn
                // it adds nothing and returns the bare named object.
                if (SpaceInteractAudioControllers.Length != 0)
                {
                    newGameObject = SpaceInteractAudioControllers[0].gameObject;
                    SpaceInteractAudioControllers[0].SetTime(parameters);
                }
            }

            //Animator
            else if (typeName == "SetAnimator")
            {
                // Animator reactions follow the audio pattern: SetAnimator creates or reconfigures
                // a controller, while AnimatorPlay, SetNextAnimatorPlayNormalizeTime and
                // SetAnimatorSpeed act only on one that already exists under objBtn.
                var SpaceInteractAnimatorControllers = objBtn.transform.GetComponentsInChildren<VRMeeting.SpaceInteract.SpaceInteractAnimatorController>();
                if (SpaceInteractAnimatorControllers.Length == 0)
                {
                    newGameObject.AddComponent<VRMeeting.SpaceInteract.SpaceInteractAnimatorController>();
                    newGameObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractAnimatorController>().SetAnimator(interactObjIndex, parameters, objBtn.transform);
                }
                else
                {
                    newGameObject = SpaceInteractAnimatorControllers[0].gameObject;
                    SpaceInteractAnimatorControllers[0].SetAnimator(interactObjIndex, parameters, objBtn.transform);
                }
            }

            else if (typeName == "AnimatorPlay")
            {
                var SpaceInteractAnimatorControllers = objBtn.transform.GetComponentsInChildren<VRMeeting.SpaceInteract.SpaceInteractAnimatorController>();
                if (SpaceInteractAnimatorControllers.Length != 0)
                {
                    newGameObject = SpaceInteractAnimatorControllers[0].gameObject;
                    SpaceInteractAnimatorControllers[0].SetAnimatorPlay(parameters, objBtn);
                }
            }

            else if (typeName == "SetNextAnimatorPlayNormalizeTime")
            {
                var SpaceInteractAnimatorControllers = objBtn.transform.GetComponentsInChildren<VRMeeting.SpaceInteract.SpaceInteractAnimatorController>();
                if (SpaceInteractAnimatorControllers.Length != 0)
                {
                    newGameObject = SpaceInteractAnimatorControllers[0].gameObject;
                    SpaceInteractAnimatorControllers[0].SetPlayNormalizeTime(parameters);
                }
            }

            else if (typeName == "SetAnimatorSpeed")
            {
                var SpaceInteractAnimatorControllers = objBtn.transform.GetComponentsInChildren<VRMeeting.SpaceInteract.SpaceInteractAnimatorController>();
                if (SpaceInteractAnimatorControllers.Length != 0)
                {
                    newGameObject = SpaceInteractAnimatorControllers[0].gameObject;
                    SpaceInteractAnimatorControllers[0].SetAnimatorSpeed(parameters);
                }
            }

            // Timeline events and area triggers read SpaceInteractObjectBase from this returned
            // object, so it is whichever object holds the controller, new or reused.
            return newGameObject;

        }

        /// <summary>
        /// Adds a SpaceTimeLineEventController directly to each configured marker under
        /// TimeLineEvents, keeping the marker in place, fills its id from the entry's index and its
        /// auto-start, loop and multiplayer flags, and registers one reaction per configured entry
        /// together with that reaction's start time.
        /// </summary>
        private void AssignTimeLineEvents(GameObject inLogicGo)
        {

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTimeLineEvents][Enter]");
            var tempTimeLineEventsTrans = inLogicGo.transform.Find("TimeLineEvents");
            if (null == tempTimeLineEventsTrans)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTimeLineEvents] TimeLineEvents trans not found");
                return;
            }

            var tempTimeLineEventDatas = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.timeLineEvents;
            if (null == tempTimeLineEventDatas)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTimeLineEvents] No TimeLineEvents data of custom scene");
                return;
            }

            for (int i = 0; i < tempTimeLineEventDatas.Length; ++i)
            {
                var sourceTrans = tempTimeLineEventsTrans.Find(tempTimeLineEventDatas[i].transformName);
                if (null == sourceTrans)
                {
                    Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTimeLineEvents] Transform is null");
                    continue;
                }
                sourceTrans.gameObject.AddComponent<VRMeeting.SpaceInteract.SpaceTimeLineEventController>();
                sourceTrans.gameObject.GetComponent<VRMeeting.SpaceInteract.SpaceTimeLineEventController>().id = tempTimeLineEventDatas[i].index.ToString();
                sourceTrans.gameObject.GetComponent<VRMeeting.SpaceInteract.SpaceTimeLineEventController>().isAutoStart = tempTimeLineEventDatas[i].isAutoStart;
                sourceTrans.gameObject.GetComponent<VRMeeting.SpaceInteract.SpaceTimeLineEventController>().isLoop = tempTimeLineEventDatas[i].isLoop;
                sourceTrans.gameObject.GetComponent<VRMeeting.SpaceInteract.SpaceTimeLineEventController>().isInteractedMultiPlayer = tempTimeLineEventDatas[i].isInteractedMultiPlayer;

                // Reactions are built with the marker as their source object, so audio and
                // animator reactions search for existing controllers under the marker.
                for (int j = 0; j < tempTimeLineEventDatas[i].timeLineEventReactions.Length; j++)
                {
                    var TimeLineEventReaction = tempTimeLineEventDatas[i].timeLineEventReactions[j];
                    string typeName = TimeLineEventReaction.reactionType;
                    string parameters = TimeLineEventReaction.parameters;
                    string[] parameterArray = TimeLineEventReaction.parameterArray;
                    Vector3 v3Pos = TimeLineEventReaction.localPosition;
                    Vector3 v3Rot = TimeLineEventReaction.localRotation;
                    Vector3 v3Sca = TimeLineEventReaction.localScale;

                    GameObject tempChildObject = SetInteractObjects(typeName, sourceTrans.gameObject, parameters, parameterArray, v3Pos, v3Rot, v3Sca);
                    // AddReaction receives the SpaceInteractObjectBase found on the object
                    // SetInteractObjects returned, which for reused audio or animator controllers
                    // is the existing controller's object.
                    sourceTrans.gameObject.GetComponent<VRMeeting.SpaceInteract.SpaceTimeLineEventController>().AddReaction(tempChildObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractObjectBase>(), TimeLineEventReaction.startTime);
                }
            }

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignTimeLineEvents][Leave]");
        }

        /// <summary>
        /// For each configured trigger whose marker exists under AreaTriggers, creates a new root
        /// object named after the entry at the configured world position and gives it a
        /// SpaceAreaTriggerController with id, radius, reset radius and multiplayer flag. Reactions
        /// use the marker as their source and are added to the controller, and SetInit runs only
        /// after all of them are in place; the marker itself is left untouched.
        /// </summary>
        private void AssignAreaTriggers(GameObject inLogicGo)
        {

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignAreaTriggers][Enter]");

            var tempAreaTriggersTrans = inLogicGo.transform.Find("AreaTriggers");
            if (null == tempAreaTriggersTrans)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignAreaTriggers] trans not found");
                return;
            }

            var tempAreaTriggerDatas = VRMeetingDataManager.instance.SessionData.CurrentCustomSceneData.customSceneData.logic.areaTriggers;
            if (null == tempAreaTriggerDatas)
            {
                Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignAreaTriggers] No data of custom scene");
                return;
            }

            for (int i = 0; i < tempAreaTriggerDatas.Length; ++i)
            {
                var sourceTrans = tempAreaTriggersTrans.Find(tempAreaTriggerDatas[i].transformName);
                if (null == sourceTrans)
                {
                    Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignAreaTriggers] Transform is null");
                    continue;
                }

                // The position comes from the configuration, not from the marker, and the new
                // object is given no parent.
                var newTrans = new GameObject()
                {
                    name = tempAreaTriggerDatas[i].transformName,
                    transform = { position = tempAreaTriggerDatas[i].position }
                };

                newTrans.gameObject.AddComponent<VRMeeting.SpaceInteract.SpaceAreaTriggerController>();
                newTrans.GetComponent<VRMeeting.SpaceInteract.SpaceAreaTriggerController>().id = tempAreaTriggerDatas[i].index.ToString();
                newTrans.GetComponent<VRMeeting.SpaceInteract.SpaceAreaTriggerController>().radius = tempAreaTriggerDatas[i].radius;
                newTrans.GetComponent<VRMeeting.SpaceInteract.SpaceAreaTriggerController>().resetRadius = tempAreaTriggerDatas[i].resetRadius;
                newTrans.GetComponent<VRMeeting.SpaceInteract.SpaceAreaTriggerController>().isInteractedMultiPlayer = tempAreaTriggerDatas[i].isInteractedMultiPlayer;

                for (int j = 0; j < tempAreaTriggerDatas[i].triggerReactions.Length; j++)
                {
                    var areaTriggerReaction = tempAreaTriggerDatas[i].triggerReactions[j];
                    string typeName = areaTriggerReaction.clickReactionType;
                    string parameters = areaTriggerReaction.parameters;
                    string[] parameterArray = areaTriggerReaction.parameterArray;
                    Vector3 v3Pos = areaTriggerReaction.localPosition;
                    Vector3 v3Rot = areaTriggerReaction.localRotation;
                    Vector3 v3Sca = areaTriggerReaction.localScale;

                    GameObject tempChildObject = SetInteractObjects(typeName, sourceTrans.gameObject, parameters, parameterArray, v3Pos, v3Rot, v3Sca);
                    newTrans.GetComponent<VRMeeting.SpaceInteract.SpaceAreaTriggerController>().AddReaction(tempChildObject.GetComponent<VRMeeting.SpaceInteract.SpaceInteractObjectBase>());
                }

                newTrans.GetComponent<VRMeeting.SpaceInteract.SpaceAreaTriggerController>().SetInit();

            }

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AssignAreaTriggers][Leave]");
        }

        /// <summary>
        /// Moves three named state visuals from a marker into a new button and hands them to the
        /// button's interact-button UI helper. Nothing changes unless the helper and all three
        /// visuals are found, and only the first missing one is reported. On success the visuals
        /// keep their local pose relative to the button, and hover and pressed are switched off so
        /// only the normal visual shows at first.
        /// </summary>
        private void AssignBtnNormalHoverPress(GameObject newGameObject, Transform sourceTrans, string normalTransName, string hoverBtnTransName, string pressedBtnTransName)
        {
            var viverseCustomSceneInteractButtonUiHelper = newGameObject.GetComponent<ViverseCustomSceneInteractButtonUiHelper>();
            if (null == viverseCustomSceneInteractButtonUiHelper)
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignBtnNormalHoverPress] No ViverseCustomSceneInteractButtonUiHelper, please check prefab.");
                return;
            }

            Transform normalTransform = sourceTrans.Find(normalTransName);
            Transform hoverTransform = sourceTrans.Find(hoverBtnTransName);
            Transform pressedTransform = sourceTrans.Find(pressedBtnTransName);

            if (null == normalTransform)
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignBtnNormalHoverPress] normalTransform " + normalTransName + " not found");
                return;
            }
            else if (null == hoverTransform)
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignBtnNormalHoverPress] hoverTransform " + hoverBtnTransName + " not found");
                return;
            }
            else if (null == pressedTransform)
            {
                Debug.LogWarning("[VRMeetingPostLoadRoomSceneState][AssignBtnNormalHoverPress] pressedTransform " + pressedBtnTransName + " not found");
                return;
            }

            // worldPositionStays false keeps local values; as in AssignTransferBtns, the visuals
            // return to their scene position once the button takes the marker's parent and local
            // pose.
            normalTransform.SetParent(newGameObject.transform, false);
            hoverTransform.SetParent(newGameObject.transform, false);
            pressedTransform.SetParent(newGameObject.transform, false);

            viverseCustomSceneInteractButtonUiHelper.SetupInteractBtn(normalTransform.gameObject, hoverTransform.gameObject, pressedTransform.gameObject);

            hoverTransform.gameObject.SetActive(false);
            pressedTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// For every active light whose culling mask includes the Default layer, adds the Avatar
        /// layer to the mask so that light also reaches that layer. Example: if Avatar were layer
        /// 9, a mask holding only Default (bit 0, value 1) would become 1 | 512 = 513; lights that
        /// leave out Default keep their mask.
        /// </summary>
        private void AdjustLightCullMask()
        {
            Debug.Log("[VRMeetingPostLoadRoomSceneState][AdjustLightCullMask][Enter]");

            Light[] lightInScenes = GameObject.FindObjectsOfType<Light>();
            foreach (Light eachLight in lightInScenes)
            {
                if (IsInLayerMask(LayerMask.NameToLayer("Default"), eachLight.cullingMask))
                {
                    Debug.Log($"[VRMeetingPostLoadRoomSceneState][AdjustLightCullMask] Default layer included {eachLight.gameObject.name}");
                    eachLight.cullingMask |= 1 << LayerMask.NameToLayer("Avatar");
                }
            }

            Debug.Log("[VRMeetingPostLoadRoomSceneState][AdjustLightCullMask][Leave]");
        }

        /// <summary>
        /// Tests the bit by OR-ing it into the mask and comparing: the mask stays the same exactly
        /// when the bit was already set. Example: mask 8 (only layer 3) with layer 3 gives 8 | 8 =
        /// 8, true; with layer 2 it gives 8 | 4 = 12, false.
        /// </summary>
        private static bool IsInLayerMask(int layer, LayerMask layermask)
        {
            return (layermask == (layermask | (1 << layer)));
        }

        /// <summary>
        /// Adds one BoxCollider to destGameObject for each BoxCollider on sourceTrans, copying only
        /// enabled, size and center. Size and center are local values, so they cover the marker's
        /// area once the destination takes the marker's pose.
        /// </summary>
        public static void AssignBoxColliderValues(Transform sourceTrans, GameObject destGameObject)
        {
            // GetComponents returns every BoxCollider on the source, disabled ones included, and
            // each copy keeps its source's enabled state.
            var boxColliders = sourceTrans.GetComponents<BoxCollider>();
            foreach (var eachBoxCollider in boxColliders)
            {
                BoxCollider newBoxCollider = destGameObject.gameObject.AddComponent<BoxCollider>();
                newBoxCollider.enabled = eachBoxCollider.enabled;
                newBoxCollider.size = eachBoxCollider.size;
                newBoxCollider.center = eachBoxCollider.center;
            }
        }
    }
}
