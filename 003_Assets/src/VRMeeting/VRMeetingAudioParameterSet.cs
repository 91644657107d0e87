/*
 * Audio parameter set choice; Set1, which is zero, is the only member.
 */
namespace VRMeeting
{
    public enum VRMeetingAudioParameterSet
    {
        Set1 = 0,
    }
}
