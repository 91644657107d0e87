/*
 * Exposes a Unity GameObject through a lowercase gameObject property, the same name Unity's
 * Component uses.
 */
namespace VRMeeting.PlacedObjects
{
    public interface IGameObjectRef
    {
        UnityEngine.GameObject gameObject { get; }
    }
}
