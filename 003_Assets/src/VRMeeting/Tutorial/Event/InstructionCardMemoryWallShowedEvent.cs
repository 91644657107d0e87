/*
 * Immutable message carrying one flag, bShow, fixed once by the constructor.
 */
using UnityEngine;


namespace VRMeeting.Tutorial.Event
{
    public class InstructionCardMemoryWallShowedEvent
    {
        public readonly bool bShow;

        public InstructionCardMemoryWallShowedEvent(bool bShow)
        {
            this.bShow = bShow;
        }
    }
}
