/*
 * Menu view that shows or hides a description object, skipping SetActive when the field is
 * unassigned or already in the requested state.
 */
using UnityEngine;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NoneVR.UICanvas
{
    public class PermissionCheckCanvasView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private GameObject descriptionObj = default;

        public void SetDescriptionTextVisible(bool value)
        {
            if (descriptionObj != null && descriptionObj.activeSelf != value)
            {
                descriptionObj.SetActive(value);
            }
        }
    }
}
