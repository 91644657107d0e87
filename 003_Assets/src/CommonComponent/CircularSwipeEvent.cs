using System;
using UnityEngine.Events;

namespace CommonComponent
{
    /// <summary> A circular swipe on the touchpad (hand, delta angle). </summary>
    [Serializable]
    public class CircularSwipeEvent : UnityEvent<Hand, float>
    {
    }
}
