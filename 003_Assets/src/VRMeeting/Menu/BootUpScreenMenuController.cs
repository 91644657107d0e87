/*
 * Shows a boot-up screen mesh anchored to the headset once the camera rig exists. Awake hides the
 * mesh and waits for the rig event. That event adds a black mask camera, then places the screen
 * below and slightly ahead of the head. From then on, Update keeps the screen at a fixed offset
 * from the moving head and turns on a loading indicator after a one-second delay. When the
 * app-managers event arrives, the mask camera is destroyed if one was made.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.SkyBox;
using VRMeeting.Session;

namespace VRMeeting.Menu
{
    public class BootUpScreenMenuController : MenuController
    {
        /// <summary>
        /// These are the bounds of the per-call blend factor UpdateFollowHmd uses to turn
        /// curMenuDir toward the head's horizontal forward.
        /// </summary>
        readonly float MovingSpeedMin = 0.01f;

        readonly float MovingSpeedMax = 0.08f;

        /// <summary>
        /// This angle range, in degrees, is mapped onto the speed range. At 10° or less the blend
        /// is 0.01, and at 90° or more it is 0.08, because Mathf.Lerp clamps its t to 0..1.
        /// </summary>
        readonly float AngleThresholdMin = 10f;

        readonly float AngleThresholdMax = 90f;

        /// <summary>
        /// Distance from the head at which MoveInFrontOfPlayerWithDelay places the screen along
        /// curMenuDir.
        /// </summary>
        readonly float distance = 1.8f;

        /// <summary>
        /// The initial placement is 1.15 units below the head and 0.15 units along the horizontal
        /// forward. offsetHeight is also reapplied every frame by UpdateFollowHmdDistance.
        /// </summary>
        float offsetHeight = -1.15f;

        float offsetDistance = 0.15f;


        private BootUpScreenMenuView bootUpScreenMenuView;

        private GameObject cameraObj;

        private Vector3 curMenuDir;
        /// <summary>
        /// Set only at the end of InitBootUpScreen, so Update never reads the head before the rig
        /// exists.
        /// </summary>
        private bool isHmdDataSet = false;

        private bool bUpdateFollowHmdDistance = false;
        /// <summary>
        /// Offset from the lowered head point, captured at init and restored every frame.
        /// </summary>
        private Vector3 orginaDistance;

        private bool isViverseLoadingReady = false;
        private float delayShowViverseLoading = 0;
        private const float delayShowViverseLoadingTime = 1f;

        protected override void SetMenuView(MenuView view)
        {
            bootUpScreenMenuView = view as BootUpScreenMenuView;
        }

        protected override void CreateMenuModel()
        {
            
        }

        /// <summary>
        /// The view must already be assigned when base.Awake returns, or the next call throws. The
        /// mesh stays hidden until UpdateFollowHmd enables it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Debug.Log("[BootUpScreenMenuController]: Wait for vr ready...");
            bootUpScreenMenuView.SetRendererEnabled(false);
            EventBus.StartListeningEvent<CameraRigBuiltEvent>(OnCameraRigBuildEvent);

        }
    
        private IEnumerator Start()
        {
            yield return null;
        }

        /// <summary>
        /// Subscribes on every enable and restarts the indicator delay. OnAppManagersEnabled drops
        /// the subscription after its first call.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<AppManagersEnabledEvent>(OnAppManagersEnabled);
            bootUpScreenMenuView.SetViverseLoadingEnable(false);
            isViverseLoadingReady = false;
            delayShowViverseLoading = 0;
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<CameraRigBuiltEvent>(OnCameraRigBuildEvent);
        }

        private void Update()
        {
            if (!isHmdDataSet)
                return;
            
            if (bUpdateFollowHmdDistance)
                UpdateFollowHmdDistance();

            // Frame times accumulate until they exceed one second. At 72 fps, that is roughly the
            // 72nd or 73rd frame after init. The flag is then cleared, so the indicator is turned
            // on once.
            if (isViverseLoadingReady)
            {
                delayShowViverseLoading += Time.deltaTime;
                if (delayShowViverseLoading > delayShowViverseLoadingTime)
                {
                    isViverseLoadingReady = false;
                    bootUpScreenMenuView.SetViverseLoadingEnable(true);
                }
            }
        }

        void UpdateFollowHmd()
        {
            // rotate the menu to face the HMD
            Vector3 toDir = GetHorizontalHMDForward();
            // Example: with 50° between the vectors, t = (50-10)/80 = 0.5 and speed = 0.045, so
            // the direction moves 4.5% of the way per call. The result is renormalised because
            // lerping between unit vectors shortens them.
            curMenuDir = Vector3.Lerp(curMenuDir, toDir,
                Mathf.Lerp(
                    MovingSpeedMin,
                    MovingSpeedMax,
                    (Vector3.Angle(curMenuDir, toDir) - AngleThresholdMin) / (AngleThresholdMax - AngleThresholdMin)))
                .normalized;

            MoveInFrontOfPlayerWithDelay();
            bootUpScreenMenuView.SetRendererEnabled(true);

        }

        void MoveInFrontOfPlayerWithDelay()
        {
            // Puts the screen distance units out from the head, then points its +Z back toward the
            // head while keeping world up.
            transform.position = VRSystem.instance.HmdManager.CameraHeadObj.transform.position + (curMenuDir*distance);
            transform.LookAt(transform.position - curMenuDir, Vector3.up);
        }

        /// <summary>
        /// The vertical part is dropped but the vector is not renormalised. Looking 60° down gives
        /// length 0.5, which shrinks the 0.15 step in InitBootUpScreen to 0.075.
        /// </summary>
        Vector3 GetHorizontalHMDForward()
        {
            Vector3 forward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            forward.y = 0;
            return forward;
        }


        /// <summary>
        /// Unsubscribes first, so this runs once. In non-VR mobile mode cameraObj stays null and
        /// nothing is destroyed.
        /// </summary>
        private void OnAppManagersEnabled<AppManagersEnabledEvent>(AppManagersEnabledEvent theEvent)
        {
            EventBus.StopListeningEvent<AppManagersEnabledEvent>(OnAppManagersEnabled);
            if (cameraObj != null)
                Destroy(cameraObj);
        }

        void OnCameraRigBuildEvent(CameraRigBuiltEvent theEvent)
        {
            Debug.Log("[BootUpScreenMenuController]: Receive CameraRig build event.");
            CreateCameraMask();
            InitBootUpScreen();
        }

        /// <summary>
        /// Placement and facing both use the horizontal forward, so the screen stands upright
        /// whatever the head pitch. orginaDistance is measured from the same lowered head point
        /// that UpdateFollowHmdDistance uses.
        /// </summary>
        private void InitBootUpScreen()
        { 
            var hmdPos =  VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            hmdPos = new Vector3(hmdPos.x, hmdPos.y + offsetHeight, hmdPos.z);
            transform.position = hmdPos + (GetHorizontalHMDForward() * offsetDistance);
            transform.LookAt(transform.position + GetHorizontalHMDForward());
            
            orginaDistance = transform.position - hmdPos;
            
            isViverseLoadingReady = true;
            bUpdateFollowHmdDistance = true;
            isHmdDataSet = true;
        }

        /// <summary>
        /// Adding the difference makes position minus the lowered head equal orginaDistance again.
        /// If the head moves +0.2 in x, the screen moves +0.2 in x. Rotation is left as set at
        /// init.
        /// </summary>
        private void UpdateFollowHmdDistance()
        {
            
            var hmdPos =  VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            hmdPos = new Vector3(hmdPos.x, hmdPos.y + offsetHeight, hmdPos.z);
            var currentDistance = transform.position - hmdPos;
            
            var offsetDistance = orginaDistance - currentDistance;
            
            transform.position = transform.position + offsetDistance;
        }
        /// <summary>
        /// The mask camera clears to black and draws no layers (cullingMask 0). Depth 2 makes it
        /// render after lower-depth cameras. Because it targets no headset eye, it affects only the
        /// non-stereo display.
        /// </summary>
        private void CreateCameraMask()
        {
            if (!NoneVRPlayerUtils.IsNonVrMobileMode())
            {
                cameraObj = new GameObject("TempCamera");
                Camera cam = cameraObj.AddComponent<Camera>();
                cam.clearFlags = CameraClearFlags.SolidColor;
                cam.backgroundColor = Color.black;
                cam.cullingMask = 0;
                cam.depth = 2;
                cam.stereoTargetEye = StereoTargetEyeMask.None; 
            }
        }

        public void SetBootUpImageMaterial()
        {
            bootUpScreenMenuView.LoadBootUpImageFromStreamingAssets(false);
        }
    }
}
