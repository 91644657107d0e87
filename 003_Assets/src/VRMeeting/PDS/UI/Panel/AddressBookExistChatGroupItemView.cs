/*
 * Displays one existing-chat-group row: a TextMeshPro name label and a radio button made of two
 * objects, one shown for on and one for off; unassigned serialized references are skipped.
 */
namespace VRMeeting.PDS.UI.Panel
{
    using TMPro;
    using UnityEngine;
    public class AddressBookExistChatGroupItemView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI chatNameText;

        [SerializeField]
        private GameObject selectButton;

        [SerializeField]
        private GameObject radioButtonOn;

        [SerializeField]
        private GameObject radioButtonOff;

        public void ChangeExistChatGroupItemLanguage()
        {

        }

        public void setExistChatGroupName(string name)
        {
            SetText(chatNameText, name);
        }

        /// <summary>
        /// The on and off objects are set to opposite states, so exactly one of them is active when
        /// both are assigned.
        /// </summary>
        public void setRadionButton(bool enable)
        {
            SetGameObjectActive(radioButtonOn, enable);
            SetGameObjectActive(radioButtonOff, !enable);
            
        }

        private void SetText(TextMeshProUGUI theText, string value)
        {
            if (theText != null)
            {
                theText.SetText(value, true);
            }
        }

        protected void SetGameObjectActive(GameObject obj, bool value)
        { 
            // Calls SetActive only when the state actually changes.
            if (obj != null && obj.activeSelf != value)
            {
                    obj.SetActive(value);
            } 
        }
    }
}
