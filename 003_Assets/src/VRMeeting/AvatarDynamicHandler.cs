/*
 * Controls how one remote user's avatar is shown: as the loaded full model, as a full-body image
 * or silhouette on a dummy board, or not at all. A requested state goes through
 * ChangeDynamicState, which applies it at once or defers it so that real changes are at least one
 * second apart. UpdateAvatarFlags then derives the display flags and a renderer state, falling
 * back to a later layer while the requested one isn't ready. UpdateAvatarRenderers toggles the
 * model renderers, the dummy board and the fake shadow to match. The manager is told when avatar
 * resources are created, queued for destruction and destroyed. A static per-gradient counter is
 * shared by all handlers so each new one picks a least-used tint.
 */
using System.Collections;
using System.Collections.Generic;
using VRMeeting.AvatarCollider;
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.NameCard;

namespace VRMeeting {
    public class AvatarDynamicHandler : MonoBehaviour {
        /// <summary>
        /// Display modes. Invisible is also what GetCurrentState returns under the Dynamic setting,
        /// so a new handler starts hidden until its SortedLayer is assigned.
        /// </summary>
        public enum AvatarDynamicState {
            None,
            Origin,
            FullBodyImageDummy,
            SilhouetteDummy,
            Invisible
        }

        /// <summary>
        /// Every GameObject under the avatar object that carries a Renderer; UpdateOriginRenderers
        /// switches them on or off together.
        /// </summary>
        private GameObject[] originModels = new GameObject[] { };
        /// <summary>
        /// state is the requested mode, preState is the last mode UpdateState applied, and
        /// rendererState is what is actually displayed, which can differ while the requested mode
        /// isn't ready.
        /// </summary>
        private AvatarDynamicState state;
        private AvatarDynamicState preState = AvatarDynamicState.None;
        private AvatarDynamicState rendererState = AvatarDynamicState.None;
        private VRMeetingAvatarDynamicManager avatarDynamicManager;
        public AvatarDynamicState CurrentState {
            get { return state; }
        }

        private GameObject avatarObject;
        /// <summary>
        /// Set to true by the first UpdateOriginRenderers call after an avatar object arrives, and
        /// cleared when the object is set to null; IsRendererStateReady uses it for Origin.
        /// </summary>
        private bool isAvatarObjectReady = false;
        private GameObject fakeShadowObject;
        private NameCardController nameCardController;
        private bool isListeningAvatarPoseStateChangedEvent;
        private Transform hmd;
        private DummyBoardHandler dummyBoardHandler;
        private Transform faceTarget;
        /// <summary>
        /// Derived in UpdateAvatarFlags. Under the dynamic method more than one can be true, e.g.
        /// state Origin shown as FullBodyImageDummy sets both isOrigin and isFullBodyImageDummy.
        /// </summary>
        private bool isOrigin;
        private bool isFullBodyImageDummy;
        private bool isSilhouetteDummy;
        private bool isInvisible;
        public string userId = "";
        public Vector3 sortedPosition = Vector3.zero;
        /// <summary>
        /// Resource ids queued by WaitDestroyAvatarResources; a non-forced DestroyAvatarResources
        /// only proceeds when the current resourceId is listed here.
        /// </summary>
        private List<string> waitDestroyAvatarResourceIds = new List<string>();
        /// <summary>
        /// Handed to the manager with the avatar object in SetAvatarObject, then passed back as
        /// arrays and cleared in DestroyAvatarResources.
        /// </summary>
        private List<Mesh> myMeshes = new List<Mesh>();
        private List<Material> myMaterials = new List<Material>();
        private string resourceId = "";
        /// <summary>
        /// One usage counter per tint gradient, shared by all handlers.
        /// </summary>
        private static int[] gradientIndexCounts = new int[4];
        private bool isDummySingleColorEffect = false;
        private bool isDummyInvisibleEffect = false;
        /// <summary>
        /// Advances each time WaitLoadedAvatarObject issues a new resource id, so one user's ids
        /// run "user-0", "user-1" and so on.
        /// </summary>
        private int resourceIndex = 0;

