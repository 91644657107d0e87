#region Namespaces

    using UnityEngine;
#endregion // Namespaces

namespace VRMeeting.Events.SurvivalGuide
{
    #region Classes
    public class SurvivalGuidePanelAppearEvent : MonoBehaviour
    {
        #region Constructors
        public SurvivalGuidePanelAppearEvent()
        {
        }
        #endregion Constructors
    }
    #endregion Classes
}
