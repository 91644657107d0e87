/*
 * Writes the user's name into the tag label, and does nothing when no label is assigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Apis;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.AssembleGroup.UI
{
    public class AssembleGroupTagItemView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI nameText;

        public void SetUserName(string name)
        {
            if (nameText != null)
            {
                nameText.text = name;
            }
        }
    }
}