        /// <summary>
        /// Returns null and creates nothing when the manager is null. The container stays inactive
        /// until userId and the manager are assigned, then becomes active.
        /// </summary>
        public static AvatarDynamicHandler CreateAvatarDynamicHandler(string userId, VRMeetingAvatarDynamicManager avatarDynamicManager) {
            if (avatarDynamicManager == null) {
                Debug.Log($"[AvatarDynamicHandler::CreateAvatarDynamicHandler][{userId}] AvatarDynamicManager is null");
                return null;
            }

            Debug.Log($"[AvatarDynamicHandler::CreateAvatarDynamicHandler][{userId}]");
            var container = new GameObject("AvatarDynamicHandler");
            container.SetActive(false);
            var avatarDynamicHandler = container.AddComponent<AvatarDynamicHandler>();
            avatarDynamicHandler.userId = userId;
            avatarDynamicHandler.avatarDynamicManager = avatarDynamicManager;
            container.SetActive(true);
            // The first state is applied before Start has built the dummy board; CreateDummyBoard
            // later copies the resulting flags onto the board.
            avatarDynamicHandler.ChangeDynamicState(AvatarDynamicUtils.GetCurrentState());
            avatarDynamicHandler.InitGradientIndex();
            return avatarDynamicHandler;
        }

        /// <summary>
        /// Picks uniformly among the least-used gradients. Example: counts {1,0,0,2} give lowest 0
        /// at indexes 1 and 2, and one of those two is returned.
        /// </summary>
        private static int GetRandomGradientIndex() {
            var lowestCount = int.MaxValue;
            var leastUsedIndexes = new List<int>();
            for (var index = 0; index < gradientIndexCounts.Length; ++index) {
                if (lowestCount > gradientIndexCounts[index]) {
                    lowestCount = gradientIndexCounts[index];
                    leastUsedIndexes.Clear();
                    leastUsedIndexes.Add(index);
                } else if (lowestCount == gradientIndexCounts[index])
                    leastUsedIndexes.Add(index);
            }

            // Random.Range with int arguments excludes the maximum, so the index always falls
            // inside the list.
            return leastUsedIndexes[Random.Range(0, leastUsedIndexes.Count)];
        }

        /// <summary>
        /// Clamps at zero so an extra release cannot drive a counter negative.
        /// </summary>
        private static void RemoveGradientIndex(int gIdx) {
            gradientIndexCounts[gIdx]--;
            if (gradientIndexCounts[gIdx] < 0)
                gradientIndexCounts[gIdx] = 0;
        }

        private static void AddGradientIndex(int gIdx) { gradientIndexCounts[gIdx]++; }
        private int gradientIndex;
        private void InitGradientIndex() {
            gradientIndex = GetRandomGradientIndex();
            AddGradientIndex(gradientIndex);
        }

        /// <summary>
        /// Acts only on actual changes. The tint is pushed straight to the board, while the
        /// invisible effect needs a full re-derivation of the flags.
        /// </summary>
        public void UpdateDummyVisualEffect(bool enableSingleColorEffect, bool enableInvisibleEffect) {
            if (isDummySingleColorEffect != enableSingleColorEffect) {
                isDummySingleColorEffect = enableSingleColorEffect;
                dummyBoardHandler?.SetGradientTintColor(isDummySingleColorEffect, gradientIndex);
            }

            if (isDummyInvisibleEffect != enableInvisibleEffect) {
                isDummyInvisibleEffect = enableInvisibleEffect;
                UpdateAvatarFlags();
            }
        }
        
        /// <summary>
        /// Zeroing the local pose after parenting places the handler exactly on the rig.
        /// </summary>
        public void SetRig(Transform rig)
        {
            gameObject.transform.parent = rig;
            
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
        }

        private void Start() {
            Debug.Log($"[AvatarDynamicHandler::Start][{userId}]");
            InitDummyBoard();
            UpdateNameCard();
        }

        /// <summary>
        /// Releases this handler's gradient slot, force-destroys its resources even if none were
        /// queued, and drops the user from the manager's wait list.
        /// </summary>
        private void OnDestroy() {
            Debug.Log($"[AvatarDynamicHandler::OnDestroy][{userId}]");
            RemoveGradientIndex(gradientIndex);
            DestroyAvatarResources(true);
            avatarDynamicManager.RemoveAvatarInWaitLoadedList(userId);
        }

