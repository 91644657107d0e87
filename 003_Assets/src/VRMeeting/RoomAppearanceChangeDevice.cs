/*
 * Keeps a room appearance value in the 0 to 1 range, driven by which monitors are open, and
 * exposes that value and its state for other code to read. The first monitor that starts opening
 * turns the appearance on, and closing the last open monitor turns it off. Each switch raises a
 * ChangeRoomAppearanceEvent, which this component also listens to. It answers by stepping the
 * value toward 1 or 0 once per frame, or by setting it at once. isOn guards the switches so
 * repeated on or off calls raise no duplicate events.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events;

namespace VRMeeting
{
    public class RoomAppearanceChangeDevice : MonoBehaviour
    {
        public enum RoomAppearanceState
        {
            Original,
            Modified
        }

        private static RoomAppearanceChangeDevice roomAppearanceDevice;
        /// <summary>
        /// Finds an instance lazily with FindObjectOfType when the cache is null or the cached
        /// object was destroyed. Returns null if none is loaded.
        /// </summary>
        public static RoomAppearanceChangeDevice instance
        {
            get
            {
                if (!roomAppearanceDevice)
                {
                    roomAppearanceDevice = FindObjectOfType(typeof(RoomAppearanceChangeDevice)) as RoomAppearanceChangeDevice;                 
                }

                return roomAppearanceDevice;
            }
        }

        /// <summary>
        /// The value set in the inspector fixes the starting value and isOn in Awake; afterwards
        /// TurnOnAppearance and TurnOffAppearance keep it in step with isOn.
        /// </summary>
        [SerializeField]
        private RoomAppearanceState currentRoomAppearanceState;
        public RoomAppearanceState CurrentRoomAppearanceState
        {
            get
            {
                return currentRoomAppearanceState;
            }
        }
        [SerializeField]
        private float currentRoomAppearanceValue = 0;
        public float CurrentRoomAppearanceValue
        {
            get
            {
                return currentRoomAppearanceValue;
            }
        }
        /// <summary>
        /// Amount added or subtracted each frame. At 0.01 a full transition takes about a hundred
        /// frames.
        /// </summary>
        [SerializeField]
        private float roomValueChangeStep = 0.01f;
        public float RoomValueChangeStep
        {
            get
            {
                return roomValueChangeStep;
            }
        }

        /// <summary>
        /// Used as a set of monitor GameObjects; the stored value is always 1 and only the keys are
        /// read.
        /// </summary>
        private Dictionary<GameObject, int> openedBigScreens = new Dictionary<GameObject, int>();
        private IEnumerator valueChangeCoroutine;

        private bool isOn;

        /// <summary>
        /// Matches value and isOn to the serialized state. Original leaves isOn false, so the first
        /// TurnOnAppearance raises an event.
        /// </summary>
        private void Awake()
        {
            switch (currentRoomAppearanceState)
            {
                case RoomAppearanceState.Original:
                    {
                        currentRoomAppearanceValue = 0f;
                    }
                    break;
                case RoomAppearanceState.Modified:
                    {
                        currentRoomAppearanceValue = 1f;
                        isOn = true;
                    }
                    break;
            }
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<MonitorOpenStartEvent>(OnMonitorOpenStart);
            EventBus.StartListeningEvent<MonitorCloseStartEvent>(OnMonitorCloseStart);

            // This component handles the events it raises itself, as well as any raised elsewhere.
            EventBus.StartListeningEvent<ChangeRoomAppearanceEvent>(ChangeAppearance);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<MonitorOpenStartEvent>(OnMonitorOpenStart);
            EventBus.StopListeningEvent<MonitorCloseStartEvent>(OnMonitorCloseStart);

            EventBus.StopListeningEvent<ChangeRoomAppearanceEvent>(ChangeAppearance);
        }

        /// <summary>
        /// A monitor already in the set is ignored. Only the open that takes the count from 0 to 1
        /// turns the appearance on.
        /// </summary>
        private void OnMonitorOpenStart(MonitorOpenStartEvent theEvent)
        {
            Debug.Log("[RoomAppearanceChangeDevice::OnMonitorOpenStart] Monitor: " + theEvent.monitor.name);
            if (openedBigScreens.ContainsKey(theEvent.monitor))
            {
                Debug.Log("[RoomAppearanceChangeDevice::OnMonitorOpenStart] Redundant monitor. Ignore: " + theEvent.monitor.name);
                return;
            }

            openedBigScreens.Add(theEvent.monitor, 1);

            if (openedBigScreens.Count > 1)
            {
                Debug.Log("[RoomAppearanceChangeDevice::OnMonitorOpenStart] Other monitor is opened, no need to turn on appearance.");
                return;
            }

            TurnOnAppearance();
        }

        /// <summary>
        /// Closing an unknown monitor is ignored, and the appearance turns off only when the last
        /// open monitor is removed.
        /// </summary>
        private void OnMonitorCloseStart(MonitorCloseStartEvent theEvent)
        {
            Debug.Log("[RoomAppearanceChangeDevice::OnMonitorCloseStart] Monitor: " + theEvent.monitor.name);
            if (!openedBigScreens.ContainsKey(theEvent.monitor))
            {
                Debug.Log("[RoomAppearanceChangeDevice::OnMonitorCloseStart] There is no such a monitor opened. Ignore: " + theEvent.monitor.name);
                return;
            }

            openedBigScreens.Remove(theEvent.monitor);

            if (openedBigScreens.Count > 0)
            {
                Debug.Log("[RoomAppearanceChangeDevice::OnMonitorCloseStart] Other monitor is opened, no need to turn off appearance.");
                return;
            }

            TurnOffAppearance();
        }

        /// <summary>
        /// Does nothing when already on. Passing true for changeInstantly makes the listener jump
        /// straight to 1 instead of animating.
        /// </summary>
        public void TurnOnAppearance(bool changeInstantly = false)
        {
            Debug.Log("[RoomAppearanceChangeDevice::TurnOnAppearance] " + changeInstantly);
            if (!isOn)
            {
                EventBus.TriggerEvent(new ChangeRoomAppearanceEvent(ChangeRoomAppearanceEvent.ChangeDirection.ForwardDirection, this, changeInstantly));
                isOn = true;
                currentRoomAppearanceState = RoomAppearanceState.Modified;
            }
        }

        /// <summary>
        /// Does nothing when already off. Passing true for changeInstantly makes the value drop
        /// straight to 0.
        /// </summary>
        public void TurnOffAppearance(bool changeInstantly = false)
        {
            Debug.Log("[RoomAppearanceChangeDevice::TurnOffAppearance]" + changeInstantly);
            if (isOn)
            {
                EventBus.TriggerEvent(new ChangeRoomAppearanceEvent(ChangeRoomAppearanceEvent.ChangeDirection.BackwardDirection, this, changeInstantly));
                isOn = false;
                currentRoomAppearanceState = RoomAppearanceState.Original;
            }
        }

        private void ChangeAppearance(ChangeRoomAppearanceEvent theEvent)
        {
            switch (theEvent.changeDirection)
            {
                case ChangeRoomAppearanceEvent.ChangeDirection.ForwardDirection:
                    ChangeValue(true, theEvent.changeInstantly);
                    break;
                case ChangeRoomAppearanceEvent.ChangeDirection.BackwardDirection:
                    ChangeValue(false, theEvent.changeInstantly);
                    break;
            }
        }

        /// <summary>
        /// Any running transition is stopped before the value is set or a new transition starts, so
        /// two coroutines never step the value at once.
        /// </summary>
        private void ChangeValue(bool forward, bool changeInstantly)
        {
            if (changeInstantly)
            {
                if (valueChangeCoroutine != null)
                {
                    StopCoroutine(valueChangeCoroutine);
                }
                currentRoomAppearanceValue = forward ? 1f : 0f;

                return;
            }

            if (valueChangeCoroutine != null)
            {
                StopCoroutine(valueChangeCoroutine);
            }
            valueChangeCoroutine = ChangeValueCoroutine(forward);
            StartCoroutine(valueChangeCoroutine);
        }

        /// <summary>
        /// Starts from the current value, so a reversal mid-transition continues from there. Each
        /// frame it yields, then steps. The loop overshoots and is clamped: from 0.995 a step of
        /// 0.01 gives 1.005, the loop exits, and the value is set to 1.
        /// </summary>
        private IEnumerator ChangeValueCoroutine(bool forward)
        {
            if (forward)
            {
                currentRoomAppearanceValue = currentRoomAppearanceValue;
                while (currentRoomAppearanceValue <= 1f)
                {
                    yield return null;
                    currentRoomAppearanceValue += roomValueChangeStep;
                }
                currentRoomAppearanceValue = 1f;
            }
            else
            {
                currentRoomAppearanceValue = currentRoomAppearanceValue;
                while (currentRoomAppearanceValue >= 0f)
                {
                    yield return null;
                    currentRoomAppearanceValue -= roomValueChangeStep;
                }
                currentRoomAppearanceValue = 0f;
            }
        }
    }
}
