/*
 * Connects up to four axis handle views (X, Y, Z and all-axis) to a controller's callbacks and
 * turns them on or off together. Init stores the four controller callbacks. It then gives each
 * assigned view the shared hover handlers and a trigger handler for its axis, and sets up the
 * view's hover component with the serialized hand info and control way. Each event from a view
 * comes back through this class. Trigger events gain an axis tag, and when hoverWithAll is set,
 * enter, exit and trigger events also carry an array of all four views so the controller can treat
 * them as one group. Events only reach these handlers after Init has wired the views.
 */
using CommonComponent;
using System;
using UnityEngine;

namespace ModelInteraction
{
    [System.Serializable]
    public class GeneralObjectInteractionView
    {
        /// <summary>
        /// When true, hover-enter, hover-exit and trigger events also pass an array of all four
        /// views, with unassigned ones as null entries. When false that argument is null.
        /// Hover-stay never gets the array.
        /// </summary>
        public bool hoverWithAll;

        [SerializeField]
        private InteractionViewComponent XAxisViewComponent;
        [SerializeField]
        private InteractionViewComponent YAxisViewComponent;
        [SerializeField]
        private InteractionViewComponent ZAxisViewComponent;
        [SerializeField]
        private InteractionViewComponent AllAxisViewComponent;

        [SerializeField]
        private CommonComponent.HandInfo handInfo;
        [SerializeField]
        private UserSelectedControlWay userControlWay;

        /// <summary>
        /// The controller callbacks stored by Init. The trigger callback is null-checked, but the
        /// three hover callbacks are invoked without a check, so they must be non-null once any
        /// view raises hover events.
        /// </summary>
        private Action<InteractionViewComponent, GeneralInteractionAxis, Hand, InputInfo, InteractionViewComponent[]> interactionCallback;
        private Action<InteractionViewComponent, Hand, InputInfo, InteractionViewComponent[]> hoverEnterCallback;
        private Action<InteractionViewComponent, Hand, InputInfo, InteractionViewComponent[]> hoverExitCallback;
        private Action<InteractionViewComponent, Hand, InputInfo> hoverStayCallback;

        public void Init(Action<InteractionViewComponent, GeneralInteractionAxis, Hand, InputInfo, InteractionViewComponent[]> controllerInteractionCallback,
            Action<InteractionViewComponent, Hand, InputInfo, InteractionViewComponent[]> controllerHoverEnterCallback,
            Action<InteractionViewComponent, Hand, InputInfo, InteractionViewComponent[]> controllerHoverExitCallback,
            Action<InteractionViewComponent, Hand, InputInfo> controllerHoverStayCallback)
        {
            interactionCallback = controllerInteractionCallback;
            hoverEnterCallback = controllerHoverEnterCallback;
            hoverExitCallback = controllerHoverExitCallback;
            hoverStayCallback = controllerHoverStayCallback;

            // Views left unassigned in the inspector are skipped, so a handle set may use any
            // subset of the four axes.
            if (XAxisViewComponent != null) InitGameObject(XAxisViewComponent, TriggerX);
            if (YAxisViewComponent != null) InitGameObject(YAxisViewComponent, TriggerY);
            if (ZAxisViewComponent != null) InitGameObject(ZAxisViewComponent, TriggerZ);
            if (AllAxisViewComponent != null) InitGameObject(AllAxisViewComponent, TriggerAll);
        }

        /// <summary>
        /// Sends ShowActive(true) to each assigned view, which passes it on to every sub-view
        /// handler on that view.
        /// </summary>
        public void Enable()
        {
            if (XAxisViewComponent != null) XAxisViewComponent.ShowActive(true);
            if (YAxisViewComponent != null) YAxisViewComponent.ShowActive(true);
            if (ZAxisViewComponent != null) ZAxisViewComponent.ShowActive(true);
            if (AllAxisViewComponent != null) AllAxisViewComponent.ShowActive(true);
        }

        public void Disable()
        {
            if (XAxisViewComponent != null) XAxisViewComponent.ShowActive(false);
            if (YAxisViewComponent != null) YAxisViewComponent.ShowActive(false);
            if (ZAxisViewComponent != null) ZAxisViewComponent.ShowActive(false);
            if (AllAxisViewComponent != null) AllAxisViewComponent.ShowActive(false);
        }