        public bool IsImmediateUpdateAvatarState = false;
        public void EnableSitPose(bool bVal) {
            // Stored so that a dummy board created later in Start still receives the pose.
            isSitPose = bVal;
            dummyBoardHandler?.EnableSitPose(bVal);
        }

        private IEnumerator delayInvokeRendererStateChangedListener;

        /// <summary>
        /// A positive delay replaces any pending delayed call, so only the latest request fires.
        /// Otherwise listeners get the current renderer state immediately.
        /// </summary>
        public void ForceInvokeCurrentStateChangedListener(float delayTime = -1.0f) {
            if (delayTime > 0.0f) {
                if (delayInvokeRendererStateChangedListener != null) {
                    StopCoroutine(delayInvokeRendererStateChangedListener);
                    delayInvokeRendererStateChangedListener = null;
                }

                delayInvokeRendererStateChangedListener = DelayInvokeRendererStateChangedListenerCoroutine(delayTime);
                StartCoroutine(delayInvokeRendererStateChangedListener);
            } else
                onRendererStateChangedListener?.Invoke(rendererState);
        }
        /// <summary>
        /// Queues the current resource id once; duplicates are ignored.
        /// </summary>
        public void WaitDestroyAvatarResources() {
            if (!waitDestroyAvatarResourceIds.Contains(resourceId))
                waitDestroyAvatarResourceIds.Add(resourceId);
        }

        public void DestroyAvatarResources(bool force = false) {
            Debug.Log($"[AvatarDynamicHandler::DestroyAvatarResources][{resourceId}]");
            if (!force && !waitDestroyAvatarResourceIds.Contains(resourceId))
                return;

            // Un-queues the id so a second non-forced call does nothing.
            if (waitDestroyAvatarResourceIds.Contains(resourceId))
                waitDestroyAvatarResourceIds.Remove(resourceId);

            var meshArray = myMeshes.ToArray();
            var materialArray = myMaterials.ToArray();
            avatarDynamicManager.OnOtherAvatarDestroyed(resourceId, meshArray, materialArray);
            myMeshes.Clear();
            myMaterials.Clear();
        }

        private byte sortedLayer = 0;

        /// <summary>
        /// Setting a layer maps it through stateOfLayers: 0 gives Origin, 1 gives
        /// FullBodyImageDummy, 2 gives SilhouetteDummy.
        /// </summary>
        public byte SortedLayer {
            get { return sortedLayer; }
            set {
                sortedLayer = value;
                ChangeDynamicState(AvatarDynamicUtils.stateOfLayers[sortedLayer]);
            }
        }

        private bool isForcedSortingToFirstLayer;
        public bool IsForcedSortingToFirstLayer { get => isForcedSortingToFirstLayer;
            set => isForcedSortingToFirstLayer = value;
        }

        public float fromViewer = 0f;

        public bool isAvatarLoading = false;
        /// <summary>
        /// Sort order: lower layer first, with ties broken by the smaller fromViewer. Example: both
        /// in layer 1 with 2.0 and 3.5 means this handler, at 2.0, comes first.
        /// </summary>
        public bool CompareOther(AvatarDynamicHandler handler) {
            if (SortedLayer == handler.SortedLayer)
                return fromViewer < handler.fromViewer;
            return SortedLayer < handler.SortedLayer;
        }
        
        private IEnumerator DelayInvokeRendererStateChangedListenerCoroutine(float delayTime) {
            yield return new WaitForSeconds(delayTime);
            onRendererStateChangedListener?.Invoke(rendererState);
        }
        /// <summary>
        /// A new resource id is issued only when the manager isn't already waiting on this user.
        /// Example: userId "u" with resourceIndex 0 gives "u-0" and leaves the index at 1.
        /// </summary>
        public void WaitLoadedAvatarObject() {
            if (!avatarDynamicManager.CheckAvatarInWaitLoadedList(userId)) {
                resourceId = userId + "-" + resourceIndex;
                resourceIndex++;
                avatarDynamicManager.AddAvatarInWaitLoadedList(userId);
            }
        }

        /// <summary>
        /// A null target falls back to the camera head.
        /// </summary>
        public void SetFaceTarget(Transform tf) {
            faceTarget = tf;

            if (faceTarget == null)
                faceTarget = VRSystem.instance.HmdManager.CameraHeadObj.transform;

            dummyBoardHandler?.SetFaceTarget(faceTarget);
        }

