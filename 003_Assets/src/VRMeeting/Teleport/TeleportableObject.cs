/*
 * Base component for anything the teleporter can land on. It holds a TeleportingTag that can be
 * changed at runtime and an Inspector-only flag for whether a teleport hub is shown.
 */
using CommonComponent;
using BRARIBEX.UnityPlugin.Utility;
using UnityEngine;
using VRMeeting.Events.Player;

namespace VRMeeting.Teleport
{
    public class TeleportableObject : MonoBehaviour
    {
        [SerializeField]
        private TeleportingTag currentTeleportingTag = TeleportingTag.None;
        [SerializeField]
        bool showTeleportHub = true;

        public bool ShowTeleportHub
        {
            get
            {
                return showTeleportHub;
            }
        }

        public TeleportingTag CurrentTeleportingTag
        {
            get { return currentTeleportingTag; }
            set { currentTeleportingTag = value; }
        }
    }
}
