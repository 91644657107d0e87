/*
 * State component for the big screen whose enter, exit and update hooks are all empty, so entering
 * it runs no code.
 */
using UnityEngine;

namespace VRMeeting.BigScreenState
{
    public class BigScreenIMSharingState : CommonComponent.IState
    {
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
