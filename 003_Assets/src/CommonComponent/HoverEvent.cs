using System;
using UnityEngine.Events;

namespace CommonComponent
{
    /// <summary> A hand's controller hovers in, stays on or goes out of the object. </summary>
    [Serializable]
    public class HoverEvent : UnityEvent<Hand, InputInfo>
    {
    }
}
