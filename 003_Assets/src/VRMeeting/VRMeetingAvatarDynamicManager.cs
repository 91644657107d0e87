/*
 * Keeps track of other meeting participants' avatars: which mesh assets each avatar resource uses,
 * when those resources may be released, and which detail layer each remote avatar is given from
 * its distance and visibility. Mesh asset use is counted per resource id as avatars are created
 * and released in a coroutine once no avatar load is pending, while DelayLoadAvatar holds new
 * loads back until a release has finished. When dynamic loading is on, repeated
 * UpdateDynamicStateByOrderList calls sort avatars by distance from the local headset and assign
 * layers. After the headset has stayed still for the configured period, avatars outside layer 0
 * are swapped for unloaded clones and unloaded ones that reach layer 0 are scheduled for loading
 * again. Both avatar dictionaries are the owner's own instances, so every move between them here
 * is seen by the owning manager. Call Init before use and Deinit when done, and pair
 * StartOtherAvatarDynamicUpdate with StopOtherAvatarDynamicUpdate.
 */
using VRMeeting;
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRAvatar;
using VRAvatar.AvatarCreator;
using VRMeeting.Events;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.UI;
using VRMeeting.Events.PDS;
using VRMeeting.Events.Dynamic;
using VRMeeting.NoneVR;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.PrivateTalk;

namespace VRMeeting
{
    /// <summary>
    /// A plain class rather than a component, so it borrows the VRMeetingAvatarManager singleton to
    /// run its coroutines and depends on its owner to call its lifecycle and per-update methods.
    /// </summary>
    public class VRMeetingAvatarDynamicManager
    {
        /// <summary>
        /// Owner used to create tracking transforms for placeholder clones and to queue avatars for
        /// generation.
        /// </summary>
        private VRMeetingAvatarManager avatarManager;

        //Avatar Object's resources were destroyed int total
        private int destroyCount;
        /// <summary>
        /// Reference counts for meshes that come from loaded assets: each mesh maps to the distinct
        /// resource ids that use it, and the asset is unloaded when that list empties.
        /// </summary>
        private Dictionary<Mesh, List<string>> loadedAssetMeshes = new Dictionary<Mesh, List<string>>();
        private Dictionary<Texture, List<string>> loadedAssetTextures = new Dictionary<Texture, List<string>>();
        /// <summary>
        /// User ids whose avatar load has begun but not finished; while any id is here,
        /// DestroyAvatarResourcesCoroutine waits before releasing anything.
        /// </summary>
        private List<string> waitLoadedUserIds = new List<string>();
        /// <summary>
        /// Set only while DestroyAvatarResourcesCoroutine is releasing resources; it makes releases
        /// run one at a time and makes DelayLoadAvatar wait.
        /// </summary>
        private bool destroyingAvatarObjectResources = false;

        //Avatar Object Dynamic Method
        private Dictionary<string, VRMeetingAvatar> unloadedOtherPlayersAvatars;
        /// <summary>
        /// These two dictionaries, and the unloaded one above, are the instances handed in by the
        /// owner, so adding or removing entries here changes the owner's view too; a user id is
        /// expected in only one of them at a time.
        /// </summary>
        private Dictionary<string, VRMeetingAvatar> otherPlayersAvatars;
        /// <summary>
        /// Last applied setting and period; StartOtherAvatarDynamicUpdate sets them to Invalid and
        /// -1 so that the next UpdateAvatarDynamicSetting call always counts as a change.
        /// </summary>
        private AvatarDynamicUtils.OtherAvatarSettings preOtherAvatarSetting;
        private int preDynamicUnloadPeriod = -1;
        private int preSortingUserNumberN;
        private int preSortingUserNumberM;
        /// <summary>
        /// Avatars taking part in layer sorting, reordered nearest-first on each sort; both loaded
        /// avatars and unloaded placeholder clones can be in it.
        /// </summary>
        private List<VRMeetingAvatar> sortingAvatars = new List<VRMeetingAvatar>();
        private bool isDynamicMethod;
        /// <summary>
        /// True when the dynamic loading period is above zero, meaning avatars outside layer 0 are
        /// unloaded rather than only lowered in detail.
        /// </summary>
        private bool isDynamicUnloadAvatar;
        /// <summary>
        /// Headset position the stillness timer is measured from; it moves only when the headset
        /// travels farther than the static threshold from it.
        /// </summary>
        private Vector3 preStaticHmdPosition = Vector3.zero;
        private float staticDist;
        /// <summary>
        /// Cached result of AvatarDynamicUtils.IsApplyDynamicMethod; UpdateTotalOtherUsers compares
        /// against it to find the moment dynamic handling turns on or off.
        /// </summary>
        private bool isApplyDynamicMethod;
        private bool isOtherAvatarRemoved;
        private IEnumerator releaseUnusedAssetCoroutine;
        /// <summary>
        /// Unscaled time in seconds at which CheckToUnloadOuterAvatar may next move avatars; moved
        /// forward on every check and on every headset move past the threshold.
        /// </summary>
        private float checkToUnloadTime;
        private Vector3 screenPoint = Vector3.zero;
        /// <summary>
        /// Camera of a live screen capture object; while set, visibility is tested in that camera's
        /// viewport instead of the headset's forward hemisphere.
        /// </summary>
        private Camera captureCamera;
        private ScreenCapture.ScreenCaptureMode screenCaptureMode;
        /// <summary>
        /// Ids whose move to the unloaded list was put off because the avatar was still rendering
        /// at origin quality; retried on each later unload check.
        /// </summary>
        private List<string> delayMoveAvatarToNoLoadedListUserIds = new List<string>();
        /// <summary>
        /// Scratch list reused on every sort: avatars that qualify for layer 1 and may still be
        /// promoted to layer 0 if it has room after the first pass.
        /// </summary>
        private List<AvatarDynamicHandler> predictSecondLayerAvatars = new List<AvatarDynamicHandler>();


