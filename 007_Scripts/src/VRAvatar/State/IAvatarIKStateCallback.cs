namespace VRAvatar.State
{
    /// <summary>
    /// Drives the hand IK of an emoji state (e.g. clapping): targets and weights while the state runs
    /// </summary>
    public interface IAvatarIKStateCallback
    {
        void OnEnterState(IAvatarIKState ikState);
        void OnUpdateState(IAvatarIKState ikState);
        /// <summary>
        /// Runs before the state forgets the callback. This is the last chance to reset targets and
        /// weights.
        /// </summary>
        void OnExitState(IAvatarIKState ikState);
    }
}
