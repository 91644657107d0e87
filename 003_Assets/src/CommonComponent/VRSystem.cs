using UnityEngine;
using UnityEngine.XR;

namespace CommonComponent
{
    /// <summary>
    /// The VR system of the app: decides the platform and whether the app runs in VR or in non-VR (viewer) mode,
    /// builds the camera rig of the platform and holds its headset, controller, input and tracker managers.
    /// A headset is there when the XR layer has a device loaded and active; without one the app runs in non-VR mode.
    /// </summary>
    public class VRSystem : MonoBehaviour
    {
        /// <summary>
        /// None (0) holds until Setup runs DecidePlatform.
        /// </summary>
        public enum VRPlatform
        {
            None = 0,
            PC,
            MacOS,
            IOS,
            Android,
            WaveVR,
            OculusVRMobile,
        }

        /// <summary> Platform groups. </summary>
        public static class Platform
        {
            /// <summary> The desktop build on Unity's own XR (PC). </summary>
            public const VRPlatform Unity = VRPlatform.PC;
        }

        /// <summary>
        /// These names are given to the child objects that carry the left and right controller
        /// managers.
        /// </summary>
        public const string LeftControllerManagerObjectName = "LeftControllerManager";
        public const string RightControllerManagerObjectName = "RightControllerManager";

        /// <summary>
        /// The one live instance. Awake destroys any other VRSystem object.
        /// </summary>
        static VRSystem vrSystem;

        /// <summary>
        /// Lazy access: the instance in the scene is found, or a new object is made. Setup runs
        /// only once, so calling this before Awake does no harm.
        /// </summary>
        public static VRSystem instance
        {
            get
            {
                if (!vrSystem)
                {
                    vrSystem = FindObjectOfType(typeof(VRSystem)) as VRSystem;
                    if (!vrSystem)
                    {
                        vrSystem = new GameObject("VRSystem").AddComponent<VRSystem>();
                    }
                    // Setup is needed here because a VRSystem created or found this way may not
                    // have run Awake yet.
                    vrSystem.Setup();
                }
                return vrSystem;
            }
        }

        VRPlatform currentPlatform = VRPlatform.None;
        /// <summary>
        /// True until Setup checks for a headset.
        /// </summary>
        bool isNonVRMode = true;
        bool isSetup = false;

        ICameraRigBuilder cameraRigBuilder;
        IHMDManager hmdManager;
        IControllerManager leftControllerManager;
        IControllerManager rightControllerManager;
        IInputManager inputManager;
        ITrackerManager trackerManager;
        HeightAdjuster heightAdjuster;

        public VRPlatform CurrentPlatform => currentPlatform;

        /// <summary> True when the app runs without a headset (viewer mode). </summary>
        public bool IsNonVRMode => isNonVRMode;

        // The name of the headset worn now (its model, else the XR layer's loaded and active device), or empty.
        static string HeadSetName
        {
            // The XR layer must be enabled and have an active device. Otherwise the result is
            // empty, and HasVRDevice is false.
            get
            {
                if (XRSettings.enabled && XRSettings.isDeviceActive)
                {
                    // The device model is preferred, with the loaded device name as the fallback.
                    // If both are empty the result is "Unknown", which still counts as a headset.
                    string name = string.IsNullOrEmpty(XRDevice.model) ? XRSettings.loadedDeviceName : XRDevice.model;
                    return string.IsNullOrEmpty(name) ? "Unknown" : name;
                }
                return string.Empty;
            }
        }

        /// <summary> Whether a headset is connected. </summary>
        public bool HasVRDevice => !string.IsNullOrEmpty(HeadSetName);

        /// <summary>
        /// True once Setup has started. BuildManagers runs inside the same call.
        /// </summary>
        public bool isReady => isSetup;

        public IHMDManager HmdManager => hmdManager;
        public IControllerManager LeftControllerManager => leftControllerManager;
        public IControllerManager RightControllerManager => rightControllerManager;
        public IInputManager Input => inputManager;
        public ITrackerManager TrackerManager => trackerManager;
        public HeightAdjuster HeightAdjuster => heightAdjuster;
        /// <summary>
        /// Null before the managers are built.
        /// </summary>
        public GameObject CameraRigRoot => cameraRigBuilder != null ? cameraRigBuilder.CameraRigObj : null;

