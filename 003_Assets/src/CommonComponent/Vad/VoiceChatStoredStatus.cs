namespace CommonComponent.Vad
{
    /// <summary> The voice chat state kept while the session is left for a while (e.g. the app paused). </summary>
    public class VoiceChatStoredStatus
    {
        /// <summary>
        /// Whether the local player was muted when the state was stored.
        /// </summary>
        public bool isLocalPlayerMute;
    }
}
