using System;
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
        }

        protected virtual void OnOwnerChanged(string inOwner)
        {
        }

        public virtual void OnReceiveCommand(string commandOwner, string commandString, object value)
        {
        }
    }
}