        /// <summary> The headset in use; in non-VR mode the plain device of the platform. </summary>
        public VRHeadSetDevice CurrentHeadSetDevice
        {
            get
            {
                // In non-VR mode the plain device of the platform is reported, even when a headset
                // is connected.
                if (!isNonVRMode && HasVRDevice)
                {
                    return HeadSetDeviceFromName(HeadSetName);
                }
                switch (currentPlatform)
                {
                    case VRPlatform.MacOS: return VRHeadSetDevice.PureMacOS;
                    case VRPlatform.IOS: return VRHeadSetDevice.PureIos;
                    case VRPlatform.Android: return VRHeadSetDevice.PureAndroid;
                    case VRPlatform.None: return VRHeadSetDevice.None;
                    // The remaining platforms ask the HMD manager. PurePc is returned only while
                    // no manager exists.
                    default: return hmdManager != null ? hmdManager.HeadsetDeviceType() : VRHeadSetDevice.PurePc;
                }
            }
        }

        void Awake()
        {
            // A second VRSystem removes its whole GameObject, so only the first instance keeps its
            // managers.
            if (vrSystem && vrSystem != this)
            {
                Destroy(gameObject);
                return;
            }
            vrSystem = this;
            Setup();
        }

        /// <summary> Whether the headset and the controllers are there and tracked. In non-VR mode the rig is all there is. </summary>
        public bool IsDeviceReady()
        {
            // Not ready before Setup or while the camera head is not yet assigned.
            if (!isSetup || hmdManager == null || hmdManager.CameraHeadObj == null)
            {
                return false;
            }
            // Viewer mode has no controllers to wait for.
            if (isNonVRMode)
            {
                return true;
            }
            // In VR both controller managers must report ready as well.
            return HasVRDevice && leftControllerManager.IsReady() && rightControllerManager.IsReady();
        }

        /// <summary> Switches between VR and non-VR (viewer) mode. VR mode needs a headset. </summary>
        public void SetNonVRMode(bool nonVRMode)
        {
            // A request for VR mode without a headset is turned into non-VR mode. The warning logs
            // the change.
            if (!nonVRMode && !HasVRDevice)
            {
                Debug.LogWarning("[VRSystem::SetNonVRMode] No headset, stay in non-VR mode.");
                nonVRMode = true;
            }
            isNonVRMode = nonVRMode;
            Debug.Log("[VRSystem::SetNonVRMode] IsNonVRMode: " + isNonVRMode);
        }

        void Setup()
        {
            if (isSetup)
            {
                return;
            }
            // Set before any work: the components added in BuildManagers run Awake at once. A call
            // to instance from one of them then returns without a second build.
            isSetup = true;

            currentPlatform = DecidePlatform();
            // The starting mode follows whether a headset is active at startup.
            isNonVRMode = !HasVRDevice;
            Debug.Log("[VRSystem] Platform: " + currentPlatform + ", non-VR mode: " + isNonVRMode);

            // The managers need currentPlatform, so they are built after it is decided.
            BuildManagers();
        }

        VRPlatform DecidePlatform()
        {
            // Editors and players other than macOS, iOS and Android count as PC.
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return VRPlatform.MacOS;
                case RuntimePlatform.IPhonePlayer:
                    return VRPlatform.IOS;
                // On Android the headset name decides. The first substring test that matches wins,
                // so the order of the two tests decides a name that holds both.
                case RuntimePlatform.Android:
                    {
                        string deviceName = HeadSetName;
                        if (deviceName.Contains("Wave"))
                        {
                            return VRPlatform.WaveVR;
                        }
                        if (deviceName.Contains("Oculus"))
                        {
                            return VRPlatform.OculusVRMobile;
                        }
                        return VRPlatform.Android;
                    }
                default:
                    return VRPlatform.PC;
            }
        }

