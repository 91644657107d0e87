/*
 * Fills a user row's name and email labels. Each setter skips its write when that label is not
 * assigned.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Apis;

namespace VRMeeting.AssembleGroup.UI
{
    public class AssembleGroupUserItemView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI nameText;

        [SerializeField] private TextMeshProUGUI emailText;

        public void SetUserName(string name)
        {
            if (nameText != null)
            {
                nameText.text = name;
            }
        }

        public void SetUserEmail(string email)
        {
            if (emailText != null)
            {
                emailText.text = email;
            }
        }
    }
}
