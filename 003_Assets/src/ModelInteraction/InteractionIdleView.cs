/*
 * Connects a single idle-state view to a controller's hover callbacks and turns it on and off.
 * Init stores the three callbacks. If the view is assigned, Init routes its hover enter, exit and
 * stay events through this object and sets up its hover component with the serialized hand info
 * and control way. No trigger callback is set, so button presses on this view reach nothing here.
 */
using CommonComponent;
using System;
using UnityEngine;

namespace ModelInteraction
{
    [System.Serializable]
    public class InteractionIdleView
    {
        [SerializeField]
        private InteractionViewComponent idleViewComponent;

        [SerializeField]
        private CommonComponent.HandInfo handInfo;
        [SerializeField]
        private UserSelectedControlWay userControlWay;

        private Action<InteractionViewComponent, Hand, InputInfo> hoverEnterCallback;
        private Action<InteractionViewComponent, Hand, InputInfo> hoverExitCallback;
        private Action<InteractionViewComponent, Hand, InputInfo> hoverStayCallback;

        public void Init(Action<InteractionViewComponent, Hand, InputInfo> controllerHoverEnterCallback,
            Action<InteractionViewComponent, Hand, InputInfo> controllerHoverExitCallback,
            Action<InteractionViewComponent, Hand, InputInfo> controllerHoverStayCallback)
        {
            hoverEnterCallback = controllerHoverEnterCallback;
            hoverExitCallback = controllerHoverExitCallback;
            hoverStayCallback = controllerHoverStayCallback;

            // An unassigned view is skipped, and Enable and Disable then do nothing.
            if (idleViewComponent != null) InitGameObject(idleViewComponent);
        }

        private void InitGameObject(InteractionViewComponent viewComponent)
        {
            viewComponent.HoverEnterCallback = OnEverySingleHandHoverEnter;
            viewComponent.HoverExitCallback = OnEverySingleHandHoverExit;
            viewComponent.HoverStayCallback = OnEverySingleHandHoverStay;

            viewComponent.SetupHoverComponent(handInfo, userControlWay);
        }

        public void Enable()
        {
            if (idleViewComponent != null) idleViewComponent.ShowActive(true);
        }

        public void Disable()
        {
            if (idleViewComponent != null) idleViewComponent.ShowActive(false);
        }

        /// <summary>
        /// All three relays invoke their callback without a null check, so Init must be given
        /// non-null callbacks before the view can raise hover events.
        /// </summary>
        private void OnEverySingleHandHoverEnter(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            hoverEnterCallback(viewComponent, hand, info);
        }


        private void OnEverySingleHandHoverExit(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            hoverExitCallback(viewComponent, hand, info);
        }

        private void OnEverySingleHandHoverStay(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            hoverStayCallback(viewComponent, hand, info);
        }
    }
}
