/*
 * Sends visual state changes to every sub-view handler on its GameObject and turns hover-component
 * events into callbacks tagged with itself. Awake gathers and initialises the sub-view handlers.
 * SetupHoverComponent then finds the HoverInteractable on the same GameObject, copies the hand
 * info and control way into it, and subscribes to its hover and button-press events. Owners assign
 * the four write-only callback properties. Each event is forwarded with this component as the
 * first argument, and an event with no callback assigned is dropped.
 */
using CommonComponent;
using UnityEngine;

namespace ModelInteraction
{
    public class InteractionViewComponent : InteractionViewComponentBase
    {
        /// <summary>
        /// Filled once in Awake, so handlers added to the GameObject later are not picked up.
        /// </summary>
        private SubInteractionViewHandlerBase[] subViewHandlers;

        private HoverInteractable hoverInteractable;

        System.Action<InteractionViewComponent, Hand, InputInfo> hoverEnterCallback;
        System.Action<InteractionViewComponent, Hand, InputInfo> hoverExitCallback;
        System.Action<InteractionViewComponent, Hand, InputInfo> hoverStayCallback;
        System.Action<InteractionViewComponent, Hand, InputInfo> triggerCallback;

        public System.Action<InteractionViewComponent, Hand, InputInfo> HoverEnterCallback
        {
            set { hoverEnterCallback = value; }
        }
        public System.Action<InteractionViewComponent, Hand, InputInfo> HoverExitCallback
        {
            set { hoverExitCallback = value; }
        }
        public System.Action<InteractionViewComponent, Hand, InputInfo> HoverStayCallback
        {
            set { hoverStayCallback = value; }
        }
        public System.Action<InteractionViewComponent, Hand, InputInfo> TriggerCallback
        {
            set { triggerCallback = value; }
        }

        private void Awake()
        {
            // GetComponents returns every handler subclass on this GameObject, for example both a
            // colour handler and an active-toggle handler, and each one is initialised here once.
            subViewHandlers = GetComponents<SubInteractionViewHandlerBase>();
            InitAllSubHandlers();
        }

        private void InitAllSubHandlers()
        {
            if (subViewHandlers == null || subViewHandlers.Length == 0) return;
            for (int i = 0; i < subViewHandlers.Length; i++)
            {
                subViewHandlers[i].SubViewInit();
            }
        }


        public void SetupHoverComponent(HandInfo handInfo, UserSelectedControlWay userControlWay)
        {
            // The HoverInteractable is looked up only on the first call. It must be on this same
            // GameObject, because its fields are written without a null check.
            if (hoverInteractable == null) hoverInteractable = GetComponent<HoverInteractable>();

            hoverInteractable.userControlWay = userControlWay;
            // The same hand info is used for both the left and right hand.
            hoverInteractable.leftInfo = handInfo;
            hoverInteractable.rightInfo = handInfo;

            // AddListener appends, so every call to this method adds another set of listeners, and
            // each event then fires once per call.
            hoverInteractable.everySingleHandHoverEnterEvents.AddListener(OnHoverEnterCallback);
            hoverInteractable.everySingleHandHoverExitEvents.AddListener(OnHoverExitCallback);
            hoverInteractable.everySingleHandHoverStayEvents.AddListener(OnHoverStayCallback);
            hoverInteractable.buttonPressDownEvents.AddListener(OnTriggerCallback);
        }

        /// <summary>
        /// Each Show method calls the handlers in the order GetComponents returned them. With no
        /// handlers, it does nothing.
        /// </summary>
        public override void ShowActive(bool onoff)
        {
            if (subViewHandlers == null || subViewHandlers.Length == 0) return;
            for (int i = 0; i < subViewHandlers.Length; i++)
            {
                subViewHandlers[i].ShowSubViewActive(onoff);
            }
        }

        public override void ShowHover()
        {
            if (subViewHandlers == null || subViewHandlers.Length == 0) return;
            for (int i = 0; i < subViewHandlers.Length; i++)
            {
                subViewHandlers[i].ShowSubViewHover();
            }
        }

        public override void ShowIdle()
        {
            if (subViewHandlers == null || subViewHandlers.Length == 0) return;
            for (int i = 0; i < subViewHandlers.Length; i++)
            {
                subViewHandlers[i].ShowSubViewIdle();
            }
        }

        public override void ShowInteracting()
        {
            if (subViewHandlers == null || subViewHandlers.Length == 0) return;
            for (int i = 0; i < subViewHandlers.Length; i++)
            {
                subViewHandlers[i].ShowSubViewInteracting();
            }
        }

        #region Hover Events
        private void OnHoverEnterCallback(Hand hand, InputInfo info)
        {
            if (hoverEnterCallback != null) hoverEnterCallback(this, hand, info);
        }
        private void OnHoverExitCallback(Hand hand, InputInfo info)
        {
            if (hoverExitCallback != null) hoverExitCallback(this, hand, info);
        }

        private void OnHoverStayCallback(Hand hand, InputInfo info)
        {
            if (hoverStayCallback != null) hoverStayCallback(this, hand, info);
        }
        #endregion


        /// <summary>
        /// Fires on button press-down only.
        /// </summary>
        private void OnTriggerCallback(Hand hand, InputInfo info)
        {
            if (triggerCallback != null) triggerCallback(this, hand, info);
        }
    }
}
