/*
 * Holds no data; its empty constructor only creates the instance, so the type itself is the whole
 * message.
 */
#region Namespaces

    using UnityEngine;
#endregion // Namespaces

namespace VRMeeting.Events.SurvivalGuide
{
    #region Classes
    public class SurvivalGuidePanelAppearEvent
    {
        #region Constructors
        public SurvivalGuidePanelAppearEvent()
        {
        }
        #endregion Constructors
    }
    #endregion Classes
}
