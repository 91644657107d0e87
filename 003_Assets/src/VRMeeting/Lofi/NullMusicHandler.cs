/*
 * Music handler that adds nothing to the IMusicHandler base.
 */
namespace VRMeeting.Lofi
{
    using UnityEngine;
    using UnityEngine.UI;

    public class NullMusicHandler : IMusicHandler
    {
    }
}
