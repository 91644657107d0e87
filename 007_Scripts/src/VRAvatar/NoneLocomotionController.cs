namespace VRAvatar
{
    /// <summary>
    /// No stepping: the body is driven by trackers (full body tracking)
    /// </summary>
    public class NoneLocomotionController : BaseLocomotionController
    {
        /// <summary>
        /// All three steps are empty because trackers drive the body, so there is nothing to step.
        /// </summary>
        public override void Initialize() { }
        public override void UpdateController() { }
        public override void Deinitialize() { }
    }
}
