using System;
using UnityEngine.Events;

namespace CommonComponent
{
    /// <summary> The buttons of both hands are pressed down, held or let go. </summary>
    [Serializable]
    public class ButtonBothPressEvent : UnityEvent
    {
    }
}
