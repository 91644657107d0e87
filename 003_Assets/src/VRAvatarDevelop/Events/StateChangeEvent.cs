/*
 * Holds an integer state to transit to, set once by the constructor and read-only afterwards.
 */
using UnityEngine;
using VRAvatar;

namespace VRAvatarDevelop.Events
{
    public class StateChangeEvent
    {
        public readonly int stateToTransit;

        public StateChangeEvent(int stateToTransit)
        {
            this.stateToTransit = stateToTransit;
        }
    }
}