        /// <summary>
        /// The first match wins, so a name holding two tested substrings maps to the earlier test.
        /// "Pro 2"/"Pro2" must stay before "Pro", which also matches them. A null name maps to
        /// Unknown.
        /// </summary>
        static VRHeadSetDevice HeadSetDeviceFromName(string deviceName)
        {
            string name = deviceName ?? string.Empty;
            if (name.Contains("Eyra")) return VRHeadSetDevice.Eyra;
            if (name.Contains("Sunrise15")) return VRHeadSetDevice.Sunrise15;
            if (name.Contains("Focus")) return VRHeadSetDevice.Focus;
            if (name.Contains("Index")) return VRHeadSetDevice.Index;
            if (name.Contains("Quest")) return VRHeadSetDevice.OculusQuest;
            if (name.Contains("Oculus")) return VRHeadSetDevice.Oculus;
            if (name.Contains("Pro 2") || name.Contains("Pro2")) return VRHeadSetDevice.VivePro2;
            if (name.Contains("Pro")) return VRHeadSetDevice.VivePro;
            if (name.Contains("Vive") || name.Contains("OpenVR")) return VRHeadSetDevice.Vive;
            return VRHeadSetDevice.Unknown;
        }

        // Build the camera rig and the managers of the platform.
        void BuildManagers()
        {
            // Controller manager objects are children of this object at its origin
            // (worldPositionStays false).
            GameObject leftObj = new GameObject(LeftControllerManagerObjectName);
            leftObj.transform.SetParent(transform, false);
            GameObject rightObj = new GameObject(RightControllerManagerObjectName);
            rightObj.transform.SetParent(transform, false);

            switch (currentPlatform)
            {
                // macOS and iOS build no tracker manager, so TrackerManager is null there.
                case VRPlatform.MacOS:
                    cameraRigBuilder = gameObject.AddComponent<MacOSCameraRigBuilder>();
                    hmdManager = gameObject.AddComponent<MacOSHmdManager>();
                    leftControllerManager = leftObj.AddComponent<MacOSControllerManager>();
                    rightControllerManager = rightObj.AddComponent<MacOSControllerManager>();
                    inputManager = gameObject.AddComponent<MacOSInputManager>();
                    break;
                // iOS uses the PC camera rig builder with its own managers.
                case VRPlatform.IOS:
                    cameraRigBuilder = gameObject.AddComponent<PCCameraRigBuilder>();
                    hmdManager = gameObject.AddComponent<IOSHmdManager>();
                    leftControllerManager = leftObj.AddComponent<IOSControllerManager>();
                    rightControllerManager = rightObj.AddComponent<IOSControllerManager>();
                    inputManager = gameObject.AddComponent<IOSInputManager>();
                    break;
                // Every other platform, including the Android ones, gets the PC managers and the
                // OpenXR tracker manager.
                default:
                    cameraRigBuilder = gameObject.AddComponent<PCCameraRigBuilder>();
                    hmdManager = gameObject.AddComponent<PCHmdManager>();
                    leftControllerManager = leftObj.AddComponent<PCControllerManager>();
                    rightControllerManager = rightObj.AddComponent<PCControllerManager>();
                    inputManager = gameObject.AddComponent<PCInputManager>();
                    trackerManager = gameObject.AddComponent<OpenXRTrackerManager>();
                    break;
            }

            GameObject head, left, right;
            GameObject[] eyes;
            // Any of these objects may be null when the rig lacks it. They are passed on as they
            // are.
            cameraRigBuilder.FindVRObjects(out head, out eyes, out left, out right);

            // The HeightAdjuster sits on the head's parent, so a head without a parent is not
            // expected. With no head, HeightAdjuster stays null.
            if (head != null)
            {
                heightAdjuster = head.transform.parent.GetComponent<HeightAdjuster>();
                if (heightAdjuster == null)
                {
                    heightAdjuster = head.transform.parent.gameObject.AddComponent<HeightAdjuster>();
                }
            }

            hmdManager.SetCameraObjects(head, eyes);
            leftControllerManager.SetControllerObject(left);
            rightControllerManager.SetControllerObject(right);
            // The right hand is always the dominant one.
            rightControllerManager.isDominantHand = true;
            // The input manager is given both controller managers after they have their objects.
            inputManager.SetControllerManagers(leftControllerManager, rightControllerManager);

            // The event is sent last, so listeners find every manager already wired.
            EventBus.TriggerEvent(new CameraRigBuiltEvent());
        }
    }
}
