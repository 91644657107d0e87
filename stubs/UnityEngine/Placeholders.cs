// Stand-in for engine namespaces that the code imports but hardly uses (Assertions, InputSystem, UIElements,
// AddressableAssets, Windows, SocialPlatforms, Playables, Animations, Rendering.PostProcessing).
using System;

namespace UnityEngine.Assertions { internal static class AssertionsPlaceholder { } }
namespace UnityEngine.Windows { internal static class WindowsPlaceholder { } }
namespace UnityEngine.Windows.Speech { internal static class SpeechPlaceholder { } }
namespace UnityEngine.SocialPlatforms { internal static class SocialPlatformsPlaceholder { } }
namespace UnityEngine.Playables { internal static class PlayablesPlaceholder { } }
namespace UnityEngine.Animations { internal static class AnimationsPlaceholder { } }

namespace UnityEngine.InputSystem
{
    public abstract class InputControl<TValue> where TValue : struct
    {
        public abstract TValue ReadValue();
    }
    public sealed class AxisControl : InputControl<float> { public override float ReadValue() => 0f; }
    public class InputDevice
    {
        public bool enabled { get; internal set; }
        public bool IsActuated(float threshold = 0f) => false;
    }
    // No sensors on this host: current is null.
    public sealed class ProximitySensor : InputDevice
    {
        public static ProximitySensor current => null;
        public AxisControl distance { get; } = new AxisControl();
    }
    public static class InputSystem
    {
        public static void EnableDevice(InputDevice device) { if (device != null) device.enabled = true; }
        public static void DisableDevice(InputDevice device) { if (device != null) device.enabled = false; }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None = 0, Succeeded = 1, Failed = 2 }

    // Addressables are not available here: every operation completes at once as failed, with a null result.
    public struct AsyncOperationHandle<TObject> : System.Collections.IEnumerator
    {
        internal TObject m_Result;
        internal bool m_Valid;
        public TObject Result => m_Result;
        public AsyncOperationStatus Status => AsyncOperationStatus.Failed;
        public bool IsDone => true;
        public float PercentComplete => 1f;
        public Exception OperationException => new Exception("Addressables are not available");
        public bool IsValid() => m_Valid;
        public System.Threading.Tasks.Task<TObject> Task => System.Threading.Tasks.Task.FromResult(m_Result);
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { value?.Invoke(this); }
            remove { }
        }
        object System.Collections.IEnumerator.Current => null;
        bool System.Collections.IEnumerator.MoveNext() => false;
        void System.Collections.IEnumerator.Reset() { }
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";
        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public string AssetGUID => m_AssetGUID;
        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);
        public object RuntimeKey => m_AssetGUID;
        public Object Asset => null;
        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => new AsyncOperationHandle<TObject> { m_Valid = true };
        public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) => new AsyncOperationHandle<GameObject> { m_Valid = true };
        public AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null) => new AsyncOperationHandle<GameObject> { m_Valid = true };
        public void ReleaseAsset() { }
        public void ReleaseInstance(GameObject obj) { }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessProfile : ScriptableObject { }
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public bool isGlobal;
        public float blendDistance;
        public float weight = 1f;
        public float priority;
        PostProcessProfile m_Profile;
        public PostProcessProfile profile { get => m_Profile ?? sharedProfile; set => m_Profile = value; }
    }
    public sealed class PostProcessLayer : MonoBehaviour
    {
        public Transform volumeTrigger;
        public LayerMask volumeLayer;
        public bool stopNaNPropagation = true;
    }
}

namespace UnityEngine.UIElements
{
    public class EventBase { }
    public sealed class ClickEvent : EventBase { }
}
namespace UnityEngine.Timeline { internal static class TimelinePlaceholder { } }
namespace UnityEngine.Apple.ReplayKit { internal static class ReplayKitPlaceholder { } }
namespace UnityEngine.XR.Management
{
    public static class XRManagementAnalytics { }
}
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
}
namespace UnityEngine
{
    public sealed class GraphicsBuffer : IDisposable
    {
        [Flags] public enum Target { Vertex = 1, Index = 2, CopySource = 4, CopyDestination = 8, Structured = 16, Raw = 32, Append = 64, Counter = 128, IndirectArguments = 256, Constant = 512 }
        public GraphicsBuffer(Target target, int count, int stride) { this.target = target; this.count = count; this.stride = stride; }
        public Target target { get; }
        public int count { get; }
        public int stride { get; }
        public void Dispose() { }
        public void Release() { }
        public void SetData(Array data) { }
        public void GetData(Array data) { }
    }
}
