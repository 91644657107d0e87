/*
 * An idle state whose enter, exit and per-frame update hooks are all empty, so being in it does
 * nothing.
 */
using CommonComponent;
using UnityEngine;

namespace ModelInteraction
{
    public class GeneralIdleHandler : IState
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