        public void SetAvatarObject(GameObject obj) {
            Debug.Log($"[AvatarDynamicHandler::SetAvatarObject][{userId}] +++ obj={obj}");
            avatarObject = obj;
            // Clearing the object drops the model list and readiness, so IsRendererStateReady
            // reports Origin as not ready.
            if (obj == null) {
                isAvatarObjectReady = false;
                originModels = new GameObject[] { };
                avatarDynamicManager.RemoveAvatarInWaitLoadedList(userId);
            } else {
                avatarDynamicManager.OnOtherAvatarCreated(avatarObject, userId, resourceId, myMeshes, myMaterials);
                // Renderer objects are hidden at once and reappear only when UpdateOriginRenderers
                // finds the renderer state is Origin.
                var renderers = avatarObject.GetComponentsInChildren<Renderer>();
                var models = new List<GameObject>();
                foreach (Renderer renderer in renderers) {
                    models.Add(renderer.gameObject);
                    renderer.gameObject.SetActive(false);
                }

                originModels = models.ToArray();
                // Under Origin the renderers are switched after 0.7 s. Otherwise
                // UpdateOriginRenderers runs now, keeps the models hidden and marks the object
                // ready.
                if (isOrigin)
                    StartCoroutine(DelayUpdateAvatarRenderers(0.7f));
                else
                    UpdateOriginRenderers();
            }

            Debug.Log($"[AvatarDynamicHandler::SetAvatarObject][{userId}] --- obj={obj}");
        }

        private void InitDummyBoard() {
            if (dummyBoardHandler == null) {
                if (faceTarget == null)
                    faceTarget = VRSystem.instance.HmdManager.CameraHeadObj.transform;

                // Builds the board only once.
                CreateDummyBoard();
            }
        }

        private void CreateDummyBoard() {
            // The board spawns at the handler's pose and is parented to it. It is active only for
            // the two dummy modes and receives every setting stored before Start, since the
            // setters skipped the board while it was null.
            var dummyBoard = Instantiate(Resources.Load<GameObject>("AvatarPrefabs/DummyBoard"), transform.position,
                transform.rotation);
            dummyBoard.transform.parent = transform;
            dummyBoardHandler = dummyBoard.GetComponent<DummyBoardHandler>();
            dummyBoardHandler.gameObject.SetActive(isFullBodyImageDummy || isSilhouetteDummy);
            // The collider uses radius 0.2 on the "Avatar" layer and follows the board's
            // transform.
            CreateDummyCollider("DummyCollider", "Avatar", 0.2f, dummyBoard.transform);
            dummyBoardHandler.SetUserId(userId);
            dummyBoardHandler.SetGradientTintColor(isDummySingleColorEffect, gradientIndex);
            dummyBoardHandler.EnableSitPose(isSitPose);
            dummyBoardHandler.SetFaceTarget(faceTarget);
            dummyBoardHandler.SetHmd(hmd);
            dummyBoardHandler.SetDummyFullBodyImageActive(isFullBodyImageDummy);
            dummyBoardHandler.SetDummySilhouetteActive(isSilhouetteDummy);
        }

        private void CreateDummyCollider(string colliderName, string layerName, float bodyRadius,
            Transform traceTrans = null) {
            var layer = LayerMask.NameToLayer(layerName);
            var parameters = new Hashtable() { { "Radius", bodyRadius } };
            var avatarColliderGameObject =
                AvatarCollider.AvatarCollider.CreateColliderObj<AvatarDummyCollider>(colliderName, traceTrans, layer);
            avatarColliderGameObject.InitialCollider(userId, false, AvatarColliderType.DummyCollider, parameters);
            avatarColliderGameObject.SetTraceTransform(traceTrans);
            // Hover and name-card interaction components are attached to the collider object for
            // this user.
            if (avatarColliderGameObject.gameObject != null) {
                var hoverInteractable = avatarColliderGameObject.gameObject.AddComponent<HoverInteractable>();
                var nameCardInteraction = avatarColliderGameObject.gameObject.AddComponent<NameCardInteraction>();
                nameCardInteraction.SetUserId(userId);
                nameCardInteraction.RegisterCallbacks(hoverInteractable);
            }
        }

