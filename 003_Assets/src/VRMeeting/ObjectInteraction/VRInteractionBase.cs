using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.ObjectInteraction
{
    // Base of the objects users can interact with (drag, pet ...). The owner is the user interacting with it;
    // commands raised through InteractEventCallback are synced to the other users and come back in OnReceiveCommand.
    public abstract class VRInteractionBase : MonoBehaviour
    {
        protected InteractionType interactionType = InteractionType.NotDefined;
        protected Action<string, object> interactEventCallback;
        // the last state command, sent to users who join later
        protected string currentEventStatusCommand = string.Empty;

        private string owner = string.Empty;

        // Controller events on this object, passed on from the HoverInteractable on it or on a child
        protected PressDownEvent pressDownEvent;
        protected PressUpEvent pressUpNoMatterHoveringEvent;
        protected HoverEvent everySingleHandHoverEnterEvent;
        protected HoverEvent everySingleHandHoverExitEvent;
        protected bool leftHandPressing;
        protected bool rightHandPressing;
        private HoverInteractable hoverInteractable;

        public InteractionType InteractionType
        {
            get { return interactionType; }
        }

        public Action<string, object> InteractEventCallback
        {
            get { return interactEventCallback; }
            set { interactEventCallback = value; }
        }

        public string CurrentEventStatusCommand
        {
            get { return currentEventStatusCommand; }
        }

        public string Owner
        {
            get { return owner; }
            set
            {
                // Null is stored as an empty string, so setting null while there is no owner does
                // not raise OnOwnerChanged. Only a real change of value reaches it.
                string tempOwner = value ?? string.Empty;
                if (tempOwner == owner)
                {
                    return;
                }
                owner = tempOwner;
                OnOwnerChanged(owner);
            }
        }

        protected virtual void Awake()
        {
            // The search includes inactive children, so a HoverInteractable on a disabled child is
            // still wired. Without one, no press or hover event ever fires and the layer and
            // collider setters do nothing.
            hoverInteractable = GetComponentInChildren<HoverInteractable>(true);
            if (hoverInteractable == null)
            {
                return;
            }
            // Missing event objects are created first so the AddListener calls below never run on
            // null.
            if (hoverInteractable.buttonPressDownEvents == null)
            {
                hoverInteractable.buttonPressDownEvents = new ButtonPressWithControllerInfoEvent();
            }
            if (hoverInteractable.buttonPressUpNoMatterHoveringEvents == null)
            {
                hoverInteractable.buttonPressUpNoMatterHoveringEvents = new ButtonPressEvent();
            }
            if (hoverInteractable.everySingleHandHoverEnterEvents == null)
            {
                hoverInteractable.everySingleHandHoverEnterEvents = new CommonComponent.HoverEvent();
            }
            if (hoverInteractable.everySingleHandHoverExitEvents == null)
            {
                hoverInteractable.everySingleHandHoverExitEvents = new CommonComponent.HoverEvent();
            }
            hoverInteractable.buttonPressDownEvents.AddListener(OnHoverInteractablePressDown);
            hoverInteractable.buttonPressUpNoMatterHoveringEvents.AddListener(OnHoverInteractablePressUp);
            // The lambda reads the field each time it fires, so a subclass can assign the hover
            // events after Awake and still receive them.
            hoverInteractable.everySingleHandHoverEnterEvents.AddListener((hand, info) => everySingleHandHoverEnterEvent?.Invoke(hand, info));
            hoverInteractable.everySingleHandHoverExitEvents.AddListener((hand, info) => everySingleHandHoverExitEvent?.Invoke(hand, info));
        }

        private void OnHoverInteractablePressDown(Hand hand, InputInfo info)
        {
            // Only LEFT and RIGHT change the pressing flags. Any other hand value is still passed
            // on to pressDownEvent.
            if (hand == Hand.LEFT)
            {
                leftHandPressing = true;
            }
            else if (hand == Hand.RIGHT)
            {
                rightHandPressing = true;
            }
            pressDownEvent?.Invoke(hand);
        }

        private void OnHoverInteractablePressUp(Hand hand)
        {
            // Press-up arrives even when the ray is no longer on the object, so the flag is
            // cleared after a release that happens elsewhere.
            if (hand == Hand.LEFT)
            {
                leftHandPressing = false;
            }
            else if (hand == Hand.RIGHT)
            {
                rightHandPressing = false;
            }
            pressUpNoMatterHoveringEvent?.Invoke(hand);
        }

        // Layer of the hover collider: the controller rays and the tracked hands look in different layers
        protected void SetHoverInteractableLayer(string layerName)
        {
            // An unknown layer name gives -1, and the layer is then left as it was.
            int layer = LayerMask.NameToLayer(layerName);
            if (hoverInteractable != null && layer >= 0)
            {
                hoverInteractable.gameObject.layer = layer;
            }
        }

        // Turns the collider the controllers hover on and off, so nobody else takes the object while it is held
        protected void SetInteractionColliderEnable(bool enable)
        {
            if (hoverInteractable == null)
            {
                return;
            }
            // Only a Collider on the HoverInteractable's own GameObject is toggled. Colliders on
            // its children are not touched.
            Collider interactionCollider = hoverInteractable.GetComponent<Collider>();
            if (interactionCollider != null)
            {
                interactionCollider.enabled = enable;
            }
        }

        protected virtual void OnOwnerChanged(string inOwner)
        {
        }

        public virtual void OnReceiveCommand(string commandOwner, string commandString, object value)
        {
        }
    }
}
