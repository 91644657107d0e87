/*
 * Declares the payload classes passed through EventBus for the calendar. The three tutorial light
 * events carry a single flag that says whether to show or hide their highlight.
 * RefreshCalendarEvent and SetCalendarTempScrollPositionEvent carry no data, so the event type
 * alone is the signal to listeners.
 */
using CommonComponent;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VRMeeting.UI;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.AltatroFrontMenu;
using VRMeeting.AltatroFrontMenu.UI.Scroll;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.Altatro.Calendar.UI;
using static UnityEngine.Networking.UnityWebRequest;
using VRMeeting.Altatro.Placard;
using VRMeeting.AltatroHomeUI;
using UnityEngine.Rendering;

namespace VRMeeting.Altatro.Calendar
{
    [System.Serializable]
    public class ShowTutorialSessionItemLightEvent
    {
        public readonly bool bShow;

        public ShowTutorialSessionItemLightEvent(bool show)
        {
            this.bShow = show;
        }
    }

    [System.Serializable]
    public class ShowTutorialJoinSessionLightEvent
    {
        public readonly bool bShow;

        public ShowTutorialJoinSessionLightEvent(bool show)
        {
            this.bShow = show;
        }
    }

    [System.Serializable]
    public class ShowTutorialCreateSessionLightEvent
    {
        public readonly bool bShow;

        public ShowTutorialCreateSessionLightEvent(bool show)
        {
            this.bShow = show;
        }
    }

    [System.Serializable]
    public class RefreshCalendarEvent
    {
    }

    /// <summary>
    /// Triggered by a background cell just before the agenda is hidden and the create-session panel
    /// opens.
    /// </summary>
    [System.Serializable]
    public class SetCalendarTempScrollPositionEvent
    {
    }

}
