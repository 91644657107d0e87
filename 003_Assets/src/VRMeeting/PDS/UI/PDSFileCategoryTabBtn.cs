/*
 * A tab button bound to one category string: a click hides the slot's file preview and then has
 * the slot show that category's file list and tab buttons.
 */
using UnityEngine;
using UnityEngine.Video;

namespace VRMeeting.PDS.UI
{
    public class PDSFileCategoryTabBtn : VRMeeting.Menu.InteractionMenu.InteractButton
    {
        [SerializeField]
        private PDS.UI.Panel.PDSPanelFileBrowserCategorySlot categorySlot;

        /// <summary>
        /// Set in the Inspector; the same value goes to both slot calls and is exposed read-only
        /// through Category.
        /// </summary>
        [SerializeField]
        private string category;

        public string Category
        {
            get
            {
                return this.category;
            }
        }

        public void OnBtnClick()
        {
            Debug.Log("[PDSFileCategoryTabBtn][OnBtnClick] category : " + this.category);
            this.categorySlot.HideFilePreview();
            this.categorySlot.ShowFileListOfCategory(this.category);
            this.categorySlot.ShowTabBtnsOfCategory(this.category);
        }
    }
}
