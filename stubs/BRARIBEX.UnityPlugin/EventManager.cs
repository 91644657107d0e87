// Stand-in for the BRARIBEX.UnityPlugin SDK's Utility.EventManager: a named-event publish/subscribe table.
using System;
using System.Collections.Generic;

namespace BRARIBEX.UnityPlugin.Utility
{
    public static class EventManager
    {
        private static readonly Dictionary<string, Action<object>> listeners = new Dictionary<string, Action<object>>();

        public static void StartListening(string eventName, Action<object> listener)
        {
            listeners.TryGetValue(eventName, out var current);
            listeners[eventName] = current + listener;
        }

        public static void StopListening(string eventName, Action<object> listener)
        {
            if (listeners.TryGetValue(eventName, out var current)) listeners[eventName] = current - listener;
        }

        public static void TriggerEvent(string eventName, object data = null)
        {
            if (listeners.TryGetValue(eventName, out var current)) current?.Invoke(data);
        }
    }
}