        /// <summary>
        /// Stores references to the caller's dictionaries rather than copies, so both sides work on
        /// the same avatar sets.
        /// </summary>
        public VRMeetingAvatarDynamicManager(VRMeetingAvatarManager manager, Dictionary<string, VRMeetingAvatar> unloadedOtherPlayersAvatars, Dictionary<string, VRMeetingAvatar> otherPlayersAvatars)
        {
            avatarManager = manager;
            this.unloadedOtherPlayersAvatars = unloadedOtherPlayersAvatars;
            this.otherPlayersAvatars = otherPlayersAvatars;
        }

        /// <summary>
        /// Initialize sorting groups
        /// </summary>
        public void Init()
        {
            // On this headset device the other-avatar setting is forced to Origin before any
            // dynamic setting is read.
            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Hubble)
            {
                AvatarDynamicUtils.otherAvatarSetting = AvatarDynamicUtils.OtherAvatarSettings.Origin;
            }

            //To confirm system properties
            UpdateSystemProperties();
            DummyFullBodyImage.DeleteTextureDataDirectory();

            // These five subscriptions are the ones Deinit removes; the dynamic-settings,
            // capture-mode and visual-quality subscriptions are managed by other methods.
            EventBus.StartListeningEvent<ScreenCaptureObjectSpawnEvent>(OnScreenCaptureObjectSpawnEvent);
            EventBus.StartListeningEvent<ScreenCaptureObjectDestroyEvent>(OnScreenCaptureObjectDestroyEvent);
            EventBus.StartListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
            EventBus.StartListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
            EventBus.StartListeningEvent<MenuLeaveFocusEvent >(OnMenuLeaveFocusEvent);
        }

        public void Deinit()
        {
            EventBus.StopListeningEvent<ScreenCaptureObjectSpawnEvent>(OnScreenCaptureObjectSpawnEvent);
            EventBus.StopListeningEvent<ScreenCaptureObjectDestroyEvent>(OnScreenCaptureObjectDestroyEvent);
            EventBus.StopListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
            EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
            EventBus.StopListeningEvent<MenuLeaveFocusEvent>(OnMenuLeaveFocusEvent);
        }

        /// <summary>
        /// The local avatar's meshes are counted under its user id, and the destroy counter
        /// restarts for the new session.
        /// </summary>
        public void OnSelfAvatarCreated(GameObject gameObject, string userId)
        {
            CheckLoadResources(gameObject, userId);
            destroyCount = 0;
        }

        public void OnSelfAvatarDestroyed()
        {
            // Clears every asset-mesh count, including counts added by other avatars, so later
            // releases treat those meshes as unregistered.
            loadedAssetMeshes.Clear();
            loadedAssetTextures.Clear();
        }

        public void OnOtherAvatarCreated(GameObject gameObject, string userId, string resourceId, List<Mesh> myMeshes = null, List<Material> myMaterials = null)
        {
            // Meshes are counted under the resource id, not the user id, so avatars that share a
            // resource id add that id to a mesh only once.
            CheckLoadResources(gameObject, resourceId, myMeshes, myMaterials);
            // Taking the user off the waiting list is what lets pending
            // DestroyAvatarResourcesCoroutine calls continue once no loads remain.
            RemoveAvatarInWaitLoadedList(userId);
        }

        public void OnOtherAvatarDestroyed(string resourceId, Mesh[] meshes, Material[] materials)
        {
            // Runs as a coroutine on the manager singleton so the release can wait for pending
            // loads without blocking the caller.
            VRMeetingAvatarManager.instance.StartCoroutine(DestroyAvatarResourcesCoroutine(resourceId, meshes, materials));
        }

        public void LoadAvatarAfterDestroyAvatarResourceCompleted(string userId, System.Action loadAction)
        {
            // The load action runs at once if no release is under way, otherwise on the first
            // frame after the running release clears its flag.
            VRMeetingAvatarManager.instance.StartCoroutine(DelayLoadAvatar(userId, loadAction));
        }

        public bool CheckAvatarInWaitLoadedList(string userId)
        {
            return waitLoadedUserIds.Contains(userId);
        }

        /// <summary>
        /// Callers add the user before its load starts; OnOtherAvatarCreated removes it when the
        /// load finishes.
        /// </summary>
        public void AddAvatarInWaitLoadedList(string userId)
        {
            waitLoadedUserIds.Add(userId);
            Debug.Log("[VRMeetingAvatarDynamicManager::AddAvatarInWaitLoadedList][" + userId + "] waitLoadedUserIds.Count=" + waitLoadedUserIds.Count);
        }

        public void RemoveAvatarInWaitLoadedList(string userId)
        {
            waitLoadedUserIds.Remove(userId);
            Debug.Log("[VRMeetingAvatarDynamicManager::RemoveAvatarInWaitLoadedList][" + userId + "] waitLoadedUserIds.Count=" + waitLoadedUserIds.Count);
        }

