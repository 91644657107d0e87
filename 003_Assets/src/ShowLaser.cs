/*
 * Publishes menu focus and leave-focus events keyed by laserName when the object is enabled and
 * disabled.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting;

public class ShowLaser : MonoBehaviour
{
    [SerializeField] private string laserName;

    private void Start()
    {
        // An empty name falls back to the object's name; Unity runs Start after the first
        // OnEnable, so this happens after that first event.
        if (string.IsNullOrEmpty(laserName))
        {
            laserName = gameObject.name;
        }
    }

    private void OnEnable()
    {
        EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuFocusEvent(laserName));
    }

    private void OnDisable()
    {
        EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuLeaveFocusEvent(laserName));
    }
}
