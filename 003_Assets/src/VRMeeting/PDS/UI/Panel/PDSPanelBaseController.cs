/*
 * Base for PDS panels: Open raises opened and focus events and then activates the GameObject if it
 * is inactive. Close raises leave-focus and closed events and then destroys the panel's
 * GameObject.
 */
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.UI;
using PDSManagerEvents = VRMeeting.Events.PDS.UI.Panel;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSPanelBaseController : PDSUiStackObj
    {
        public virtual void Open()
        {
            CommonComponent.EventBus.TriggerEvent(new PDSPanelOpenedEvent(this));
            CommonComponent.EventBus.TriggerEvent(new MenuFocusEvent(this.gameObject.name));

            if (!this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(true);
            }
        }

        public virtual void Close()
        {
            CommonComponent.EventBus.TriggerEvent(new MenuLeaveFocusEvent(this.gameObject.name));
            CommonComponent.EventBus.TriggerEvent(new PDSPanelClosedEvent(this));
            Destroy(this.gameObject);
        }
    }
}
