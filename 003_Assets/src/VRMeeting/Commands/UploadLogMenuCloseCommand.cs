using CommonComponent;
using UnityEngine.Events;

namespace VRMeeting.Commands
{
    /// <summary> Closes the upload log menu. </summary>
    public class UploadLogMenuCloseCommand : Command
    {
        public UnityAction CloseCommandCallback;

        /// <summary>
        /// Closes on press down. The release does nothing.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            CloseCommandCallback?.Invoke();
        }
    }
}
