/*
 * Immutable message carrying one flag, isOpen, copied from the constructor argument.
 */
using UnityEngine;


namespace VRMeeting.Tutorial.Event
{
    public class SettingPanelOpenCloseEvent
    {
        public readonly bool isOpen;

        public SettingPanelOpenCloseEvent(bool bOpen)
        {
            isOpen = bOpen;
        }
    }
}
