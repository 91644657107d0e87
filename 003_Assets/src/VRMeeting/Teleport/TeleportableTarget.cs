/*
 * Tracks whether the viewer currently occupies this target, either by teleporting onto it or by
 * locking to it. Either entry sets isTeleportedEnter and subscribes to three EventBus events. A
 * later non-rotation StartTeleportingEvent aimed elsewhere runs the teleport exit, and any
 * viewer-mode avatar move or teleport runs the unlock exit; each exit clears the flag and
 * unsubscribes. Subclasses react through the protected virtual hooks, which are called after the
 * state change. OnDestroy unsubscribes only if the handlers are still registered.
 */
using CommonComponent;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Events.ViewerMode;
using UnityEngine;

namespace VRMeeting.Teleport
{
    public class TeleportableTarget : TeleportableObject
    {
        /// <summary>
        /// True from entry until exit, and it blocks a second entry from subscribing the handlers
        /// twice.
        /// </summary>
        protected bool isTeleportedEnter = false;
        /// <summary>
        /// Set to true on either exit and never reset in this class, so it records that the viewer
        /// left at least once.
        /// </summary>
        protected bool hasTeleportedExit = false;

        /// <summary>
        /// Mirrors whether the three handlers are registered, so OnDestroy unregisters only when
        /// entry happened without a matching exit.
        /// </summary>
        bool isListeningEvent = false;

        public virtual bool UseTeleportTargetPosition
        {
            get { return true; }
        }

        /// <summary>
        /// Compared with each StartTeleportingEvent's target to decide whether a new teleport
        /// leaves this target.
        /// </summary>
        public virtual Vector3 TeleportTargetPosition
        {
            get { return transform.position; }
        }

        #region - Overridble Function -

        protected virtual void OnHoverEnter()
        {
        }

        protected virtual void OnHoverExit()
        {
        }

        protected virtual void OnTeleportEnter()
        {
        }

        protected virtual void OnTeleportExit()
        {
        }

        protected virtual void OnLockEnter()
        {

        }

        protected virtual void OnUnlockExit()
        {

        }

        #endregion

        #region - MonoBehaviour Callback -

        void OnDestroy()
        {
            if (isListeningEvent)
            {
                EventBus.StopListeningEvent(new Callback<StartTeleportingEvent>(OnStartTeleporting));
                EventBus.StopListeningEvent(new Callback<ViewerModeAvatarMoveEvent>(OnViewerModeAvatarMove));
                EventBus.StopListeningEvent(new Callback<ViewerModeAvatarTeleportEvent>(OnViewerModeAvatarTeleport));
            }
        }

        #endregion

        #region - Event Handler -

        public void OnHoverEnterThisTarget()
        {
            Debug.Log("[TeleportableTarget::OnHoverEnterThisTarget] " + gameObject.name);
            OnHoverEnter();
        }

        public void OnHoverExitThisTarget()
        {
            Debug.Log("[TeleportableTarget::OnHoverExitThisTarget] " + gameObject.name);
            OnHoverExit();
        }

        public void OnTeleportingToThisTarget()
        {
            // Unity's overloaded equality treats a destroyed object as null, so a call arriving
            // after destruction returns here before touching gameObject.
            if (this == null)
            {
                return;
            }
            Debug.Log("[TeleportableTarget::OnTeleportingToThisTarget] " + gameObject.name);

            // A repeated teleport onto a target that is already occupied is ignored quietly,
            // unlike the lock path, which logs an error.
            if (isTeleportedEnter)
            {
                return;
            }

            isTeleportedEnter = true;

            EventBus.StartListeningEvent(new Callback<StartTeleportingEvent>(OnStartTeleporting));
            EventBus.StartListeningEvent(new Callback<ViewerModeAvatarMoveEvent>(OnViewerModeAvatarMove));
            EventBus.StartListeningEvent(new Callback<ViewerModeAvatarTeleportEvent>(OnViewerModeAvatarTeleport));

            isListeningEvent = true;
            
            OnTeleportEnter();
        }

        private void OnTeleportingOutOfThisTarget()
        {
            if (this == null)
            {
                return;
            }

            Debug.Log("[TeleportableTarget::OnTeleportingOutOfThisTarget] " + gameObject.name);
            isTeleportedEnter = false;
            hasTeleportedExit = true;

            EventBus.StopListeningEvent(new Callback<StartTeleportingEvent>(OnStartTeleporting));
            EventBus.StopListeningEvent(new Callback<ViewerModeAvatarMoveEvent>(OnViewerModeAvatarMove));
            EventBus.StopListeningEvent(new Callback<ViewerModeAvatarTeleportEvent>(OnViewerModeAvatarTeleport));

            isListeningEvent = false;  

            OnTeleportExit();
        }

        public void OnLockingToThisTarget()
        {
            if (this == null)
            {
                return;
            }

            Debug.Log("[TeleportableTarget::OnLockingToThisTarget] " + gameObject.name);

            // Locking while already entered keeps the existing state and subscriptions and only
            // reports an error.
            if (isTeleportedEnter)
            {
                Debug.LogError("[TeleportableTarget::OnLockingToThisTarget] Seat still locked! " + gameObject.name);
                return;
            }

            isTeleportedEnter = true;

            EventBus.StartListeningEvent(new Callback<StartTeleportingEvent>(OnStartTeleporting));
            EventBus.StartListeningEvent(new Callback<ViewerModeAvatarMoveEvent>(OnViewerModeAvatarMove));
            EventBus.StartListeningEvent(new Callback<ViewerModeAvatarTeleportEvent>(OnViewerModeAvatarTeleport));

            isListeningEvent = true;

            OnLockEnter();
        }

        private void OnUnlockingOutOfThisTarget()
        {
            if (this == null)
            {
                return;
            }

            Debug.Log("[TeleportableTarget::OnUnlockingOutOfThisTarget] " + gameObject.name);
            isTeleportedEnter = false;
            hasTeleportedExit = true;

            EventBus.StopListeningEvent(new Callback<StartTeleportingEvent>(OnStartTeleporting));
            EventBus.StopListeningEvent(new Callback<ViewerModeAvatarMoveEvent>(OnViewerModeAvatarMove));
            EventBus.StopListeningEvent(new Callback<ViewerModeAvatarTeleportEvent>(OnViewerModeAvatarTeleport));

            isListeningEvent = false;

            OnUnlockExit();
        }

        protected void OnStartTeleporting(StartTeleportingEvent theEvent)
        {
            if (this == null)
            {
                return;
            }

            Debug.Log("[TeleportableTarget::OnStartTeleporting] " + gameObject.name);
            // Unity's Vector3 inequality treats nearly equal positions as equal. A teleport to
            // this same spot therefore keeps the viewer here, and rotation events never cause an
            // exit.
            if (theEvent.targetPosition != TeleportTargetPosition && !theEvent.isRotation)
            {
                OnTeleportingOutOfThisTarget();
            }
        }

        protected void OnViewerModeAvatarMove(ViewerModeAvatarMoveEvent theEvent)
        {
            // Any viewer-mode avatar move exits through the unlock path, so OnUnlockExit runs even
            // when the target was entered by teleporting.
            OnUnlockingOutOfThisTarget();
        }

        protected void OnViewerModeAvatarTeleport(ViewerModeAvatarTeleportEvent theEvent)
        {
            OnUnlockingOutOfThisTarget();
        }

        #endregion
    }
}
