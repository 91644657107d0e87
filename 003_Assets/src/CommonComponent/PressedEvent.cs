using System;
using UnityEngine.Events;

namespace CommonComponent
{
    /// <summary> The button is pressed (down or up). </summary>
    [Serializable]
    public class PressedEvent : UnityEvent
    {
    }
}
