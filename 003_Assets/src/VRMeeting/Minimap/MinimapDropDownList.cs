/*
 * Builds and tracks the floor items of the minimap drop-down. Each item is cloned from a template,
 * given its floor index and shared references, and stored by floor index. Floor indices are keys,
 * so selection and check-mark resets address items through that dictionary. ClearAllOptions
 * destroys the clones but leaves the template in place.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace VRMeeting.Minimap
{
    public class MinimapDropDownList : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI selectedText;
        [SerializeField]
        private GameObject dropDownItemObjTemplate;

        private Dictionary<int, MinimapDropDownItem> dropDownItemDict;
        private BusinessMinimapMenuController mapMenuController;

        /// <summary>
        /// The clone is placed under the template's parent with the same local transform and then
        /// activated. The item whose index equals currentSelectedFloorIndex starts with its check
        /// mark shown.
        /// </summary>
        public void AddDropDownItemObject(string itemContent, int floorIndex, int currentSelectedFloorIndex, BusinessMinimapMenuController controller)
        {
            GameObject dropDownItemObj = Instantiate(dropDownItemObjTemplate);
            dropDownItemObj.transform.SetParent(dropDownItemObjTemplate.transform.parent);
            dropDownItemObj.transform.localPosition = dropDownItemObjTemplate.transform.localPosition;
            dropDownItemObj.transform.localRotation = dropDownItemObjTemplate.transform.localRotation;
            dropDownItemObj.transform.localScale = dropDownItemObjTemplate.transform.localScale;
            dropDownItemObj.SetActive(true);

            // Set value to drop down item
            MinimapDropDownItem item = dropDownItemObj.GetComponent<MinimapDropDownItem>();
            if (item != null)
            {
                item.SetDropDownList(this);
                item.SetMapMenuController(controller);
                item.SetItemText(itemContent);
                item.SetFloorIndex(floorIndex);
                item.SetSelectedTextField(selectedText);
                item.InitializeCallback();

                if (currentSelectedFloorIndex == floorIndex)
                {
                    item.ShowHideCheckIcon(true);
                }
            }

            // The dictionary is created on first use. Until an item is added,
            // HideCheckIconForAllItems and SelectOnFloorDropDownItem have no dictionary to work
            // on.
            if (dropDownItemDict == null)
            {
                dropDownItemDict = new Dictionary<int, MinimapDropDownItem>();
            }
            // Dictionary.Add throws if the floor index is already present, so each index can be
            // added only once between clears.
            dropDownItemDict.Add(floorIndex, item);
        }

        public void HideCheckIconForAllItems()
        {
            foreach (KeyValuePair<int, MinimapDropDownItem> keyValue in dropDownItemDict)
            {
                keyValue.Value.ShowHideCheckIcon(false);
            }
        }

        /// <summary>
        /// Acts like a press on that item: it notifies the controller, moves the check mark and
        /// updates the label. An index that was never added throws KeyNotFoundException.
        /// </summary>
        public void SelectOnFloorDropDownItem(int floorIndex)
        {
            dropDownItemDict[floorIndex].OnClicked();
        }

        public void ClearAllOptions()
        {
            if (dropDownItemDict == null)
            {
                return;
            }

            foreach (KeyValuePair<int, MinimapDropDownItem> keyValue in dropDownItemDict)
            {
                // Destroy takes effect at the end of the frame, but the dictionary is emptied
                // right away, so indices can be added again at once.
                Destroy(keyValue.Value.gameObject);
            }

            dropDownItemDict.Clear();
        }
    }
}
