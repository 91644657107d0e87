using System;

namespace VRMeeting.Events.QuitRoomOrMeeting
{
    /// <summary>
    /// Saved state of a first time tutorial card: whether it still shows.
    /// </summary>
    [Serializable]
    public class FirstTimeTutorialCard
    {
        public string cardId;
        /// <summary>
        /// Defaults to true, so a card with no saved state still shows.
        /// </summary>
        public bool enable = true;
    }
}
