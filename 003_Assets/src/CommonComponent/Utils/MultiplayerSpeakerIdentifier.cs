using UnityEngine;

namespace CommonComponent.Utils
{
    /// <summary> Marks what a speaker (audio object of another player) is for, e.g. the voice chat. </summary>
    public class MultiplayerSpeakerIdentifier : MonoBehaviour
    {
        public enum SpeakerIdentifier
        {
            /// <summary>
            /// None is 0, so a new component marks nothing until it is set in the inspector or
            /// through Speaker.
            /// </summary>
            None = 0,
            VoiceChat,
        }

        [SerializeField] SpeakerIdentifier speaker = SpeakerIdentifier.None;

        public SpeakerIdentifier Speaker
        {
            get => speaker;
            set => speaker = value;
        }
    }
}
