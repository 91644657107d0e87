/*
 * Empty model for the global settings menu, with no state or behavior.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    public class PDSGlobalSettingsMenuModel
    {
        public PDSGlobalSettingsMenuModel()
        {
        }

        ~PDSGlobalSettingsMenuModel()
        {
        }
    }
}
