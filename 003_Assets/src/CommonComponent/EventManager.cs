/*
 * Static, string-keyed publish/subscribe registry: each event name maps to one multicast delegate
 * holding its listeners, and all listeners of a name must share one delegate type. AddListener and
 * RemoveListener go through OnListenerAdding and OnListenerRemoving, which create the entry or
 * reject mismatched signatures. OnListenerRemoved then drops an entry once its last listener is
 * gone. TriggerEvent looks the name up and invokes the combined delegate, optionally spreading
 * single-argument calls over frames via a coroutine on a lazily created stub GameObject.
 * CleanupEvents wipes every name not registered with MarkAsPermanent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /*
     * This class 'Messenger' implements the Observer pattern, strongly-typed.
     */
    internal class EventManager
    {
        private static uint majorVersion = 2;
        private static uint minorVersion = 0;
        private static uint debugVersion = 0;
        /// <summary>
        /// Created on the first split trigger and reused afterwards; the null check at trigger time
        /// also catches a stub Unity has destroyed, since destroyed objects compare equal to null.
        /// </summary>
        private static GameObject monoStub;

        /// <summary>
        /// A null value appears only between OnListenerAdding inserting a key and the handler being
        /// combined in; OnListenerRemoved deletes entries whose last handler was removed.
        /// </summary>
        static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
        /// <summary>
        /// Names listed here survive CleanupEvents with their listeners intact; duplicates are kept
        /// out only by the check in MarkAsPermanent.
        /// </summary>
        private static List<string> permanentEvents = new List<string>();

        private static void PrintVersionInfo()
        {
            Debug.Log($"EventManager version V{majorVersion}.{minorVersion}.{debugVersion}");
        }

        public static void MarkAsPermanent(string eventName)
        {
            if (permanentEvents.Contains(eventName))
            {
                Debug.Log($"[EventManager::MarkAsPermanent] Event named *{eventName}* is already marked as permanent.");
                return;
            }

            permanentEvents.Add(eventName);
        }

        /// <summary>
        /// Removals are gathered first and applied after the loop because a Dictionary can't be
        /// modified while it is enumerated; permanent names with no entry are simply ignored.
        /// </summary>
        public static void CleanupEvents()
        {
            List<string> events_remove = new List<string>();

            foreach (KeyValuePair<string, Delegate> evnt in eventTable)
            {
                bool needsClear = true;

                foreach (var perm in permanentEvents)
                {
                    if (evnt.Key == perm)
                    {
                        needsClear = false;
                        break;
                    }
                }

                if (needsClear)
                {
                    events_remove.Add(evnt.Key);
                }
            }

            foreach (var event_name in events_remove)
            {
                eventTable.Remove(event_name);
            }
        }

        public static void PrintEventTable()
        {
            Debug.Log("\t\t\t=== Event Table ===");

            foreach (KeyValuePair<string, Delegate> pair in eventTable)
            {
                Debug.Log($"\t\t\t{pair.Key}\t\t{pair.Value}");
            }

            Debug.Log("\n");
        }

        /*
         * Simple void signature. Not strongly typed.
         */
        public static void AddListener(string eventName, Callback handler)
        {
            // Combining with null yields the handler itself, so the first listener simply becomes
            // the entry; on a signature mismatch nothing is added.
            if (OnListenerAdding(eventName, handler))
                eventTable[eventName] = (Callback)eventTable[eventName] + handler;
        }

        /*
         * Single parameter.
         */
        public static void AddListener<T>(string eventName, Callback<T> handler)
        {
            // Once a Callback<int> is registered under a name, adding a Callback<string> there
            // logs an error and is dropped.
            if (OnListenerAdding(eventName, handler))
                eventTable[eventName] = (Callback<T>)eventTable[eventName] + handler;
        }

        /*
         * Two parameters.
         */
        public static void AddListener<T, U>(string eventName, Callback<T, U> handler)
        {
            if (OnListenerAdding(eventName, handler))
                eventTable[eventName] = (Callback<T, U>)eventTable[eventName] + handler;
        }

        /*
         * Three parameters.
         */
        public static void AddListener<T, U, V>(string eventName, Callback<T, U, V> handler)
        {
            if (OnListenerAdding(eventName, handler))
                eventTable[eventName] = (Callback<T, U, V>)eventTable[eventName] + handler;
        }

        /*
         * Simple void listener removal. Not strongly typed.
         */
        public static void RemoveListener(string eventName, Callback handler)
        {
            // Delegate subtraction removes the last matching registration, and a handler not in
            // the list leaves it unchanged; OnListenerRemoved runs even when the check fails,
            // deleting an entry left null.
            if (OnListenerRemoving(eventName, handler))
                eventTable[eventName] = (Callback)eventTable[eventName] - handler;

            OnListenerRemoved(eventName);
        }

        /*
         * Single parameter.
         */
        public static void RemoveListener<T>(string eventName, Callback<T> handler)
        {
            if (OnListenerRemoving(eventName, handler))
                eventTable[eventName] = (Callback<T>)eventTable[eventName] - handler;

            OnListenerRemoved(eventName);
        }

        /*
         * Two parameters.
         */
        public static void RemoveListener<T, U>(string eventName, Callback<T, U> handler)
        {
            if (OnListenerRemoving(eventName, handler))
                eventTable[eventName] = (Callback<T, U>)eventTable[eventName] - handler;

            OnListenerRemoved(eventName);
        }

        /*
         * Three parameters.
         */
        public static void RemoveListener<T, U, V>(string eventName, Callback<T, U, V> handler)
        {
            if (OnListenerRemoving(eventName, handler))
                eventTable[eventName] = (Callback<T, U, V>)eventTable[eventName] - handler;

            OnListenerRemoved(eventName);
        }

        /*
         * Simple void signature. Not strongly typed.
         * This invokes all functions of the event without exception handling. This makes it really messy
         */
        public static void TriggerEvent(string eventName)
        {
            // Unlike the typed overloads, a missing name here logs a warning; those return
            // silently.
            if (eventTable.TryGetValue(eventName, out Delegate del))
            {
                Callback callback = del as Callback;
                if (callback != null)
                {
                    callback();
                    return;
                }

                Debug.LogError($"[EventManager::TriggerEvent] Can't find callback function for the event named *{eventName}*...");
                return;
            }

            Debug.LogWarning($"[EventManager::TriggerEvent] Can't find the event named *{eventName}*...");

        }

        /*
            * Single parameter. This will attempt to trigger subscribers as coroutines. An error in one subscriber shouldnt affect others
            */
        public static void TriggerEvent<T>(string eventName, T arg1, bool split = false)
        {
            // A missing name returns without logging, while a name whose delegate has another
            // signature logs an error.
            if (eventTable.TryGetValue(eventName, out Delegate del))
            {
                Callback<T> callback = del as Callback<T>;
                if (callback != null)
                {
                    if (split)
                    {
                        // GetInvocationList returns a snapshot, so listeners added or removed
                        // while the coroutine runs don't change who gets called.
                        Delegate[] callbacks = callback.GetInvocationList();
                        if (monoStub == null)
                        {
                            monoStub = new GameObject
                            {
                                name = "EventManagerMonoStub"
                            };
                            monoStub.AddComponent<MonoStub>();
                        }
                        // StartCoroutine runs the coroutine up to its first yield right away, so
                        // with three subscribers the first is called now, the second next frame
                        // and the third the frame after.
                        monoStub.GetComponent<MonoStub>().StartCoroutine(TriggerEventCoroutine<T>(callbacks, arg1));
                    }
                    else
                    {
                        // Without split, every subscriber runs in order within this call.
                        callback(arg1);

                    }
                    return;
                }

                Debug.LogError($"[EventManager::TriggerEvent<T>] Can't find callback function for the event named *{eventName}*...");
            }
        }

        static IEnumerator TriggerEventCoroutine<T>(Delegate[] callbacks, T arg1)
        {
            foreach (var item in callbacks)
            {
                ((Callback<T>)item)(arg1);
                // Yielding null after each subscriber spaces the calls one frame apart.
                yield return null;
            }
        }

        /*
         * Two parameters.
         */
        public static void TriggerEvent<T, U>(string eventName, T arg1, U arg2)
        {
            if (eventTable.TryGetValue(eventName, out Delegate del))
            {
                Callback<T, U> callback = del as Callback<T, U>;
                if (callback != null)
                {
                    callback(arg1, arg2);
                    return;
                }

                Debug.LogError($"[EventManager::TriggerEvent<T, U>] Can't find callback function for the event named *{eventName}*...");
            }
        }

        /*
         * Three parameters.
         */
        public static void TriggerEvent<T, U, V>(string eventName, T arg1, U arg2, V arg3)
        {
            if (eventTable.TryGetValue(eventName, out Delegate del))
            {
                Callback<T, U, V> callback = del as Callback<T, U, V>;
                if (callback != null)
                {
                    callback(arg1, arg2, arg3);
                    return;
                }

                Debug.LogError($"[EventManager::TriggerEvent<T, U, V>] Can't find callback function for the event named *{eventName}*...");
            }
        }

        //Definition and event persistence handling
        static private bool OnListenerAdding(string eventName, Delegate listenerBeingAdded)
        {
            // The first listener for a name creates its entry with a null value, which the
            // caller's combine then replaces.
            if (!eventTable.ContainsKey(eventName))
            {
                eventTable.Add(eventName, null);
            }

            Delegate d = eventTable[eventName];
            // Types are compared exactly, so a Callback<int> and a Callback<int, int> can't share
            // a name.
            if (d != null && d.GetType() != listenerBeingAdded.GetType())
            {
                Debug.LogErrorFormat("[EventManager::OnListenerAdding] Attempting to add listener with inconsistent signature for event named {0}. Current listeners have type {1} and listener being added has type {2}", eventName, d.GetType().Name, listenerBeingAdded.GetType().Name);
                return false;
            }

            return true;
        }

        //Remove check handling
        static private bool OnListenerRemoving(string eventName, Delegate listenerBeingRemoved)
        {
            if (eventTable.ContainsKey(eventName))
            {
                Delegate d = eventTable[eventName];

                // A null value here can only be a key inserted by OnListenerAdding with no handler
                // yet, so removal is refused.
                if (d == null)
                {
                    Debug.LogErrorFormat("[EventManager::OnListenerRemoving] Attempting to remove listener with for event type \"{0}\" but current listener is null.", eventName);
                    return false;
                }
                else if (d.GetType() != listenerBeingRemoved.GetType())
                {
                    Debug.LogErrorFormat("[EventManager::OnListenerRemoving] Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", eventName, d.GetType().Name, listenerBeingRemoved.GetType().Name);
                    return false;
                }
            }
            else
            {
                Debug.LogWarningFormat("[EventManager::OnListenerRemoving] Attempting to remove listener for type \"{0}\" but Messenger doesn't know about this event type.", eventName);
                return false;
            }

            return true;
        }

        //Clean up eventTable every time a listener is removed
        static private void OnListenerRemoved(string eventName)
        {
            // Keeps the table free of names with no listeners, so later triggers of that name take
            // the missing-event branch.
            if (eventTable.ContainsKey(eventName) && eventTable[eventName] == null)
            {
                eventTable.Remove(eventName);
            }
        }

        /// <summary>
        /// An empty MonoBehaviour whose only job is to host the coroutines started for split
        /// triggers.
        /// </summary>
        private class MonoStub : MonoBehaviour { }
    }
}
