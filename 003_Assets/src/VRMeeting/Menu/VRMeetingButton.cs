using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.Menu
{
    // The pressable part of a 3D menu button; raises OnPressedEvent when the user presses it.
    public class VRMeetingButton : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent onPressedEvent = new UnityEvent();

        public UnityEvent OnPressedEvent
        {
            get
            {
                // The event is recreated when null, so callers can always add listeners and Press
                // never hits a null event.
                if (null == onPressedEvent)
                {
                    onPressedEvent = new UnityEvent();
                }
                return onPressedEvent;
            }
        }

        public void Press()
        {
            OnPressedEvent.Invoke();
        }
    }
}
