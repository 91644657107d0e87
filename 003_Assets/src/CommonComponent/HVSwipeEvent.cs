using System;
using UnityEngine.Events;

namespace CommonComponent
{
    /// <summary> A horizontal or vertical swipe on the touchpad (hand, delta x, delta y). </summary>
    [Serializable]
    public class HVSwipeEvent : UnityEvent<Hand, float, float>
    {
    }
}
