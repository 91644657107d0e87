using System;
using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary> Spawns emojis while the button is held: start on press down, stop on press up. </summary>
    public class SpawnEmojiCommand : Command
    {
        public event Action<Hand> StartSpawningEmojiCallback;
        public event Action<Hand> StopSpawningEmojiCallback;

        /// <summary>
        /// Start and stop both carry the hand, so each hand's spawning can be stopped by its own
        /// release.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            StartSpawningEmojiCallback?.Invoke(handId);
        }

        public override void ExecutePressUp(Hand handId)
        {
            StopSpawningEmojiCallback?.Invoke(handId);
        }
    }
}
