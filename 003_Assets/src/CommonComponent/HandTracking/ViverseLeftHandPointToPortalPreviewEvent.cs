namespace CommonComponent.HandTracking
{
    /// <summary> The left hand starts or stops pointing at a portal preview. </summary>
    public class ViverseLeftHandPointToPortalPreviewEvent
    {
        /// <summary>
        /// True when pointing starts, false when it stops.
        /// </summary>
        public readonly bool isPoint;

        public ViverseLeftHandPointToPortalPreviewEvent(bool isPoint)
        {
            this.isPoint = isPoint;
        }
    }
}
