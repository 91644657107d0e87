/*
 * Typed wrapper over EventManager that keys each event by the simple name of its argument type, so
 * listeners added for T receive TriggerEvent<T> calls. Every trigger runs subscribers
 * synchronously with split off. The named overload reaches those listeners only when eventName
 * equals that type name.
 */
using UnityEngine;

namespace CommonComponent
{
    internal class EventBus
    {
        public static void StartListeningEvent<T>(Callback<T> callback)
        {
            EventManager.AddListener(typeof(T).Name, callback);
        }

        public static void TriggerEvent<T>(T eventArg)
        {
            bool split = false;
            EventManager.TriggerEvent<T>(typeof(T).Name, eventArg, split);
        }

        // Trigger under an explicit event name (see CommonComponent.Events.EventName).
        public static void TriggerEvent<T>(string eventName, T eventArg)
        {
            bool split = false;
            EventManager.TriggerEvent<T>(eventName, eventArg, split);
        }

        public static void StopListeningEvent<T>(Callback<T> callback)
        {
            EventManager.RemoveListener(typeof(T).Name, callback);
        }
    }
}