        /// <summary>
        /// IsImmediateUpdateAvatarState bypasses the throttle. Once the cooldown has passed, any
        /// pending coroutine is cancelled and the state is applied. Otherwise a single coroutine
        /// waits out the remainder and reads state when it fires, so the latest request wins.
        /// Example: a change at t=10.0 sets the cooldown to 11.0, and a request at 10.4 is applied
        /// after 0.6 s.
        /// </summary>
        private void ChangeDynamicState(AvatarDynamicState _state) {
            state = _state;
            if (IsImmediateUpdateAvatarState)
                UpdateState();
            else if (nextUpdateStateTime < Time.unscaledTime) {
                if (delayUpdateStateCoroutine != null) {
                    StopCoroutine(delayUpdateStateCoroutine);
                    delayUpdateStateCoroutine = null;
                }

                UpdateState();
            } else if (delayUpdateStateCoroutine == null) {
                delayUpdateStateCoroutine = DelayUpdateStateCoroutine(nextUpdateStateTime - Time.unscaledTime);
                StartCoroutine(delayUpdateStateCoroutine);
            }
        }

        public void ForceChangeState(AvatarDynamicState _state) { ChangeDynamicState(_state); }

        private float nextUpdateStateTime = 0.0f;
        private IEnumerator delayUpdateStateCoroutine;
        private AvatarDynamicState preRendererState = AvatarDynamicState.None;

        public bool IsOriginRender() { return isOrigin; }
        /// <summary>
        /// Full-body image needs the board texture, Origin needs the avatar object, and any other
        /// state is always ready. A ready result is remembered in preRendererState as the fallback.
        /// </summary>
        public bool IsRendererStateReady() {
            var ready = true;
            if (rendererState == AvatarDynamicState.FullBodyImageDummy) {
                if (dummyBoardHandler == null)
                    ready = false;
                else
                    ready = dummyBoardHandler.IsFullBodyImageTextureReady();
            } else if (rendererState == AvatarDynamicState.Origin)
                ready = isAvatarObjectReady;

            if (ready)
                preRendererState = rendererState;

            return ready;
        }

        /// <summary>
        /// Only a real change starts the one-second cooldown. A forced update re-derives the flags
        /// without one, and the force flag is consumed on every run.
        /// </summary>
        private void UpdateState() {
            if (state != preState) {
                nextUpdateStateTime = Time.unscaledTime + 1.0f;
                preState = state;
                UpdateAvatarFlags();
            } else if (IsImmediateUpdateAvatarState)
                UpdateAvatarFlags();

            IsImmediateUpdateAvatarState = false;
        }

        private IEnumerator DelayUpdateStateCoroutine(float delay) {
            yield return new WaitForSeconds(delay);
            UpdateState();
            // Clearing the handle lets ChangeDynamicState schedule the next delayed update.
            delayUpdateStateCoroutine = null;
        }

        public void SetFakeShadow(GameObject shadowObject) {
            fakeShadowObject = shadowObject;
            // The shadow is shown only for the requested Origin state.
            fakeShadowObject?.SetActive(CurrentState == AvatarDynamicState.Origin);
        }

        public void SetNameCard(NameCardController nameCardController) {
            this.nameCardController = nameCardController;
            UpdateNameCard();
            onRendererStateChangedListener?.Invoke(rendererState);
        }

        /// <summary>
        /// Name card anchor priority: the dummy head with 0.15, then the avatar object, then the
        /// hmd with 0.25.
        /// </summary>
        private void UpdateNameCard() {
            if ((isSilhouetteDummy || isFullBodyImageDummy) && dummyBoardHandler?.head != null)
                nameCardController?.SetAvatarTransform(dummyBoardHandler?.head, 0.15f);
            else if (avatarObject != null)
                nameCardController?.SetAvatarTransform(avatarObject);
            else
                nameCardController?.SetAvatarTransform(hmd, 0.25f);
        }

        private System.Action<AvatarDynamicState> onRendererStateChangedListener;
        /// <summary>
        /// A newly set listener is called at once with the current renderer state.
        /// </summary>
        public void SetOnDynamicRendererChangedListener(System.Action<AvatarDynamicState> listener) {
            onRendererStateChangedListener = listener;
            listener?.Invoke(rendererState);
        }

        public void SetHmd(Transform tf) {
            hmd = tf;
            dummyBoardHandler?.SetHmd(hmd);
            UpdateNameCard();
        }
        bool isSitPose = false;

