/*
 * Contract for starting and stopping a package helper listener.
 */
namespace VRMeeting
{
    public interface IPackageHelperProcess
    {
        void StartListener();

        void StopListener();
    }
}
