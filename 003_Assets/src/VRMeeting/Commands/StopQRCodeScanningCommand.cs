using CommonComponent;
using UnityEngine.Events;

namespace VRMeeting.Commands
{
    /// <summary> Stops scanning a QR code. </summary>
    public class StopQRCodeScanningCommand : Command
    {
        public UnityAction StopQrCodeScanCallback;

        /// <summary>
        /// Acts on press down only. The release is not handled.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            StopQrCodeScanCallback?.Invoke();
        }
    }
}
