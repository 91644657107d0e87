using UnityEngine;

/// <summary>
/// An instance of this event is used when you want to ask the big screen to transit to a certain state from its state management framework.
/// </summary>
public class BigScreenStateChangeEvent
{
    /// <summary>
    /// Set once in the constructor, so an event always asks for the same state.
    /// </summary>
    public readonly int stateToTransit;
    public BigScreenStateChangeEvent(int stateToTransit)
    {
        this.stateToTransit = stateToTransit;
    }
}
