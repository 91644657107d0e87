using System;
using UnityEngine.Events;

namespace CommonComponent
{
    /// <summary> The buttons of both hands are pressed on the object, with the controllers' state. </summary>
    [Serializable]
    public class ButtonBothPressWithControllerInfoEvent : UnityEvent<InputInfo>
    {
    }
}
