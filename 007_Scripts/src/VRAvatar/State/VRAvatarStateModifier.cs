using UnityEngine;

namespace VRAvatar.State
{
    /// <summary>
    /// Puts a remote avatar in the pose state its owner reported (sit, stand, idle ...) once the pose modifier runs
    /// </summary>
    public class VRAvatarStateModifier : MonoBehaviour
    {
        /// <summary>
        /// Null means no change is pending. The public getter shows that as Unknown.
        /// </summary>
        private AvatarPoseState? stateToChange;

        public VRAvatarController AvatarController { get; set; }
        public VRAvatarPoseModifier PoseModifier { get; set; }

        public AvatarPoseState StateToChange
        {
            get { return stateToChange ?? AvatarPoseState.Unknown; }
            set { stateToChange = value; }
        }

        private void Update()
        {
            if (stateToChange == null || PoseModifier == null)
            {
                return;
            }
            AvatarPoseState target = stateToChange.Value;
            // Unknown and Size are not real states, so a request for either is dropped.
            if (target == AvatarPoseState.Unknown || target == AvatarPoseState.Size)
            {
                stateToChange = null;
                return;
            }
            int curStateId = PoseModifier.GetCurStateId();
            if (curStateId < 0)
            {
                // the pose modifier is not initialized yet
                return;
            }
            // If the avatar is already in the target state, it is not exited and re-entered.
            if (curStateId != (int)target)
            {
                PoseModifier.SetState(target);
            }
            // Cleared only after the request is applied. A request made before initialization
            // waits for the pose modifier.
            stateToChange = null;
        }
    }
}
