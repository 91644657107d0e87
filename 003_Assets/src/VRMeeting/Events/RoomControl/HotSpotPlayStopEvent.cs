/*
 * Carries a single play-or-stop flag; the only constructor always sets toPlay from its argument,
 * so true and false are both explicit.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.RoomControl
{
    #region Classes

    public class HotSpotPlayStopEvent
    {
        #region Members

        /* Field */
        public readonly bool toPlay = false;

        #endregion

        #region Methods

        public HotSpotPlayStopEvent(bool toPlay)
        {
            this.toPlay = toPlay;
        }

        #endregion
    }

    #endregion
}
