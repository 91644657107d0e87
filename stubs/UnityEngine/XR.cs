// Stand-in for Unity's UnityEngine.XR: a headset is present only when the host connects one (XRDevice.Connect, the start's
// --headset): then the XR device is loaded and active and the headset reports its model; no input devices.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public enum XRNode { LeftEye = 0, RightEye = 1, CenterEye = 2, Head = 3, LeftHand = 4, RightHand = 5, GameController = 6, TrackingReference = 7, HardwareTracker = 8 }
    public enum InputDeviceRole : uint { Unknown = 0, Generic = 1, LeftHanded = 2, RightHanded = 3, GameController = 4, TrackingReference = 5, HardwareTracker = 6, LegacyController = 7 }
    [Flags] public enum InputDeviceCharacteristics : uint { None = 0, HeadMounted = 1, Camera = 2, HeldInHand = 4, HandTracking = 8, EyeTracking = 16, TrackedDevice = 32, Controller = 64, TrackingReference = 128, Left = 256, Right = 512, Simulated6DOF = 1024 }
    public enum TrackingOriginModeFlags { Unknown = 0, Device = 1, Floor = 2, TrackingReference = 4 }
    public enum UserPresenceState { Unsupported = -1, NotPresent = 0, Present = 1, Unknown = 2 }

    public struct InputFeatureUsage<T>
    {
        public string name { get; set; }
        public InputFeatureUsage(string usageName) { name = usageName; }
    }

    public static class CommonUsages
    {
        public static InputFeatureUsage<bool> isTracked = new InputFeatureUsage<bool>("IsTracked");
        public static InputFeatureUsage<bool> primaryButton = new InputFeatureUsage<bool>("PrimaryButton");
        public static InputFeatureUsage<bool> secondaryButton = new InputFeatureUsage<bool>("SecondaryButton");
        public static InputFeatureUsage<bool> triggerButton = new InputFeatureUsage<bool>("TriggerButton");
        public static InputFeatureUsage<bool> gripButton = new InputFeatureUsage<bool>("GripButton");
        public static InputFeatureUsage<bool> menuButton = new InputFeatureUsage<bool>("MenuButton");
        public static InputFeatureUsage<bool> primary2DAxisClick = new InputFeatureUsage<bool>("Primary2DAxisClick");
        public static InputFeatureUsage<bool> primary2DAxisTouch = new InputFeatureUsage<bool>("Primary2DAxisTouch");
        public static InputFeatureUsage<bool> userPresence = new InputFeatureUsage<bool>("UserPresence");
        public static InputFeatureUsage<float> trigger = new InputFeatureUsage<float>("Trigger");
        public static InputFeatureUsage<float> grip = new InputFeatureUsage<float>("Grip");
        public static InputFeatureUsage<float> batteryLevel = new InputFeatureUsage<float>("BatteryLevel");
        public static InputFeatureUsage<Vector2> primary2DAxis = new InputFeatureUsage<Vector2>("Primary2DAxis");
        public static InputFeatureUsage<Vector2> secondary2DAxis = new InputFeatureUsage<Vector2>("Secondary2DAxis");
        public static InputFeatureUsage<Vector3> devicePosition = new InputFeatureUsage<Vector3>("DevicePosition");
        public static InputFeatureUsage<Vector3> deviceVelocity = new InputFeatureUsage<Vector3>("DeviceVelocity");
        public static InputFeatureUsage<Quaternion> deviceRotation = new InputFeatureUsage<Quaternion>("DeviceRotation");
        public static InputFeatureUsage<Vector3> centerEyePosition = new InputFeatureUsage<Vector3>("CenterEyePosition");
        public static InputFeatureUsage<Quaternion> centerEyeRotation = new InputFeatureUsage<Quaternion>("CenterEyeRotation");
    }

    public struct InputDevice : IEquatable<InputDevice>
    {
        internal ulong m_Id;
        public bool isValid => false;
        public string name => "";
        public string manufacturer => "";
        public string serialNumber => "";
        public InputDeviceRole role => InputDeviceRole.Unknown;
        public InputDeviceCharacteristics characteristics => InputDeviceCharacteristics.None;
        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value) { value = false; return false; }
        public bool TryGetFeatureValue(InputFeatureUsage<float> usage, out float value) { value = 0f; return false; }
        public bool TryGetFeatureValue(InputFeatureUsage<uint> usage, out uint value) { value = 0; return false; }
        public bool TryGetFeatureValue(InputFeatureUsage<Vector2> usage, out Vector2 value) { value = Vector2.zero; return false; }
        public bool TryGetFeatureValue(InputFeatureUsage<Vector3> usage, out Vector3 value) { value = Vector3.zero; return false; }
        public bool TryGetFeatureValue(InputFeatureUsage<Quaternion> usage, out Quaternion value) { value = Quaternion.identity; return false; }
        public bool SendHapticImpulse(uint channel, float amplitude, float duration = 1f) => false;
        public void StopHaptics() { }
        public bool Equals(InputDevice other) => m_Id == other.m_Id;
        public override bool Equals(object obj) => obj is InputDevice d && Equals(d);
        public override int GetHashCode() => m_Id.GetHashCode();
        public static bool operator ==(InputDevice a, InputDevice b) => a.m_Id == b.m_Id;
        public static bool operator !=(InputDevice a, InputDevice b) => a.m_Id != b.m_Id;
    }

    public class InputDevices
    {
        public static event Action<InputDevice> deviceConnected;
        public static event Action<InputDevice> deviceDisconnected;
        public static event Action<InputDevice> deviceConfigChanged;
        public static InputDevice GetDeviceAtXRNode(XRNode node) => default;
        public static void GetDevicesAtXRNode(XRNode node, List<InputDevice> inputDevices) => inputDevices.Clear();
        public static void GetDevices(List<InputDevice> inputDevices) => inputDevices.Clear();
        public static void GetDevicesWithRole(InputDeviceRole role, List<InputDevice> inputDevices) => inputDevices.Clear();
        public static void GetDevicesWithCharacteristics(InputDeviceCharacteristics desiredCharacteristics, List<InputDevice> inputDevices) => inputDevices.Clear();
    }

    public static class XRSettings
    {
        static string s_LoadedDevice = "";
        public static bool enabled { get; set; }
        public static bool isDeviceActive => enabled && s_LoadedDevice.Length > 0 && XRDevice.isPresent;
        public static string loadedDeviceName => s_LoadedDevice;
        public static string[] supportedDevices => new string[0];
        public static bool showDeviceView { get; set; } = true;
        public static float eyeTextureResolutionScale { get; set; } = 1f;
        public static float renderViewportScale { get; set; } = 1f;
        public static int eyeTextureWidth => 0;
        public static int eyeTextureHeight => 0;
        public static RenderTextureDescriptor eyeTextureDesc => new RenderTextureDescriptor(0, 0);
        public static bool useOcclusionMesh { get; set; } = true;
        public static float occlusionMaskScale { get; set; } = 1f;
        public static void LoadDeviceByName(string deviceName) => s_LoadedDevice = deviceName == null || deviceName == "None" ? "" : deviceName;
        public static void LoadDeviceByName(string[] prioritizedDeviceNameList) { }
    }

    public static class XRDevice
    {
        static string s_Model = "";
        public static bool isPresent => s_Model.Length > 0;
        public static float refreshRate => 0f;
        public static UserPresenceState userPresence => UserPresenceState.Unsupported;
        public static string model => s_Model;
        public static float fovZoomFactor { get; set; } = 1f;
        public static bool SetTrackingSpaceType(TrackingSpaceType trackingSpaceType) => false;
        public static TrackingSpaceType GetTrackingSpaceType() => TrackingSpaceType.Stationary;
        public static IntPtr GetNativePtr() => IntPtr.Zero;
        public static event Action<string> deviceLoaded;

        // The host's call: a headset of this model is connected (null or empty: none), and the player's XR loads and starts its
        // device, as it does at start.
        public static void Connect(string headsetModel)
        {
            s_Model = headsetModel ?? "";
            XRSettings.LoadDeviceByName(isPresent ? "OpenXR" : "None");
            XRSettings.enabled = isPresent;
        }
    }
    public enum TrackingSpaceType { Stationary = 0, RoomScale = 1 }

    public struct XRNodeState
    {
        public XRNode nodeType { get; set; }
        public bool tracked { get; set; }
        public ulong uniqueID { get; set; }
        public bool TryGetPosition(out Vector3 position) { position = Vector3.zero; return false; }
        public bool TryGetRotation(out Quaternion rotation) { rotation = Quaternion.identity; return false; }
    }

    public static class InputTracking
    {
        public static bool disablePositionalTracking { get; set; }
        public static Vector3 GetLocalPosition(XRNode node) => Vector3.zero;
        public static Quaternion GetLocalRotation(XRNode node) => Quaternion.identity;
        public static void Recenter() { }
        public static string GetNodeName(ulong uniqueId) => "";
        public static void GetNodeStates(List<XRNodeState> nodeStates) => nodeStates.Clear();
        public static event Action<XRNodeState> nodeAdded, nodeRemoved, trackingAcquired, trackingLost;
    }
}
