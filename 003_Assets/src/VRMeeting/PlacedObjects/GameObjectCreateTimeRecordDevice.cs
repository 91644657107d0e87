/*
 * Keeps a scene-wide table of creation timestamps for game objects, keyed by Unity instance ID and
 * filled from RecordGameObjectCreateTimeEvent messages published on EventBus. Awake keeps a single
 * live instance in a static field. Start subscribes to the event stream, and the static
 * TryGetInstanceCreateTime reads through that same instance, so lookups need an instance whose
 * Awake has already run. The file also declares three immutable payloads for room, window and
 * 3D-model display-group changes, which SharedItemDisplayGroupDevice listens for on EventBus.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UniRx;
using UnityEngine;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.PDS.Rendering;

namespace VRMeeting.PlacedObjects
{
    public class GameObjectCreateTimeRecordDevice : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; the static lookup goes through it to reach the
        /// instance's dictionary.
        /// </summary>
        private static GameObjectCreateTimeRecordDevice instance;

        /// <summary>
        /// Instance ID to UTC creation time; an ID appears at most once, and a later event for the
        /// same object replaces its earlier value.
        /// </summary>
        private Dictionary<int, long> utcCreateTimes = new Dictionary<int, long>();

        /// <summary>
        /// Wraps the EventBus listener API as an observable: subscribing registers a callback
        /// through StartListeningEvent, and disposing the subscription removes it through
        /// StopListeningEvent.
        /// </summary>
        private IObservable<RecordGameObjectCreateTimeEvent> onRecordGameObjectCreateTime =
            Observable.FromEvent<Callback<RecordGameObjectCreateTimeEvent>, RecordGameObjectCreateTimeEvent>(
                h => new Callback<RecordGameObjectCreateTimeEvent>(h),
                EventBus.StartListeningEvent<RecordGameObjectCreateTimeEvent>,
                EventBus.StopListeningEvent<RecordGameObjectCreateTimeEvent>);

        private void Awake()
        {
            // Singleton
            if (instance != null && instance != this)
            {
                print("[GameObjectCreateTimeRecordDevice] Instance is existed, and should be singleton");
                Destroy(gameObject);
                return;
            }

            instance = this;
        }

        private void Start()
        {
            // AddTo(this) disposes the subscription when this component is destroyed, which also
            // unregisters it from EventBus.
            onRecordGameObjectCreateTime.Subscribe(e =>
            {
                print("[PlacedObjectsTest][onRecordGameObjectCreateTime] " +
                      $"name:{e.gameObject.name} | utcCreateTime:{e.utcCreateTime}");

                int instanceId = e.gameObject.GetInstanceID();
                // Duplicate events overwrite rather than throw, e.g. times 100 then 200 for the
                // same object leave 200.
                if (utcCreateTimes.ContainsKey(instanceId))
                {
                    utcCreateTimes[instanceId] = e.utcCreateTime;
                }
                else
                {
                    utcCreateTimes.Add(instanceId, e.utcCreateTime);
                }
            }).AddTo(this);
        }

        public static long? TryGetInstanceCreateTime(GameObject go)
        {
            long utcCreateTime;
            // Yields null when no event was ever recorded for this object's instance ID.
            if (instance.utcCreateTimes.TryGetValue(go.GetInstanceID(), out utcCreateTime))
            {
                return utcCreateTime;
            }
            return null;
        }
    }

    /// <summary>
    /// Fields are readonly and set only in the constructor, so a received event cannot be altered
    /// by its handlers.
    /// </summary>
    public class VRMeetingMultiplayerChange3DModelDisplayGroupEvent
    {
        public readonly string senderPlayerId;
        public readonly long modelId;
        public readonly string displayGroup;

        public VRMeetingMultiplayerChange3DModelDisplayGroupEvent(string senderPlayerId, long modelId, string displayGroup)
        {
            this.senderPlayerId = senderPlayerId;
            this.modelId = modelId;
            this.displayGroup = displayGroup;
        }
    }

    /// <summary>
    /// Carries the whole room display-group string, which receivers store as the room's new value.
    /// </summary>
    public class VRMeetingMultiplayerChangeRoomDisplayGroupEvent
    {
        public readonly string senderPlayerId;
        public readonly string displayGroup;

        public VRMeetingMultiplayerChangeRoomDisplayGroupEvent(string senderPlayerId, string displayGroup)
        {
            this.senderPlayerId = senderPlayerId;
            this.displayGroup = displayGroup;
        }
    }

    public class VRMeetingMultiplayerChangeWindowDisplayGroupEvent
    {
        public readonly string senderPlayerId;
        public readonly string windowGuid;
        public readonly string displayGroup;

        public VRMeetingMultiplayerChangeWindowDisplayGroupEvent(string senderPlayerId, string windowGuid, string displayGroup)
        {
            this.senderPlayerId = senderPlayerId;
            this.windowGuid = windowGuid;
            this.displayGroup = displayGroup;
        }
    }
}