        /// <summary>
        /// Points the view's hover events at this object's shared relays and its button-press
        /// trigger at the given axis handler, then has the view subscribe to its hover component.
        /// Because that subscription adds listeners each time, running Init again registers every
        /// listener once more.
        /// </summary>
        private void InitGameObject(InteractionViewComponent viewComponent, Action<InteractionViewComponent, Hand, InputInfo> triggerCallback)
        {
            viewComponent.HoverEnterCallback = OnEverySingleHandHoverEnter;
            viewComponent.HoverExitCallback = OnEverySingleHandHoverExit;
            viewComponent.HoverStayCallback = OnEverySingleHandHoverStay;
            viewComponent.TriggerCallback = triggerCallback;

            viewComponent.SetupHoverComponent(handInfo, userControlWay);
        }

        /// <summary>
        /// The four trigger handlers differ only in the axis tag they pass. For example, pressing
        /// the button on the Y view reports GeneralInteractionAxis.Y along with that view, the hand
        /// and the input info.
        /// </summary>
        private void TriggerX(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            if (interactionCallback != null)
            {
                // A new array is built for each event in the fixed order X, Y, Z, All, so index 3
                // is always the all-axis slot even when some entries are null.
                if (hoverWithAll) interactionCallback(viewComponent, GeneralInteractionAxis.X, hand, info, new InteractionViewComponent[] { XAxisViewComponent, YAxisViewComponent, ZAxisViewComponent, AllAxisViewComponent });
                else interactionCallback(viewComponent, GeneralInteractionAxis.X, hand, info, null);
            }
        }

        private void TriggerY(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            if (interactionCallback != null)
            {
                if (hoverWithAll) interactionCallback(viewComponent, GeneralInteractionAxis.Y, hand, info, new InteractionViewComponent[] { XAxisViewComponent, YAxisViewComponent, ZAxisViewComponent, AllAxisViewComponent });
                else interactionCallback(viewComponent, GeneralInteractionAxis.Y, hand, info, null);
            }
        }

        private void TriggerZ(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            if (interactionCallback != null)
            {
                if (hoverWithAll) interactionCallback(viewComponent, GeneralInteractionAxis.Z, hand, info, new InteractionViewComponent[] { XAxisViewComponent, YAxisViewComponent, ZAxisViewComponent, AllAxisViewComponent });
                else interactionCallback(viewComponent, GeneralInteractionAxis.Z, hand, info, null);
            }
        }

        private void TriggerAll(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            if (interactionCallback != null)
            {
                if (hoverWithAll) interactionCallback(viewComponent, GeneralInteractionAxis.All, hand, info, new InteractionViewComponent[] { XAxisViewComponent, YAxisViewComponent, ZAxisViewComponent, AllAxisViewComponent });
                else interactionCallback(viewComponent, GeneralInteractionAxis.All, hand, info, null);
            }
        }

        /// <summary>
        /// Relays a hover enter from any of the views. The axis it came from is identified only by
        /// the viewComponent argument.
        /// </summary>
        private void OnEverySingleHandHoverEnter(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            if (hoverWithAll) hoverEnterCallback(viewComponent, hand, info, new InteractionViewComponent[] { XAxisViewComponent, YAxisViewComponent, ZAxisViewComponent, AllAxisViewComponent });
            else hoverEnterCallback(viewComponent, hand, info, null);
        }


        private void OnEverySingleHandHoverExit(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            if (hoverWithAll) hoverExitCallback(viewComponent, hand, info, new InteractionViewComponent[] { XAxisViewComponent, YAxisViewComponent, ZAxisViewComponent, AllAxisViewComponent });
            else hoverExitCallback(viewComponent, hand, info, null);
        }

        /// <summary>
        /// Hover-stay is forwarded without the group array, whatever hoverWithAll is set to.
        /// </summary>
        private void OnEverySingleHandHoverStay(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            hoverStayCallback(viewComponent, hand, info);
        }
    }
}
