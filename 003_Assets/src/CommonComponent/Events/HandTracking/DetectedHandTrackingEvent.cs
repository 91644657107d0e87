namespace CommonComponent.Events.HandTracking
{
    /// <summary> Tracked hands were found (or lost). </summary>
    public class DetectedHandTrackingEvent
    {
        /// <summary>
        /// False means tracked hands were lost.
        /// </summary>
        public readonly bool isDetected;

        public DetectedHandTrackingEvent(bool isDetected)
        {
            this.isDetected = isDetected;
        }
    }
}
