using System;
using UnityEngine.Events;

namespace CommonComponent
{
    /// <summary> A controller button of a hand is pressed down, held or let go. </summary>
    [Serializable]
    public class ButtonPressEvent : UnityEvent<Hand>
    {
    }
}
