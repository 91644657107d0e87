/*
 * Pairs a numeric time value with a description string.
 */
using TMPro;
using UnityEngine;

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbDynamicSessionReminderTimeAndStrData
    {
        public long time;
        public string desc;
    }
}
