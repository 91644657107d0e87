/*
 * Declares an empty MonoBehaviour, so attaching it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CommonComponent.HandTracking
{
    public class HandTouchAutoSwitch : MonoBehaviour
    {
    }
}
