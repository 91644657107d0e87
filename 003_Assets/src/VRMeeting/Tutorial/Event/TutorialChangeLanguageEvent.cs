/*
 * Carries no data; an instance signals only through its type.
 */
using UnityEngine;


namespace VRMeeting.Tutorial.Event
{
    public class TutorialChangeLanguageEvent
    {
        public TutorialChangeLanguageEvent()
        {
        }
    }
}
