namespace CommonComponent.HandTracking
{
    /// <summary> The right hand starts or stops pointing at a portal preview. </summary>
    public class ViverseRightHandPointToPortalPreviewEvent
    {
        /// <summary>
        /// True when pointing starts, false when it stops.
        /// </summary>
        public readonly bool isPoint;

        public ViverseRightHandPointToPortalPreviewEvent(bool isPoint)
        {
            this.isPoint = isPoint;
        }
    }
}
