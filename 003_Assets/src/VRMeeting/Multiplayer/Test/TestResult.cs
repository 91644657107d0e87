/*
 * Three-way outcome of a multiplayer test: Fail is 0, Pass 1, Unknown 2.
 */
namespace VRMeeting.Multiplayer.Test
{
    public enum TestResult
    {
        Fail,
        Pass,
        Unknown
    }
}
