// Stand-in for the Unity editor's UnityEditor.Events.UnityEventTools: how a prefab's inspector wires an event to a method.
using System;
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        // Adds a persistent listener: the call's target (an object of the prefab) and its method, kept with the event and
        // copied with the prefab's instances.
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            if (!(call.Target is UnityEngine.Object target))
            {
                throw new ArgumentException("A persistent listener's target must be a UnityEngine.Object.", nameof(call));
            }
            unityEvent.AddPersistentCall(target, call.Method.Name);
        }
    }
}
