/*
 * Placeholder teleporter state whose enter, exit and update hooks do nothing, so while it is
 * active no teleport work runs from this state; it only caches its Teleporter in Awake.
 */
using CommonComponent;
using VRMeeting.Events.TeleportEvents;
using UnityEngine;

namespace VRMeeting.Teleport.States
{
    [RequireComponent(typeof(Teleporter))]
    public class TeleporterDisabledState : IState
    {
        Teleporter teleporter;

        void Awake()
        {
            teleporter = GetComponent<Teleporter>();
        }

        public override void EnterState()
        {

        }

        public override void ExitState()
        {

        }

        public override void UpdateState()
        {

        }
    }
}
