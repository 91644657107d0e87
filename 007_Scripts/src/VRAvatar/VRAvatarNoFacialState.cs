using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// 無表情狀態: neutral face; after a random wait (and not speaking) a random expression starts
    /// </summary>
    public class VRAvatarNoFacialState : VRAvatarFacialBaseState
    {
        private float waitTime;
        private float enterTime;

        public VRAvatarNoFacialState(VRAvatarRandomFacialController facialController, int stateIndex) : base(facialController, stateIndex)
        {
        }

        public override void EnterState()
        {
            enterTime = Time.time;
            // The float Range includes both ends, so the face stays neutral for 3 to 8 seconds.
            waitTime = Random.Range(3.0f, 8.0f);
        }

        public override void ExitState()
        {
            // Nothing to do.
        }

        public override void UpdateState()
        {
            if (facialController.IsSpeaking)
            {
                // Speaking restarts the wait, so an expression starts only after waitTime of
                // unbroken silence.
                enterTime = Time.time;
                return;
            }
            if (Time.time - enterTime > waitTime)
            {
                GoToRandomFacialState();
            }
        }
    }
}
