namespace VRMeeting
{
    // Named state ids, to compare with VRMeetingStateManager.GetCurStateId().
    public static class StateId
    {
        // The user is in his own personal office.
        public const int SelfPersonalOfficeStory = (int)VRMeetingStateEnum.RTMPersonalOfficeState;
    }
}
