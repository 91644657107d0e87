/*
 * Carries one float named degree, stored as given; the constructor does not clamp it to any
 * field-of-view range.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.ScreenCapture
{
    #region Classes

    public class ChangeScreenCaptureFovEvent
    {
        #region Members

        public readonly float degree;

        #endregion

        #region Constructors

        public ChangeScreenCaptureFovEvent(float degree)
        {
            this.degree = degree;
        }

        #endregion
    }

    #endregion
}
