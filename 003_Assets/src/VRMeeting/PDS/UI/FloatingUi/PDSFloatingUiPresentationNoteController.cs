/*
 * Base for presentation-note floating panels: it holds the parent window, places the panel just
 * right of that parent at unit world scale, routes mirror-camera access through the parent, and
 * raises the UI click event from the close and page buttons. SetParentUi must run before the
 * camera and positioning helpers have any effect; subclasses override the virtual hooks to add
 * page and close behaviour.
 */
using UnityEngine;

namespace VRMeeting.PDS.UI.FloatingUi
{
    public class PDSFloatingUiPresentationNoteController : PDSFloatingUiBaseController
    {
        protected PDSUiStackObj parentUi;

        /// <summary>
        /// Half-widths of the parent and this panel are summed to set the x offset, putting the two
        /// side by side; the z offset moves the panel by -0.067 along the parent's local z axis.
        /// </summary>
        readonly float parentUiWidth = 0.87f;
        readonly float uiWidth = 0.87f;
        readonly float parentUiRightHandSideZOffset = -0.067f;

        public virtual void SetParentUi(PDSUiStackObj inUi)
        {
            parentUi = inUi;
        }

        public virtual PDSUiStackObj GetParentUi()
        {
            return parentUi;
        }

        public virtual void ShowRightSideBesideParentUi()
        {
            // Using inverse local scale of parent to keep parent and PDSFloatingUiPresentationNoteController model size to be 1:1 
            if (null != parentUi)
            {
                transform.SetParent(parentUi.transform);
                // Example: a parent scaled 2 gives this panel a local scale of 0.5, so its world
                // scale is 1 while parented, and x becomes 0.435 + 0.435 × 0.5 = 0.6525 local
                // units; with parent scale 1, x is 0.87.
                transform.localScale = new Vector3(1/parentUi.transform.localScale.x, 1 / parentUi.transform.localScale.y, 1 / parentUi.transform.localScale.z);
                transform.localRotation = Quaternion.identity;
                transform.localPosition = new Vector3(parentUiWidth / 2 + (uiWidth / 2) * transform.localScale.x, 0, parentUiRightHandSideZOffset);

                // SetParent without a second argument keeps world position and rotation, and local
                // scale 1 after unparenting means world scale 1.
                transform.SetParent(null);
                transform.localScale = Vector3.one;
            }
        }

        public virtual void SetMirrorCamraActive(bool inActive)
        {
            if (null != parentUi)
            {
                parentUi.SetMirrorCameraActive(inActive);
            }
        }

        public virtual Camera GetMirrorCamera()
        {
            if (null != parentUi)
            {
                return parentUi.GetMirrorCamera();
            }
            return null;
        }

        public virtual void OnCloseBtnClick()
        {
            // For SFX
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.UI.ClickEvent>(new VRMeeting.Events.UI.ClickEvent());
        }

        public virtual void OnNextPageBtnClick()
        {
            // For SFX
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.UI.ClickEvent>(new VRMeeting.Events.UI.ClickEvent());
        }

        public virtual void OnPreviousPageBtnClick()
        {
            // For SFX
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.UI.ClickEvent>(new VRMeeting.Events.UI.ClickEvent());
        }

        protected virtual void OnDestroy()
        {
            parentUi = null;
        }

        /// <summary>
        /// Does nothing here; the PDF subclass overrides it to change the parent's page.
        /// </summary>
        public virtual void ShowSpecificPage(int inPageIndex)
        {

        }
    }
}
