/*
 * Represents one floor entry in the minimap drop-down. MinimapDropDownList sets each field through
 * the setters and then calls InitializeCallback. A press-up on the button runs OnClicked.
 * OnClicked tells the menu controller which floor index was chosen, moves the check mark to this
 * item and copies its text into the list's shared selected label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Minimap
{
    public class MinimapDropDownItem : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI itemText;
        [SerializeField]
        private GameObject checkIconObj;
        [SerializeField]
        private InteractButton interactButton;

        private int floorIndex;

        private MinimapDropDownList dropDownList;
        private BusinessMinimapMenuController mapMenuController;
        private TextMeshProUGUI selectedText;

        public void SetDropDownList(MinimapDropDownList dropDownList)
        {
            this.dropDownList = dropDownList;
        }

        public void SetMapMenuController(BusinessMinimapMenuController controller)
        {
            mapMenuController = controller;
        }

        public void SetItemText(string text)
        {
            itemText.text = text;
        }

        public void SetFloorIndex(int floorIndex)
        {
            this.floorIndex = floorIndex;
        }

        public void SetSelectedTextField(TextMeshProUGUI selectedText)
        {
            this.selectedText = selectedText;
        }

        /// <summary>
        /// Calls SetActive only when the state actually changes.
        /// </summary>
        public void ShowHideCheckIcon(bool show)
        {
            if (checkIconObj.activeSelf != show)
            {
                checkIconObj.SetActive(show);
            }
        }

        public void InitializeCallback()
        {
            interactButton.OnPressedUpEvent.AddListener(OnClicked);
        }

        public void AddAdditionalCallback(UnityAction callback)
        {
            // Stacks another listener on the same press-up event. Listeners run in the order they
            // were added.
            interactButton.OnPressedUpEvent.AddListener(callback);
        }

        public void OnClicked()
        {
            mapMenuController.OnFloorButtonClicked(floorIndex);
            // All check marks are cleared first so that only this item remains checked.
            dropDownList.HideCheckIconForAllItems();
            ShowHideCheckIcon(true);
            selectedText.text = itemText.text;
        }
    }
}
