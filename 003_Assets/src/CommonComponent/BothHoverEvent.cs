using System;
using UnityEngine.Events;

namespace CommonComponent
{
    /// <summary> Both hands' controllers hover on the object. </summary>
    [Serializable]
    public class BothHoverEvent : UnityEvent<InputInfo>
    {
    }
}