        private void UpdateAvatarFlags() {
            isOrigin = state == AvatarDynamicState.Origin;
            // The invisible effect hides both dummy forms but leaves a requested Origin untouched.
            if (isDummyInvisibleEffect && !isOrigin) {
                isFullBodyImageDummy = false;
                isSilhouetteDummy = false;
                isInvisible = true;
            } else {
                isFullBodyImageDummy = state == AvatarDynamicState.FullBodyImageDummy;
                isSilhouetteDummy = state == AvatarDynamicState.SilhouetteDummy;
                isInvisible = state == AvatarDynamicState.Invisible;
            }

            if (AvatarDynamicUtils.IsDynamicMethod) {
                rendererState = isDummyInvisibleEffect ? AvatarDynamicState.Invisible : state;
                // When the target isn't ready, a handler that has never been ready walks down the
                // layers. Example: Origin not ready gives index 0, so the walk moves to
                // FullBodyImageDummy and keeps advancing while that is not ready and its layer is
                // empty. A handler that was ready before reverts to its last ready state.
                if (!IsRendererStateReady()) {
                    if (preRendererState == AvatarDynamicState.None) {
                        int preIndex = 0;
                        while (AvatarDynamicUtils.stateOfLayers[preIndex] != rendererState) {
                            preIndex++;
                        }

                        rendererState = AvatarDynamicUtils.stateOfLayers[++preIndex];
                        while (!IsRendererStateReady() && AvatarDynamicUtils.IsLayerEmpty(preIndex)) {
                            rendererState = AvatarDynamicUtils.stateOfLayers[++preIndex];
                        }
                    } else {
                        rendererState = preRendererState;
                    }
                }

                // Adds the flag for the fallback state alongside the flag for the requested one.
                if (rendererState == AvatarDynamicState.FullBodyImageDummy)
                    isFullBodyImageDummy = true;
                else if (rendererState == AvatarDynamicState.SilhouetteDummy)
                    isSilhouetteDummy = true;
                else if (rendererState == AvatarDynamicState.Invisible)
                    isInvisible = true;
            } else
                rendererState = state;

            Debug.Log(
                $"[AvatarDynamicHandler::UpdateAvatarFlags][{userId}] {state.ToString()}({rendererState.ToString()})[{isOrigin.ToString()}, {isFullBodyImageDummy.ToString()}, {isSilhouetteDummy.ToString()}, {isInvisible.ToString()}]");

            // Entering Origin from a non-Origin renderer state defers the renderer switch by 0.3
            // s; every other case switches immediately.
            if (preRendererState != AvatarDynamicState.Origin && AvatarDynamicState.Origin == state)
                StartCoroutine(DelayUpdateAvatarRenderers(0.3f));
            else
                UpdateAvatarRenderers();

            onRendererStateChangedListener?.Invoke(rendererState);
            UpdateNameCard();
        }

        private void UpdateAvatarRenderers() {
            UpdateOriginRenderers();
            dummyBoardHandler?.gameObject.SetActive(isFullBodyImageDummy || isSilhouetteDummy);
            dummyBoardHandler?.SetDummySilhouetteActive(rendererState == AvatarDynamicState.SilhouetteDummy);
            dummyBoardHandler?.SetDummyFullBodyImageActive(rendererState == AvatarDynamicState.FullBodyImageDummy);
            if (fakeShadowObject != null)
                fakeShadowObject.SetActive(isOrigin);
        }

        private IEnumerator DelayUpdateAvatarRenderers(float delay) {
            yield return new WaitForSeconds(delay);
            UpdateAvatarRenderers();
        }

        /// <summary>
        /// Model visibility follows rendererState, not isOrigin. The first call after an object
        /// arrives marks it ready and, if Origin is requested, re-runs UpdateAvatarFlags so the
        /// renderer state can now become Origin.
        /// </summary>
        private void UpdateOriginRenderers() {
            var active = rendererState == AvatarDynamicState.Origin;
            foreach (var model in originModels) {
                model.SetActive(active);
            }

            if (avatarObject != null && !isAvatarObjectReady) {
                isAvatarObjectReady = true;
                if (isOrigin)
                    UpdateAvatarFlags();
            }
        }
    }
}
