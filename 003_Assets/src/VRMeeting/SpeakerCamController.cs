/*
 * Renders a small live portrait of one avatar into a 320x240 render texture shown by a
 * SpeakerUIController, and falls back to a stored snapshot image while the live camera is off.
 * Initial must run first, because it creates the texture and wires up the camera and UI.
 * SetCameraAnchor then picks a path. Avatars with a dynamic handler are watched in Update, which
 * turns the camera on only while the handler's SortedLayer is 0. Other avatars are set up once
 * through a coroutine and switched on and off by SetInUse. Both paths wait for the avatar object,
 * collect its renderers, parent the camera to the chest bone, and use global camera callbacks to
 * put those renderers on the Default layer only while this camera draws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Events;
using UnityEngine.UI;
using VRAvatar;
using VRAvatar.AvatarCreator;
using VRM;
using VRMeeting;
using VRMeeting.Avatars;
using VRMeeting.Avatars.CustomAvatar;
using VRMeeting.Users;

namespace VRMeeting
{
    public class SpeakerCamController : MonoBehaviour
    {
        /// <summary>
        /// Camera handed in by Initial; it draws into camTex and is destroyed together with this
        /// component.
        /// </summary>
        [SerializeField] private Camera cam;
        [SerializeField] private SpeakerUIController uiController;
        [SerializeField] private RenderTexture camTex;

        /// <summary>
        /// Exposed through IsInUse and changed by SetInUse; Initial resets it to false.
        /// </summary>
        [SerializeField] private bool isInUse;
        /// <summary>
        /// Filled from the avatar's AvatarBase once setup finishes; GetCamPos uses it to choose the
        /// legacy offsets for Builtin and EscapeBuiltin avatars.
        /// </summary>
        [SerializeField] private AvatarType avatarType;

        /// <summary>
        /// Framing modes for the portrait; OnClick only toggles between Head and HalfBody, and
        /// FullBody falls through to the zero offset in GetCamPos.
        /// </summary>
        private enum ShowType
        {
            Head,
            HalfBody,
            FullBody
        }

        private static readonly string TAG = "SpeakerCamController";

        private readonly int m_Width = 320;
        private readonly int m_Height = 240;
        private readonly float m_Fov = 45.0f;
        /// <summary>
        /// Depth-stencil format of camTex: 16-bit depth and no stencil.
        /// </summary>
        private readonly GraphicsFormat m_GraphicsFormat = GraphicsFormat.D16_UNorm;

        /// <summary>
        /// Renderers of the tracked avatar whose layer is swapped around each render of cam; it is
        /// cleared before every new setup so renderers of a previous avatar are dropped.
        /// </summary>
        [SerializeField]
        private List<Renderer> meshList = new List<Renderer>();

        [SerializeField] private ShowType showType;
        [SerializeField] private AvatarDynamicHandler avatarDynamicHandler;

        /// <summary>
        /// Handle to the running setup coroutine, kept so that a newer setup or a layer change can
        /// stop it before it parents the camera.
        /// </summary>
        private Coroutine setupAvatarCoroutine;

        public bool IsInUse
        {
            get { return isInUse; }
        }

        /// <summary>
        /// Destroys the camera and UI objects this component was given, plus the render texture
        /// that Initial created.
        /// </summary>
        private void OnDestroy()
        {
            if (cam != null)
            {
                Destroy(cam.gameObject);
                cam = null;
            }

            if (uiController != null)
            {
                Destroy(uiController.gameObject);
                uiController = null;
            }

            if (camTex != null)
            {
                Destroy(camTex);
            }
        }

        /// <summary>
        /// Only the dynamic-handler path is driven here; without a handler, SetInUse controls the
        /// camera instead.
        /// </summary>
        private void Update()
        {
            if (avatarDynamicHandler == null)
            {
                return;
            }

            // SortedLayer 0 with an inactive camera starts the live view: the camera is activated,
            // the layer-swap callbacks are hooked, and the avatar is set up again from scratch.
            // The activeSelf check keeps the callbacks from being added on every frame.
            if (avatarDynamicHandler.SortedLayer == 0 && !cam.gameObject.activeSelf)
            {
                cam.gameObject.SetActive(true);
                Camera.onPreCull += OnCameraPreCull;
                Camera.onPostRender += OnCameraPostRender;

                meshList.Clear();

                if (setupAvatarCoroutine != null)
                {
                    StopCoroutine(setupAvatarCoroutine);
                    setupAvatarCoroutine = null;
                }

                setupAvatarCoroutine = StartCoroutine(DelaySetupDynamicAvatar());
                return;
            }

            // Any other SortedLayer stops the live view. The camera moves back under this object
            // so it no longer follows the avatar's bone, the callbacks are removed, and the UI
            // switches to the snapshot.
            if (avatarDynamicHandler.SortedLayer != 0 && cam.gameObject.activeSelf)
            {
                if (setupAvatarCoroutine != null)
                {
                    StopCoroutine(setupAvatarCoroutine);
                    setupAvatarCoroutine = null;
                }

                cam.transform.SetParent(transform);
                cam.gameObject.SetActive(false);
                Camera.onPreCull -= OnCameraPreCull;
                Camera.onPostRender -= OnCameraPostRender;

                uiController.EnableSnapshot();
            }
        }

        /// <summary>
        /// Creates the render texture without mipmaps, hands it to the UI, registers OnClick for
        /// the UI's click event, and makes cam draw into the texture. The other methods rely on the
        /// cam and uiController set here.
        /// </summary>
        public void Initial(Camera cam, GameObject uiObj)
        {
            Debug.Log($"[{TAG}::Initial]");

            camTex = new RenderTexture(m_Width, m_Height, 0);
            camTex.depthStencilFormat = m_GraphicsFormat;
            camTex.useMipMap = camTex.autoGenerateMips = false;
            camTex.name = "SpeakerCamTexture";

            uiController = uiObj.GetComponent<SpeakerUIController>();
            uiController.SetRendererTexture(camTex);
            uiController.AddClickEventHandler(OnClick);

            this.cam = cam;
            this.cam.targetTexture = camTex;
            isInUse = false;
        }

        /// <summary>
        /// Resets framing to Head and anchors the UI. With a dynamic handler, the camera stays off
        /// until Update sees SortedLayer 0, and a snapshot is requested in the meantime; otherwise
        /// any earlier setup is stopped and a fresh one starts.
        /// </summary>
        public void SetCameraAnchor(VRMeetingAvatar avatar, Transform uiAnchor)
        {

            Debug.Log($"[{TAG}::SetCameraAnchor] avatarType: {avatarType}");

            showType = ShowType.Head;
            uiController.SetCameraAnchor(uiAnchor);
            if (avatar.avatarDynamicHandler != null)
            {
                avatarDynamicHandler = avatar.avatarDynamicHandler;
                cam.gameObject.SetActive(false);

                // The handler's userId selects the online user whose snapshot is loaded; the
                // result arrives through the two callbacks at the end of the class.
                User user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(avatarDynamicHandler.userId);
                VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(user, OnLoadAvatarSnapshotSucceeded,
                  OnLoadAvatarSnapshotFailed);
            }
            else
            {
                meshList.Clear();

                if (setupAvatarCoroutine != null)
                {
                    StopCoroutine(setupAvatarCoroutine);
                    setupAvatarCoroutine = null;
                }

                setupAvatarCoroutine = StartCoroutine(DelaySetupAvatar(avatar));
            }
        }

        public void SetUsername(string username)
        {
            uiController.SetUsername(username);
        }

        /// <summary>
        /// For avatars without a dynamic handler, this switches the live camera and its layer-swap
        /// callbacks on or off; with a handler, it only stops a pending setup, because Update owns
        /// the camera in that case.
        /// </summary>
        public void SetInUse(bool inUse)
        {
            Debug.Log($"[{TAG}::SetInUse] inUse: {inUse}");

            isInUse = inUse;
            uiController.SetInUse(inUse);

            if (inUse)
            {
                if (avatarDynamicHandler != null)
                {
                    if (setupAvatarCoroutine != null)
                    {
                        StopCoroutine(setupAvatarCoroutine);
                        setupAvatarCoroutine = null;
                    }
                }
                else
                {
                    cam.gameObject.SetActive(true);
                    Camera.onPreCull += OnCameraPreCull;
                    Camera.onPostRender += OnCameraPostRender;
                }
            }
            else
            {
                if (avatarDynamicHandler != null)
                {
                    if (setupAvatarCoroutine != null)
                    {
                        StopCoroutine(setupAvatarCoroutine);
                        setupAvatarCoroutine = null;
                    }
                }
                else
                {
                    // Reparenting under this object detaches the camera from the avatar's bone
                    // before hiding it.
                    cam.transform.SetParent(transform);
                    cam.gameObject.SetActive(false);
                    Camera.onPreCull -= OnCameraPreCull;
                    Camera.onPostRender -= OnCameraPostRender;
                }
            }
        }

        /// <summary>
        /// Polls once per frame until the avatar has an avatarObj, and quits if the avatar
        /// reference is null; it then enables the live texture in the UI and sets up the renderers
        /// and the camera.
        /// </summary>
        private IEnumerator DelaySetupAvatar(VRMeetingAvatar avatar)
        {
            while (avatar == null || avatar.avatarObj == null)
            {
                if (avatar == null)
                {
                    yield break;
                }

                yield return null;
            }

            uiController.EnableCameraTexture();

            if (avatar.avatarController != null)
            {
                avatarType = avatar.avatarController.AvatarBase.Type;
            }

            SetupAvatarRenderer(avatar.avatarObj);
            SetupCamera(avatar.avatarObj);
        }

        /// <summary>
        /// Waits one frame at a time until the avatar manager lists an avatar under the handler's
        /// userId, then runs the same setup as DelaySetupAvatar. The userId is read once at the
        /// start, so the wait stays tied to that user.
        /// </summary>
        private IEnumerator DelaySetupDynamicAvatar()
        {
            string userId = avatarDynamicHandler.userId;
            VRMeetingAvatar avatar = null;

            while (avatar == null)
            {
                yield return null;

                if (VRMeetingAvatarManager.instance.OtherPlayersAvatars.ContainsKey(userId))
                {
                    avatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars[userId];
                }
            }

            uiController.EnableCameraTexture();

            if (avatar.avatarController != null)
            {
                avatarType = avatar.avatarController.AvatarBase.Type;
            }

            SetupAvatarRenderer(avatar.avatarObj);
            SetupCamera(avatar.avatarObj);
        }

        /// <summary>
        /// Prefers the renderer list of a VRMFirstPerson component; without one, it collects every
        /// Renderer under the object's AvatarBase. Results are appended, so callers clear meshList
        /// first.
        /// </summary>
        private void SetupAvatarRenderer(GameObject avatarObj)
        {
            var vrm = avatarObj.GetComponent<VRMFirstPerson>();

            if (vrm != null && vrm.Renderers != null)
            {
                foreach (VRMFirstPerson.RendererFirstPersonFlags rendererFirstPersonFlags in vrm.Renderers)
                {
                    meshList.Add(rendererFirstPersonFlags.Renderer);
                }
            }
            else
            {
                var renderers = avatarObj.GetComponent<AvatarBase>().GetComponentsInChildren<Renderer>();
                foreach (var renderer in renderers)
                {
                    meshList.Add(renderer);
                }
            }
        }

        /// <summary>
        /// Parents the camera to the UpperChest bone, or to Chest when UpperChest is not mapped. It
        /// then places the camera at the framing offset and turns it 180 degrees about Y, so that
        /// from its position ahead on the local Z axis it faces back toward the bone.
        /// </summary>
        private void SetupCamera(GameObject avatarObj)
        {
            var animator = avatarObj.GetComponent<Animator>();
            var headTrans = animator.GetBoneTransform(HumanBodyBones.UpperChest);
            if (headTrans == null)
            {
                headTrans = animator.GetBoneTransform(HumanBodyBones.Chest);
            }

            cam.transform.SetParent(headTrans);
            cam.transform.localPosition = GetCamPos();
            cam.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
            cam.transform.localScale = Vector3.one;

            // Field of view is applied by a coroutine so it can be checked again on later frames.
            StartCoroutine(CoroutineSetFov());
        }

        /// <summary>
        /// Sets the field of view to 45 degrees, then on each following frame sets it again until a
        /// frame passes with the value unchanged, so a value replaced right after this call is
        /// restored.
        /// </summary>
        private IEnumerator CoroutineSetFov()
        {
            Debug.Log($"[{TAG}::CoroutineSetFov] m_Fov: {m_Fov}");
            cam.fieldOfView = m_Fov;
            yield return null;
            while (cam.fieldOfView != m_Fov)
            {
                Debug.Log($"[{TAG}::CoroutineSetFov] update Fov: {cam.fieldOfView} / {m_Fov}");
                cam.fieldOfView = m_Fov;
                yield return null;
            }
        }

        /// <summary>
        /// Local offset from the chest bone for the current framing. For example, a Builtin avatar
        /// in Head mode gets (0, 0.35, 0.75), while a non-legacy avatar gets (0, 0.3, 0.5).
        /// HalfBody moves the camera further out, and FullBody returns the bone's origin.
        /// </summary>
        private Vector3 GetCamPos()
        {
            bool isLegacy = avatarType == AvatarType.Builtin || avatarType == AvatarType.EscapeBuiltin;

            switch (showType)
            {
                case ShowType.Head:
                    return (isLegacy) ? new Vector3(0.0f, 0.35f, 0.75f) : new Vector3(0.0f, 0.3f, 0.50f);
                case ShowType.HalfBody:
                    return (isLegacy) ? new Vector3(0.0f, 0.15f, 1.25f) : new Vector3(0.0f, 0.1f, 1.00f);
                default:
                    return new Vector3(0.0f, 0.0f, 0.0f);
            }
        }

        /// <summary>
        /// Toggles between Head and HalfBody on each UI click and moves the camera at once;
        /// FullBody is left as it is.
        /// </summary>
        private void OnClick()
        {
            switch (showType)
            {
                case ShowType.Head:
                    showType = ShowType.HalfBody;
                    break;
                case ShowType.HalfBody:
                    showType = ShowType.Head;
                    break;
            }

            cam.transform.localPosition = GetCamPos();
        }

        /// <summary>
        /// Global callback that fires for every camera, and only cam gets past the check. It puts
        /// the avatar's renderers on the Default layer while cam culls and renders them.
        /// </summary>
        private void OnCameraPreCull(Camera camera)
        {
            if (camera != cam)
            {
                return;
            }

            int layer = LayerMask.NameToLayer("Default");
            foreach (Renderer mesh in meshList)
            {
                mesh.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// Puts the renderers back on the Avatar layer once cam has drawn, so every other camera
        /// sees them on that layer.
        /// </summary>
        private void OnCameraPostRender(Camera camera)
        {
            if (camera != cam)
            {
                return;
            }

            int layer = LayerMask.NameToLayer("Avatar");
            foreach (Renderer mesh in meshList)
            {
                mesh.gameObject.layer = layer;
            }
        }
        
        /// <summary>
        /// A null texture is ignored. Otherwise the snapshot is stored and shown at once only when
        /// the live camera is off; if the camera is on, Update shows it later when it switches off.
        /// </summary>
        private void OnLoadAvatarSnapshotSucceeded(Texture2D texture, int genderIdx, bool isDefaultAvatar)
        {
            Debug.Log($"[{TAG}::OnLoadAvatarSnapshotSucceeded]");

            if (texture != null)
            {
                uiController.SetSnapshot(texture);

                if (!cam.gameObject.activeSelf)
                {
                    uiController.EnableSnapshot();
                }
            }
        }
        
        /// <summary>
        /// Failures are only logged, and the UI keeps whatever it was showing.
        /// </summary>
        private void OnLoadAvatarSnapshotFailed(string errorMessage)
        {
            Debug.LogError($"[{TAG}::OnLoadAvatarSnapshotFailed] Error message: {errorMessage}");
        }
    }
}
