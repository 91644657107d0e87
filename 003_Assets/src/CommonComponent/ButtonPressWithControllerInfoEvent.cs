using System;
using UnityEngine.Events;

namespace CommonComponent
{
    /// <summary> A controller button of a hand is pressed on the object, with the controllers' state. </summary>
    [Serializable]
    public class ButtonPressWithControllerInfoEvent : UnityEvent<Hand, InputInfo>
    {
    }
}
