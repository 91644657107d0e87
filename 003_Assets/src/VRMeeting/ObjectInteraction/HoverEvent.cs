using CommonComponent;
using System;
using UnityEngine.Events;

namespace VRMeeting.ObjectInteraction
{
    /// <summary>
    /// Concrete serializable subclass so this two-argument event can be wired in the Inspector.
    /// </summary>
    [Serializable]
    public class HoverEvent : UnityEvent<Hand, InputInfo>
    {
    }
}
