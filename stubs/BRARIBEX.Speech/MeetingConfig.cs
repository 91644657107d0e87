// Stand-in for BRARIBEX.Speech.MeetingConfig, the settings of a transcribed meeting.
using System.Collections.Generic;

namespace BRARIBEX.Speech
{
    public class MeetingConfig
    {
        public int timezoneOffset;
        public List<string> userList = new List<string>();
        public string reportLanguage;
        public string meetingLanguage;
    }
}
