using System;

namespace VRMeeting.Emoji
{
    /// <summary>
    /// All emoji.
    /// </summary>
    public enum EmojiSpawnLocation
    {
        /// <summary>
        /// Max counts the locations before it, one here. Keep it last.
        /// </summary>
        Head = default(int),
        Max
    }

    /// <summary>
    /// All Emoji Type.
    /// </summary>
    public enum EmojiType
    {
        None = -1,
        Happy,
        ThumbsDown,
        Laughing,
        Shocked,
        Heart,
        Skeptical,
        Cool,
        ThumbsUp,
        /// <summary>
        /// Sad is nine and Clap twelve, so eight, ten and eleven name no emoji.
        /// </summary>
        Sad = 9,
        Clap = 12
    }

    /// <summary>
    /// Viewer emoji enum is for UI display.
    /// </summary>
    [Serializable]
    public enum ViewerEmojiEnum
    {
        /// <summary>
        /// Each member is one bit, so several can be combined with bitwise or.
        /// </summary>
        None = 0,
        Happy = 1 << 0,
        ThumbsDown = 1 << 1,
        Laughing = 1 << 2,
        Shocked = 1 << 3,
        Heart = 1 << 4,
        Skeptical = 1 << 5,
        Cool = 1 << 6,
        ThumbsUp = 1 << 7,
        Sad = 1 << 8,
        Clap = 1 << 9
    }
}
