/*
 * Base for the drop-down menus. It holds the menu object, the label showing the current choice, an
 * entry template, the parent for spawned entries and the list of spawned entries. Subclasses fill
 * that list in GenerateListItems. The base can relabel the menu, destroy every entry, close the
 * menu and pass one click callback to each entry.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbDropDownItemListController : MonoBehaviour
    {
        [SerializeField]
        protected GameObject dropDownMenuGo;
        [SerializeField]
        protected TextMeshProUGUI selectedItemText;
        [SerializeField]
        protected VfbDropDownItemView dropDownItemTemplete;
        [SerializeField]
        protected GameObject dropDownItemsRoot;

        protected bool canClick = false;
        public bool CanClick
        {
            get { return canClick; }
            set { canClick = value; }
        }

        /// <summary>
        /// Filled by subclasses. ClearDropDownList destroys each entry's GameObject and empties the
        /// list.
        /// </summary>
        protected List<VfbDropDownItemView> dropDownListItems = new List<VfbDropDownItemView>();

        public void OnDropDownListClick()
        {
        }

        public virtual void GenerateListItems()
        { }

        public virtual void ClearDropDownList()
        {
            Debug.Log("[VfbDropDownItemListController][ClearDropDownList][Enter]");
            for (int i = 0; i < dropDownListItems.Count; i++)
            {
                Destroy(dropDownListItems[i].gameObject);
            }
            dropDownListItems.Clear();
            Debug.Log("[VfbDropDownItemListController][ClearDropDownList][Leave]");
        }

        public virtual void SetText(string inText)
        {
            Debug.Log($"[VfbDropDownItemListController][SetText] inText : {inText}");
            selectedItemText.text = inText;
        }

        /// <summary>
        /// ClearDropDownList runs first, so after closing, a reopen needs GenerateListItems and
        /// fresh click callbacks.
        /// </summary>
        public virtual void CloseDropDownMenu()
        {
            Debug.Log("[VfbDropDownItemListController][CloseDropDownMenu][Enter]");
            ClearDropDownList();
            if (dropDownMenuGo.gameObject.activeSelf)
            {
                dropDownMenuGo.gameObject.SetActive(false);
            }
            Debug.Log("[VfbDropDownItemListController][CloseDropDownMenu][Leave]");
        }

        /// <summary>
        /// Null entries are skipped, and entries generated after this call do not receive the
        /// callback.
        /// </summary>
        public virtual void RegisterDropDownItemsClickCb(CallbackDefs.ObjDelegate inCb)
        {
            Debug.Log($"[VfbDropDownItemListController][RegisterDropDownItemsClickCb][Enter] count of dropDownListItems : {dropDownListItems.Count}");
            for (int i = 0; i < dropDownListItems.Count; i++)
            {
                if(null != dropDownListItems[i])
                {
                    dropDownListItems[i].RegisterClickCb(inCb);
                }
            }
            Debug.Log("[VfbDropDownItemListController][RegisterDropDownItemsClickCb][Leave]");
        }
    }
}
