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

        // A persistent listener of an event with an argument (a slider's value): the method gets the event's argument.
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name);
        }

        // A persistent listener of an event with two arguments (a hit target's press: the hand and its input).
        public static void AddPersistentListener<T0, T1>(UnityEvent<T0, T1> unityEvent, UnityAction<T0, T1> call)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name);
        }

        // A persistent listener whose method takes none of the event's arguments (a toggle's change to a plain method).
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name);
        }

        // A persistent listener with the int argument set in the inspector (an item's index).
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name, argument);
        }

        // A persistent listener with the object argument set in the inspector (an object of the prefab, its instance's own).
        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : UnityEngine.Object
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name, argument);
        }

        // A persistent listener with the string argument set in the inspector (a key's character).
        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name, argument);
        }

        // A persistent listener with the bool argument set in the inspector.
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name, argument);
        }
    }
}