        /// <summary>
        /// Only avatars whose AvatarBase type is M_Model or LocalAvatar are scanned. The listed
        /// lists collect each distinct mesh and material of the avatar for the caller, and selected
        /// skinned meshes are also counted as shared assets. If the object has no AvatarBase, or
        /// anything else throws, the scan stops and the error is logged, and items already added
        /// stay registered.
        /// </summary>
        private void CheckLoadResources(GameObject gameObject, string resourceId, List<Mesh> myMeshes = null, List<Material> myMaterials = null)
        {
            try
            {
                if (gameObject != null)
                {
                    AvatarBase avatarBase = gameObject.GetComponent<AvatarBase>();
                    if (avatarBase.Type == AvatarType.M_Model || avatarBase.Type == AvatarType.LocalAvatar)
                    {
                        // The true argument includes inactive children, so hidden parts such as
                        // alternate detail levels are registered as well.
                        foreach (SkinnedMeshRenderer renderer in gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                        {
                            if (renderer.sharedMesh != null)
                            {
                                if (avatarBase.Type == AvatarType.LocalAvatar)
                                {
                                    // For the local avatar, skinned meshes whose names match these
                                    // patterns are counted as assets that can be unloaded; all
                                    // other skinned meshes are listed only.
                                    if (renderer.sharedMesh.name.EndsWith("_BT")
                                        || renderer.sharedMesh.name.StartsWith("Glasses")
                                        || renderer.sharedMesh.name.StartsWith("Hair_LOD")
                                        || renderer.sharedMesh.name.StartsWith("Hiar_LOD")
                                        || renderer.sharedMesh.name.StartsWith("Head_LOD")
                                        || renderer.sharedMesh.name.StartsWith("Jaw_LOD"))
                                    {
                                        AddLoadedMesh(resourceId, renderer.sharedMesh, true, myMeshes);
                                        continue;
                                    }
                                }

                                if (avatarBase.Type == AvatarType.M_Model)
                                {
                                    // Model avatars use a narrower set of patterns, and a mesh
                                    // matching the hair prefix is counted only if its name does
                                    // not end in Instance.
                                    if (renderer.sharedMesh.name.EndsWith("_BT")
                                        || renderer.sharedMesh.name.StartsWith("Glasses")
                                        || renderer.sharedMesh.name.StartsWith("Hiar_LOD")
                                        || (renderer.sharedMesh.name.StartsWith("Hair_LOD") && !renderer.sharedMesh.name.EndsWith("Instance")))
                                    {
                                        AddLoadedMesh(resourceId, renderer.sharedMesh, true, myMeshes);
                                        continue;
                                    }
                                }

                                // Registered with isAssets false, so the mesh is added to the
                                // caller's list but never reference-counted; RemoveLoadedMeshes
                                // later destroys such meshes instead of unloading them.
                                AddLoadedMesh(resourceId, renderer.sharedMesh, false, myMeshes);
                            }
                            else
                            {
                                Debug.LogWarning("[VRMeetingAvatarDynamicManager::CheckLoadResources][" + resourceId + "] Renderer:" + renderer.gameObject.name + ": No found mesh!");
                            }

                            // Reading Renderer.materials in Unity gives the renderer its own
                            // material instances, so both the instances and the shared originals
                            // are collected.
                            if (renderer.materials != null)
                            {
                                foreach (Material material in renderer.materials)
                                {
                                    AddLoadedMaterial(resourceId, material, myMaterials);
                                }
                            }
                            else
                            {
                                Debug.LogWarning("[VRMeetingAvatarDynamicManager::CheckLoadResources][" + resourceId + "] Renderer:" + renderer.gameObject.name + ": No found materials!");
                            }

                            if (renderer.sharedMaterials != null)
                            {
                                foreach (Material sharedMaterial in renderer.sharedMaterials)
                                {
                                    AddLoadedMaterial(resourceId, sharedMaterial, myMaterials);
                                }
                            }
                            else
                            {
                                Debug.LogWarning("[VRMeetingAvatarDynamicManager::CheckLoadResources][" + resourceId + "] Renderer:" + renderer.gameObject.name + ": No found sharedMaterials!");
                            }
                        }

                        // MeshFilter.mesh also returns a per-object mesh instance in Unity, which
                        // is why these are added as non-asset meshes.
                        foreach (MeshFilter filter in gameObject.GetComponentsInChildren<MeshFilter>(true))
                        {
                            AddLoadedMesh(resourceId, filter.mesh, false, myMeshes);
                        }

                        foreach (MeshRenderer renderer in gameObject.GetComponentsInChildren<MeshRenderer>(true))
                        {
                            if (renderer.materials != null)
                            {
                                foreach (Material material in renderer.materials)
                                {
                                    AddLoadedMaterial(resourceId, material, myMaterials);
                                }
                            }
                            else
                            {
                                Debug.LogWarning("[VRMeetingAvatarDynamicManager::CheckLoadResources][" + resourceId + "] Renderer:" + renderer.gameObject.name + ": No found materials!");
                            }

                            if (renderer.sharedMaterials != null)
                            {
                                foreach (Material sharedMaterial in renderer.sharedMaterials)
                                {
                                    AddLoadedMaterial(resourceId, sharedMaterial, myMaterials);
                                }
                            }
                            else
                            {
                                Debug.LogWarning("[VRMeetingAvatarDynamicManager::CheckLoadResources][" + resourceId + "] Renderer:" + renderer.gameObject.name + ": No found sharedMaterials!");
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(string.Format("[VRMeetingAvatarDynamicManager::CheckLoadResources][{0}] ErrorMsg: {1}", resourceId, ex));
            }
        }

        /// <summary>
        /// Null or destroyed meshes are ignored because the Unity object test fails for them. With
        /// a caller list, a mesh already in the list returns at once, so one avatar counts a mesh
        /// at most once.
        /// </summary>
        private void AddLoadedMesh(string resourceId, Mesh mesh, bool isAssets = false, List<Mesh> myMeshes = null)
        {
            if (mesh)
            {
                if (myMeshes != null)
                {
                    if (myMeshes.Contains(mesh))
                    {
                        return;
                    }
                    else
                    {
                        myMeshes.Add(mesh);
                    }
                }

                // Only asset meshes are counted. Example: when resource A registers a mesh, its
                // entry becomes [A]; B then makes it [A, B]; a second registration by A is skipped
                // by the Contains check.
                if (isAssets)
                {
                    List<string> resourceIds;
                    loadedAssetMeshes.TryGetValue(mesh, out resourceIds);
                    if (resourceIds != null)
                    {
                        if (!resourceIds.Contains(resourceId))
                        {
                            resourceIds.Add(resourceId);
                        }
                    }
                    else
                    {
                        resourceIds = new List<string>() { resourceId };
                        loadedAssetMeshes[mesh] = resourceIds;
                    }
                }
            }
        }

        /// <summary>
        /// Collects each distinct live material into the caller's list; with no list given, nothing
        /// is recorded.
        /// </summary>
        private void AddLoadedMaterial(string resourceId, Material material, List<Material> myMaterials = null)
        {
            if (material)
            {
                if (myMaterials != null)
                {
                    if (myMaterials.Contains(material))
                    {
                        return;
                    }
                    else
                    {
                        myMaterials.Add(material);
                    }
                }
            }
        }

        /// <summary>
        /// Each mesh passed in either is destroyed, if it has no asset entry, or has this resource
        /// id removed from its entry. Example: with an entry of [A, B], releasing A leaves [B] and
        /// the mesh stays loaded; releasing B then empties it, so the entry is dropped and
        /// Resources.UnloadAsset frees the mesh.
        /// </summary>
        private void RemoveLoadedMeshes(string resourceId, Mesh[] meshes)
        {
            foreach (Mesh mesh in meshes)
            {
                List<string> resourceIds;
                loadedAssetMeshes.TryGetValue(mesh, out resourceIds);
                if (resourceIds == null)
                {
                    //Generated mesh, not in asset
                    Object.Destroy(mesh);
                    continue;
                }

                resourceIds.Remove(resourceId);
                // An id that was never in the list leaves the count unchanged, so the asset is
                // unloaded only once every registered resource id has been released.
                if (resourceIds.Count == 0)
                {
                    loadedAssetMeshes.Remove(mesh);
                    Resources.UnloadAsset(mesh);
                }
            }
        }

        /// <summary>
        /// Every material passed in is destroyed, with no reference count, because the scan
        /// collected per-renderer instances.
        /// </summary>
        private void RemoveLoadedMaterials(string resourceId, Material[] materials)
        {
            foreach (var material in materials)
            {
                Object.Destroy(material);
            }
        }

        /// <summary>
        /// Waits one frame, then keeps waiting until no avatar load is pending and no other release
        /// is running. It then releases this avatar's meshes and materials and holds the busy flag
        /// for one more frame before clearing it.
        /// </summary>
        private IEnumerator DestroyAvatarResourcesCoroutine(string resourceId, Mesh[] meshes, Material[] materials)
        {
            Debug.Log("[VRMeetingAvatarDynamicManager::DestroyAvatarResourcesCoroutine][" + resourceId + "] +++");
            yield return null;
            // Releases are deferred while loads are in flight, so an asset a loading avatar is
            // about to use is not unloaded under it.
            while (waitLoadedUserIds.Count > 0 || destroyingAvatarObjectResources)
            {
                yield return null;
            }

            // The flag is set before any release so other release coroutines and DelayLoadAvatar
            // see the work as busy; its frame-by-frame checks alone serialize the work.
            destroyingAvatarObjectResources = true;
            Debug.Log("[VRMeetingAvatarDynamicManager::DestroyAvatarResourcesCoroutine][" + resourceId + "] destroyCount=" + destroyCount++ + ", meshes:" + meshes.Length + ", materials:" + materials.Length);
            RemoveLoadedMeshes(resourceId, meshes);
            RemoveLoadedMaterials(resourceId, materials);

            // The extra frame lets Unity's deferred Object.Destroy calls take effect before
            // waiting loads are allowed to start.
            yield return null;
            destroyingAvatarObjectResources = false;
            Debug.Log("[VRMeetingAvatarDynamicManager::DestroyAvatarResourcesCoroutine][" + resourceId + "] ---");
        }

        /// <summary>
        /// Waits only for a release already under way, not for pending loads, then runs the load
        /// action on the main thread.
        /// </summary>
        private IEnumerator DelayLoadAvatar(string userId, System.Action loadAction)
        {
            Debug.Log("[VRMeetingAvatarDynamicManager::DelayLoadAvatar][" + userId + "] +++");
            //Wait destroy old avatar completed
            while (destroyingAvatarObjectResources)
            {
                yield return null;
            }

            loadAction.Invoke();
            Debug.Log("[VRMeetingAvatarDynamicManager::DelayLoadAvatar][" + userId + "] ---");
        }

        /// <summary>
        /// Adds the avatar once, and forces it into the first layer whenever its user is in the
        /// private-talk list, even if it was already in the list.
        /// </summary>
        public void AddSortingAvatar(VRMeetingAvatar va)
        {
            if (!sortingAvatars.Contains(va))
            {
                sortingAvatars.Add(va);
            }

            // The handler check avoids a null dereference for avatars created without dynamic
            // handling.
            if(VRMeetingPrivateTalkManager.instance.PrivateTalkUserList.Contains(va.userId) && va.avatarDynamicHandler != null)
            {
                va.avatarDynamicHandler.IsForcedSortingToFirstLayer = true;
            }
        }

        /// <summary>
        /// Avatars without a dynamic handler are ignored entirely, not even counted, because the
        /// count update happens inside the check.
        /// </summary>
        public void OnOtherAvatarAdded(VRMeetingAvatar va)
        {
            if (va.avatarDynamicHandler != null)
            {
                UpdateTotalOtherUsers();
                // The avatar joins sorting only when unloading is enabled; it is not checked for
                // an earlier entry here, unlike AddSortingAvatar.
                if (isDynamicUnloadAvatar)
                {
                    sortingAvatars.Add(va);
                    if (VRMeetingPrivateTalkManager.instance.PrivateTalkUserList.Contains(va.userId))
                    {
                        va.avatarDynamicHandler.IsForcedSortingToFirstLayer = true;
                    }
                }
                if (isDynamicMethod)
                {
                    if (AvatarDynamicUtils.IsApplyDynamicMethod())
                    {
                        // With dynamic handling active and unloading on, a new avatar starts in
                        // the last layer with effects and loading menu hidden, and later sorting
                        // brings it forward if it is near and visible.
                        if (isDynamicUnloadAvatar)
                        {
                            va.avatarDynamicHandler.IsImmediateUpdateAvatarState = true;
                            va.avatarDynamicHandler.SortedLayer = (byte)(AvatarDynamicUtils.stateOfLayers.Length - 1);
                            va.EnableLoadingMenuController(false);
                            va.SetAvatarLoadedEffect(false, false);
                        }
                    }
                    else
                    {
                        // When the dynamic method is configured but not active, the avatar gets
                        // full detail in layer 0.
                        va.avatarDynamicHandler.SortedLayer = 0;
                    }
                }
            }
        }

        public void OnOtherAvatarRemoved(VRMeetingAvatar va)
        {
            if (va != null)
            {
                // Every occurrence of the avatar is removed, so a duplicate entry cannot stay in
                // the sort.
                sortingAvatars.RemoveAll(avatar => (va == avatar));
                isOtherAvatarRemoved = true;
            }
            UpdateTotalOtherUsers();
            if (isOtherAvatarRemoved)
            {
                isOtherAvatarRemoved = false;
            }
        }

        public void UpdateTotalOtherUsers()
        {
            // The total counts loaded avatars and unloaded placeholders together, so moving an
            // avatar between the two dictionaries leaves it unchanged.
            AvatarDynamicUtils.UpdateTotalOtherUsers(otherPlayersAvatars.Count + unloadedOtherPlayersAvatars.Count);

            if (isDynamicMethod)
            {
                AvatarDynamicUtils.UpdateDynamicUsersThresholdByNum();
                bool preIsApplyDynamicMethod = isApplyDynamicMethod;
                isApplyDynamicMethod = AvatarDynamicUtils.IsApplyDynamicMethod();
                Debug.Log("[VRMeetingAvatarDynamicManager::UpdateTotalOtherUsers] IsApplyDynamicMethod=" + isApplyDynamicMethod);
                Debug.Log("[VRMeetingAvatarDynamicManager::UpdateTotalOtherUsers] UsersThresholds=" + AvatarDynamicUtils.ToDynamicUsersThresholds());
                // Acts only when the active state changes. Turning off puts every avatar into
                // layer 0 at once and queues every unloaded avatar for loading. Turning on hides
                // effects and loading menus for unloaded avatars and puts them in the last layer;
                // loaded avatars wait for the next sort.
                if (isApplyDynamicMethod != preIsApplyDynamicMethod)
                {
                    if (preIsApplyDynamicMethod)
                    {
                        //Jump to LOD0
                        foreach (VRMeetingAvatar otherAvatar in otherPlayersAvatars.Values)
                        {
                            // IsImmediateUpdateAvatarState makes the handler apply the new layer
                            // without waiting.
                            otherAvatar.avatarDynamicHandler.IsImmediateUpdateAvatarState = true;
                            otherAvatar.avatarDynamicHandler.SortedLayer = 0;
                        }
                        //Jump to LOD0
                        foreach (VRMeetingAvatar otherAvatar in unloadedOtherPlayersAvatars.Values)
                        {
                            otherAvatar.SetAvatarLoadedEffect(true, true);
                            otherAvatar.EnableLoadingMenuController(true);
                            otherAvatar.avatarDynamicHandler.IsImmediateUpdateAvatarState = true;
                            otherAvatar.avatarDynamicHandler.SortedLayer = 0;
                            LoadAvatarFromNoLoadedList(otherAvatar);
                        }
                    }
                    else
                    {
                        //Do unloadedOtherAvatar Unloaded State, Disable LoadingMenu, Disable SpeakingEffect
                        foreach (VRMeetingAvatar otherAvatar in unloadedOtherPlayersAvatars.Values)
                        {
                            otherAvatar.SetAvatarLoadedEffect(false, false);
                            otherAvatar.EnableLoadingMenuController(false);
                            otherAvatar.avatarDynamicHandler.IsImmediateUpdateAvatarState = true;
                            otherAvatar.avatarDynamicHandler.SortedLayer = (byte)(AvatarDynamicUtils.stateOfLayers.Length - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resetting the previous values and the flags makes UpdateAvatarDynamicSetting treat the
        /// current settings as new and take its enable path, which subscribes to visual-quality
        /// changes.
        /// </summary>
        public void StartOtherAvatarDynamicUpdate()
        {
            EventBus.StartListeningEvent<AvatarDynamicSettingsEvent>(OnAvatarDynamicSettingsEvent);

            preOtherAvatarSetting = AvatarDynamicUtils.OtherAvatarSettings.Invalid;
            preDynamicUnloadPeriod = -1;
            isDynamicMethod = false;
            isDynamicUnloadAvatar = false;
            AvatarDynamicUtils.RefreshUserNumberInLayer();
            UpdateAvatarDynamicSetting();
        }

        /// <summary>
        /// Removes only the settings subscription; any visual-quality subscription stays until the
        /// dynamic method is turned off.
        /// </summary>
        public void StopOtherAvatarDynamicUpdate()
        {
            EventBus.StopListeningEvent<AvatarDynamicSettingsEvent>(OnAvatarDynamicSettingsEvent);
        }

        /// <summary>
        /// The mode subscription is added only on the first spawn, while no camera is held, so
        /// later spawns refresh only the camera.
        /// </summary>
        private void OnScreenCaptureObjectSpawnEvent(ScreenCaptureObjectSpawnEvent theEvent)
        {
            ScreenCapture.ScreenCaptureController script = Object.FindObjectOfType<ScreenCapture.ScreenCaptureController>();
            if (captureCamera == null)
            {
                screenCaptureMode = script.ScreenCaptureMode;
                EventBus.StartListeningEvent<ChangeScreenCaptureModeEvent>(OnScreenCaptureModeChanged);
            }
            captureCamera = script.GetCaptureCamera();
        }

        /// <summary>
        /// Clearing the camera makes sorting fall back to the headset camera and visibility test.
        /// </summary>
        private void OnScreenCaptureObjectDestroyEvent(ScreenCaptureObjectDestroyEvent theEvent)
        {
            if (captureCamera != null)
            {
                EventBus.StopListeningEvent<ChangeScreenCaptureModeEvent>(OnScreenCaptureModeChanged);
                captureCamera = null;
            }
        }

        private void OnScreenCaptureModeChanged(ChangeScreenCaptureModeEvent theEvent)
        {
            screenCaptureMode = theEvent.captureMode;
        }

        /// <summary>
        /// The user is looked up in the loaded dictionary first and then the unloaded one; the
        /// forced flag puts the avatar first in the sort and in layer 0.
        /// </summary>
        private void OnPrivateTalkStart(PrivateTalkStartEvent theEvent)
        {
            if (otherPlayersAvatars.TryGetValue(theEvent.userId, out VRMeetingAvatar avatar))
            {
                if (avatar.avatarDynamicHandler != null)
                {
                    avatar.avatarDynamicHandler.IsForcedSortingToFirstLayer = true;
                }
            }
            else if (unloadedOtherPlayersAvatars.TryGetValue(theEvent.userId, out avatar))
            {
                if (avatar.avatarDynamicHandler != null)
                {
                    avatar.avatarDynamicHandler.IsForcedSortingToFirstLayer = true;
                }
            }
        }

        private void OnPrivateTalkStop(PrivateTalkStopEvent theEvent)
        {
            if (otherPlayersAvatars.TryGetValue(theEvent.userId, out VRMeetingAvatar avatar))
            {
                if (avatar.avatarDynamicHandler != null)
                {
                    avatar.avatarDynamicHandler.IsForcedSortingToFirstLayer = false;
                }
            }
            else if (unloadedOtherPlayersAvatars.TryGetValue(theEvent.userId, out avatar))
            {
                if (avatar.avatarDynamicHandler != null)
                {
                    avatar.avatarDynamicHandler.IsForcedSortingToFirstLayer = false;
                }
            }
        }

        /// <summary>
        /// Matches any menu whose lower-cased name contains the text, so the match ignores case and
        /// position.
        /// </summary>
        private void OnMenuLeaveFocusEvent(MenuLeaveFocusEvent inEvent)
        {
            if (inEvent.menuName.ToLower().Contains("sync menu"))
            {
                Debug.Log("[[VRMeetingAvatarDynamicManager::OnMenuLeaveFocusEvent] sync menu closed");
                UpdateSystemProperties();
            }
        }

        private void UpdateAvatarDynamicSetting()
        {
            // Runs only when the other-avatar setting or the loading period differs from the last
            // applied pair, so repeated events with the same values do nothing.
            if (preOtherAvatarSetting != AvatarDynamicUtils.otherAvatarSetting || preDynamicUnloadPeriod != AvatarDynamicUtils.dynamicLoadingPeriod)
            {
                Debug.Log("[VRMeetingAvatarDynamicManager::UpdateAvatarDynamicSetting] " + AvatarDynamicUtils.otherAvatarSetting + "; " + AvatarDynamicUtils.dynamicLoadingPeriod);
                preOtherAvatarSetting = AvatarDynamicUtils.otherAvatarSetting;
                preDynamicUnloadPeriod = AvatarDynamicUtils.dynamicLoadingPeriod;
                bool preIsDynamicMethod = isDynamicMethod;
                // A period of 0 or less means avatars only change detail level and are never
                // unloaded.
                isDynamicUnloadAvatar = AvatarDynamicUtils.dynamicLoadingPeriod > 0;
                isDynamicMethod = AvatarDynamicUtils.IsDynamicMethod;

                if (isDynamicMethod)
                {
                    // Subscribes only on the off-to-on change so the handler is not added twice.
                    if (!preIsDynamicMethod)
                    {
                        EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnVisualQualityLevelSettingsChanged);
                    }

                    foreach (VRMeetingAvatar otherAvatar in otherPlayersAvatars.Values)
                    {
                        otherAvatar.avatarDynamicHandler.ForceInvokeCurrentStateChangedListener();
                    }

                    foreach (VRMeetingAvatar otherAvatar in unloadedOtherPlayersAvatars.Values)
                    {
                        otherAvatar.avatarDynamicHandler.ForceInvokeCurrentStateChangedListener();
                    }
                    // Sets the cached active flag to the previous enable state so
                    // UpdateTotalOtherUsers sees a change. Example: if the method was just turned
                    // on and now applies, the cache goes false to true and unloaded avatars go to
                    // the last layer; if it was already on but no longer applies, true to false
                    // reloads every avatar.
                    isApplyDynamicMethod = preIsDynamicMethod;
                    UpdateTotalOtherUsers();
                }
                else
                {
                    if (preIsDynamicMethod)
                    {
                        //Remove handler
                        EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnVisualQualityLevelSettingsChanged);
                    }

                    AvatarDynamicUtils.GetCurrentState();
                    foreach (VRMeetingAvatar avatar in otherPlayersAvatars.Values)
                    {
                        // With the dynamic method off, every avatar is pushed to the single
                        // current state and its listeners are notified, so all avatars render
                        // alike.
                        avatar.avatarDynamicHandler.ForceChangeState(AvatarDynamicUtils.GetCurrentState());
                        avatar.avatarDynamicHandler.ForceInvokeCurrentStateChangedListener();
                    }
                    foreach (VRMeetingAvatar avatar in unloadedOtherPlayersAvatars.Values)
                    {
                        avatar.avatarDynamicHandler.ForceChangeState(AvatarDynamicUtils.GetCurrentState());
                        avatar.avatarDynamicHandler.ForceInvokeCurrentStateChangedListener();
                    }
                }

                // When avatars are no longer unloaded dynamically, unloaded placeholders leave the
                // sort and any not yet loaded are queued for generation; they stay in the unloaded
                // dictionary until the loader moves them.
                if (!(isDynamicMethod && isDynamicUnloadAvatar))
                {
                    //Remove not state
                    foreach (VRMeetingAvatar otherAvatar in unloadedOtherPlayersAvatars.Values)
                    {
                        sortingAvatars.Remove(otherAvatar);
                        if (!otherAvatar.IsAvatarLoaded)
                        {
                            avatarManager.AddAvatarToGenerationScheduler(otherAvatar);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the visual-quality item matters, and it changes only the user-count thresholds;
        /// layers change on the next sort.
        /// </summary>
        private void OnVisualQualityLevelSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.VisualQuality)
            {
                VisualQuality visualQualityLevel = (VisualQuality)theEvent.newSettingValue;
                Debug.Log("[VRMeetingAvatarDynamicManager::OnVisualQualityLevelSettingsChanged] " + visualQualityLevel);
                AvatarDynamicUtils.UpdateDynamicUsersThresholdByNum();
                Debug.Log("[VRMeetingAvatarDynamicManager::OnVisualQualityLevelSettingsChanged] UsersThresholds=" + AvatarDynamicUtils.ToDynamicUsersThresholds());
            }
        }

        private void OnAvatarDynamicSettingsEvent(AvatarDynamicSettingsEvent theEvent)
        {
            UpdateAvatarDynamicSetting();
        }

        /// <summary>
        /// After sorting nearest-first, layer 0 is handed out in order to forced avatars and to
        /// visible avatars while it has room, counted by sortedLayer. Other avatars get a layer
        /// from their rank, current. Layer-1 candidates are held back so any room left in layer 0
        /// goes to them, nearest first.
        /// </summary>
        public void UpdateDynamicStateByOrderList(TransformData selfHmdData)
        {
            if (SortOtherAvatarsIfNeed(selfHmdData))
            {
                int current = 0;
                int end = sortingAvatars.Count;
                // Counts avatars already given layer 0 and is what the layer-0 capacity check
                // receives, unlike the other layers, which are checked with the avatar's rank.
                int sortedLayer = 0;
                //isNonVRMode & Capture screen mode
                bool hasCaptured = false;
                bool isSelfieMode = false;
                // A live capture camera takes over visibility tests, and selfie mode is passed to
                // the capacity checks because it may change layer limits.
                Camera renderCamera = captureCamera;
                if (renderCamera == null)
                {
                    renderCamera = VRSystem.instance.HmdManager.CameraHeadObj.GetComponent<Camera>();
                }
                else
                {
                    hasCaptured = true;
                    isSelfieMode = (screenCaptureMode == ScreenCapture.ScreenCaptureMode.SelfieMode);
                }

                predictSecondLayerAvatars.Clear();
                while (current < end)
                {
                    VRMeetingAvatar va = sortingAvatars[current];
                    // Forced avatars take layer 0 even when layer 0 is already full, and they
                    // still raise sortedLayer, which uses up room that visible avatars could have
                    // had.
                    if (va.avatarDynamicHandler.IsForcedSortingToFirstLayer || (AvatarDynamicUtils.IsSortedInLayer(0, sortedLayer, isSelfieMode) && IsInFrontOfMe(va, renderCamera, hasCaptured)))
                    {
                        va.avatarDynamicHandler.SortedLayer = 0;
                        sortedLayer++;
                    }
                    else if (AvatarDynamicUtils.IsSortedInLayer(1, current, isSelfieMode))
                    {
                        predictSecondLayerAvatars.Add(va.avatarDynamicHandler);
                    }
                    else
                    {
                        // Searches upward from layer 2 for the first layer that accepts this rank;
                        // the loop ends only when some layer accepts it.
                        byte i = 2;
                        while (!AvatarDynamicUtils.IsSortedInLayer(i, current, isSelfieMode))
                        {
                            i++;
                        }
                        va.avatarDynamicHandler.SortedLayer = i;
                    }
                    current++;
                }

                current = 0;
                end = predictSecondLayerAvatars.Count;
                // Example: if layer 0 holds three avatars, two took it in the first pass and
                // candidates P and Q remain, then P, the nearer, moves up to layer 0 and Q stays
                // in layer 1.
                while (current < end && AvatarDynamicUtils.IsSortedInLayer(0, sortedLayer, isSelfieMode))
                {
                    predictSecondLayerAvatars[current].SortedLayer = 0;
                    sortedLayer++;
                    current++;
                }
                while (current < end)
                {
                    predictSecondLayerAvatars[current].SortedLayer = 1;
                    current++;
                }

                // Unloading runs only after layers are current, because it moves avatars by their
                // SortedLayer.
                if (isDynamicUnloadAvatar)
                {
                    CheckToUnloadOuterAvatar();
                }
            }
        }

        /// <summary>
        /// Sorting State by Users Settings.
        /// </summary>
        /// <param name="selfHmdData"></param>
        /// <returns></returns>
        private bool SortOtherAvatarsIfNeed(TransformData selfHmdData)
        {
            // Sorts only when the dynamic method is configured and applies and headset data
            // exists; otherwise layers stay as they are and the caller does nothing.
            if (isDynamicMethod && selfHmdData != null && isApplyDynamicMethod)
            {
                staticDist = Vector3.Distance(selfHmdData.position, preStaticHmdPosition);
                // Any headset move past the threshold re-bases the still position and pushes the
                // unload check a full period away, so unloading happens only after the headset
                // stays still that long.
                if (staticDist > AvatarDynamicUtils.dynamicLoadingHmdStaticThreshold)
                {
                    preStaticHmdPosition = selfHmdData.position;
                    checkToUnloadTime = Time.unscaledTime + AvatarDynamicUtils.dynamicLoadingPeriod;
                }

                foreach (VRMeetingAvatar va in sortingAvatars)
                {
                    va.avatarDynamicHandler.sortedPosition.x = va.hmd.position.x;
                    // The sort point's height is halfway between head and rig. Example: head at y
                    // 1.6 and rig at y 0 give y 0.8, while x and z follow the head.
                    va.avatarDynamicHandler.sortedPosition.y = (va.hmd.position.y - va.rig.position.y) / 2 + va.rig.position.y;
                    va.avatarDynamicHandler.sortedPosition.z = va.hmd.position.z;

                    if (va.avatarDynamicHandler.IsForcedSortingToFirstLayer)
                    {
                        // A distance of -1 sorts forced avatars ahead of all real distances, which
                        // are never negative.
                        va.avatarDynamicHandler.fromViewer = -1;
                    }
                    else
                    {
                        //Distance
                        va.avatarDynamicHandler.fromViewer = Vector3.Distance(selfHmdData.position, va.avatarDynamicHandler.sortedPosition);
                    }
                }

                // Ascending order by distance from the viewer, so index 0 is the forced or nearest
                // avatar.
                sortingAvatars.Sort(delegate (VRMeetingAvatar x, VRMeetingAvatar y)
                {
                    return (x.avatarDynamicHandler.fromViewer < y.avatarDynamicHandler.fromViewer) ? -1 : 1;
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// In capture mode the avatar must appear in the capture camera's viewport with a margin of
        /// 0.1 on each side. Otherwise the test only checks that the avatar is in the headset
        /// camera's forward half-space, whatever its field of view.
        /// </summary>
        private bool IsInFrontOfMe(VRMeetingAvatar va, Camera camera, bool inCaptureMode)
        {
            if (inCaptureMode)/*capture mode*/
            {
                screenPoint = camera.WorldToViewportPoint(va.avatarDynamicHandler.sortedPosition);
                // z above 0 means in front of the camera; x must be between -0.1 and 1.1, and y
                // below 1.1.
                if (screenPoint.z > 0 && screenPoint.x > -0.1 && screenPoint.x < 1.1 && screenPoint.y < 1.1)
                {
                    if (screenPoint.y > -0.1)
                    {
                        return true;
                    }
                    else
                    {
                        // If the body midpoint is below the lower edge, the head position is
                        // tested instead, so an avatar whose head shows at the bottom of the frame
                        // still counts as visible.
                        screenPoint = camera.WorldToViewportPoint(va.hmd.position);
                        if (screenPoint.y > -0.1)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            return Vector3.Angle(camera.transform.forward, va.avatarDynamicHandler.sortedPosition - camera.transform.position) < 90;
        }

        /// <summary>
        /// After the stillness deadline, one pass reloads placeholders in layer 0 and moves loaded
        /// avatars outside layer 0 to the unloaded set. Before the deadline, only avatars put off
        /// earlier are retried.
        /// </summary>
        private void CheckToUnloadOuterAvatar()
        {
            if (checkToUnloadTime < Time.unscaledTime)
            {
                checkToUnloadTime = Time.unscaledTime + AvatarDynamicUtils.dynamicLoadingPeriod;

                //Unloaded Avatar may Need Load
                foreach (VRMeetingAvatar unloadedVA in unloadedOtherPlayersAvatars.Values)
                {
                    // A placeholder that sorted into layer 0 is queued for generation; it stays in
                    // the unloaded dictionary here.
                    if (unloadedVA.avatarDynamicHandler.SortedLayer == 0)
                    {
                        LoadAvatarFromNoLoadedList(unloadedVA);
                    }
                }

                //Check move any avatar
                List<string> moveUserIds = new List<string>();
                // Ids are collected first because MoveAvatarToNoLoadedList removes entries from
                // this dictionary, which cannot change while being enumerated.
                foreach (VRMeetingAvatar otherVA in otherPlayersAvatars.Values)
                {
                    if (otherVA.avatarDynamicHandler.SortedLayer != 0)
                    {
                        moveUserIds.Add(otherVA.userId);
                    }
                }

                if (moveUserIds.Count > 0)
                {
                    List<string> delayMoveAvatarUserIds = new List<string>();
                    foreach (string userId in moveUserIds)
                    {
                        MoveAvatarToNoLoadedList(userId, delayMoveAvatarUserIds);
                    }
                    // The put-off list is replaced only when some avatar was checked; otherwise
                    // the earlier list stays for the next retry.
                    delayMoveAvatarToNoLoadedListUserIds.Clear();
                    delayMoveAvatarToNoLoadedListUserIds = delayMoveAvatarUserIds;
                }

                if(moveUserIds.Count > 0 || isOtherAvatarRemoved)
                {
                    isOtherAvatarRemoved = false;
                }
            }
            else
            {
                // Retries each put-off id; ids whose avatar still renders at origin quality move
                // to the new list, and the rest are moved or dropped.
                List<string> delayMoveAvatarUserIds = new List<string>();
                foreach (string userId in delayMoveAvatarToNoLoadedListUserIds)
                {
                    MoveAvatarToNoLoadedList(userId, delayMoveAvatarUserIds);
                }
                delayMoveAvatarToNoLoadedListUserIds.Clear();
                delayMoveAvatarToNoLoadedListUserIds = delayMoveAvatarUserIds;
            }
        }

        /// <summary>
        /// An avatar still at origin quality is put off through the caller's list. Otherwise a
        /// clone with new tracking transforms takes its place and the original leaves the loaded
        /// dictionary and the sort before it is destroyed.
        /// </summary>
        private void MoveAvatarToNoLoadedList(string userId, List<string> userIds)
        {
            Debug.Log("[VRMeetingAvatarDynamicManager::MoveAvatarToNoLoadedList] userId: " + userId);
            if (otherPlayersAvatars.TryGetValue(userId, out VRMeetingAvatar otherVA))
            {
                if (otherVA.avatarDynamicHandler.IsOriginRender())
                {
                    //try delay move avatar, add to DelayMoveAvatarUserIds and wait next check time.
                    userIds.Add(userId);
                }
                else
                {
                    avatarManager.CreateAvatarTrackingTransforms(userId, out Transform trackingHmd, out Transform trackingLeftHand, out Transform trackingRightHand, out Transform trackingHips, out Transform trackingFoots, out Dictionary<TrackedBodyPart, Transform> vrikTrackingTransforms);
                    // The clone is built before the original is removed, so voice tracking and the
                    // name card can be moved to it before destruction.
                    VRMeetingAvatar va = otherVA.CloneOtherNewAvatar(trackingHmd, trackingLeftHand, trackingRightHand, trackingHips, trackingFoots);

                    otherPlayersAvatars.Remove(userId);
                    sortingAvatars.Remove(otherVA);
                    // Only a clone that is not loaded becomes a placeholder; the original is
                    // destroyed either way.
                    if (!va.IsAvatarLoaded)
                    {
                        va.EnableLoadingMenuController(false);
                        // In non-VR mode the placeholder's name card turns toward the 2D view
                        // camera, when that camera exists.
                        if (va.nameCardController != null && VRSystem.instance.IsNonVRMode)
                        {
                            OnlineRoomStateCanvasController canvasController = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
                            if (canvasController != null && canvasController.ViewCamera != null)
                            {
                                va.nameCardController.SetFaceTarget(canvasController.ViewCamera.transform);
                            }
                        }
                        // Spatial voice for this user now follows the placeholder's head object in
                        // place of the destroyed avatar.
                        VRMeetingVoiceChatManager.instance.StartSpatialTrackObject(userId, va.hmd.gameObject);
                        unloadedOtherPlayersAvatars.Add(userId, va);
                        sortingAvatars.Add(va);
                    }
                    otherVA.DestroyAvatar();
                }
            }
        }

        /// <summary>
        /// Only queues the avatar with the owner's generation scheduler; the dictionary move
        /// happens when the owner finishes loading it.
        /// </summary>
        private void LoadAvatarFromNoLoadedList(VRMeetingAvatar va)
        {
            Debug.Log("[VRMeetingAvatarDynamicManager::LoadAvatarFromNoLoadedList] userId: " + va.userId);
            avatarManager.AddAvatarToGenerationScheduler(va);
        }

        //Update System Proerties
        private void UpdateSystemProperties()
        {
        }

    }
}
