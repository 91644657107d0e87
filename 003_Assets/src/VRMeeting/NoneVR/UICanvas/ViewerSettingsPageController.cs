/*
 * Common base for the viewer settings pages. It adds a page type tag, two overridable hooks that
 * do nothing by default, and toggle helpers.
 */
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public abstract class ViewerSettingsPageController : MenuController
    {
        // page class type to identify in Controller class
        public ViewerSettingCategory pageType;

        public virtual void InitPageData()
        {
        }

        public virtual void OnLanguageChange()
        {

        }

        /// <summary>
        /// Both helpers do nothing when the toggle is null.
        /// </summary>
        protected void SetToogleOn(Toggle toggle, bool value)
        {
            if (toggle != null)
            {
                toggle.isOn = value;
            }
        }

        protected void SetToogleInteractable(Toggle toggle, bool value)
        {
            if (toggle != null)
            {
                toggle.interactable = value;
            }
        }
    }
}
