using System;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// The chat terms shown before the first use of the address book chat; the chat opens once the user agrees.
    /// </summary>
    public class AddressBookChatAgreementController : MonoBehaviour
    {
        public Action userAgreeChatCallback;

        /// <summary>
        /// Bound to the agree button. When no callback is assigned, the click is only logged.
        /// </summary>
        public void OnAgreeBtnClick()
        {
            Debug.Log("[AddressBookChatAgreementController][OnAgreeBtnClick]");
            if (null != userAgreeChatCallback)
            {
                userAgreeChatCallback();
            }
        }
    }
}
