using System;
using UnityEngine;

namespace VRMeeting
{
    // Legal agreement dialogue of the business app: the agree or disagree button answers IAgreeCallback.
    public class OmniLegalDialogueController : MonoBehaviour
    {
        public Action<bool> IAgreeCallback;

        public void OnAgreeButtonClicked()
        {
            Debug.Log("[OmniLegalDialogueController::OnAgreeButtonClicked]");
            // With no callback assigned, a click is only logged. Agree answers true and disagree
            // answers false.
            IAgreeCallback?.Invoke(true);
        }

        public void OnDisagreeButtonClicked()
        {
            Debug.Log("[OmniLegalDialogueController::OnDisagreeButtonClicked]");
            IAgreeCallback?.Invoke(false);
        }
    }
}
