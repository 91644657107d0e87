/*
 * Serializable UnityEvent types, so press and focus handlers can be assigned in the Inspector. The
 * three press events pass which Hand acted; the focus events carry no data.
 */
using CommonComponent;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.ObjectInteraction
{
    [Serializable]
    public class PressDownEvent : UnityEvent<Hand>
    {
    }

    [Serializable]
    public class PressEvent : UnityEvent<Hand>
    {
    }

    [Serializable]
    public class PressUpEvent : UnityEvent<Hand>
    {
    }

    [Serializable]
    public class EnterFocusEvent : UnityEvent
    {
    }

    [Serializable]
    public class LeaveFocusEvent : UnityEvent
    {
    }
}
