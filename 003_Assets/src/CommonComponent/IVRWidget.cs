using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The base of the 3D UI widgets the controllers point at: what the widget does when a hand hovers on it
    /// (move forward, scale up, or the widget's own behavior).
    /// </summary>
    public abstract class IVRWidget : MonoBehaviour
    {
        /// <summary>
        /// None leaves the transform untouched; Custom hands enter and exit to CustomHoverEnter and
        /// CustomHoverExit.
        /// </summary>
        public enum HoverBehavior
        {
            None = 0,
            MoveForward,
            ScaleUp,
            MoveForwardAndScaleUp,
            Custom,
        }

        public HoverBehavior hoverBehavior = HoverBehavior.None;
        [SerializeField] protected float hoverMoveDistance = 0.01f;
        [SerializeField] protected float hoverScale = 1.1f;

        /// <summary>
        /// The rest pose captured in Start; hover sets values from it, so a position or scale set
        /// after Start is overwritten on hover exit.
        /// </summary>
        protected Vector3 oriLocalPos;
        protected Vector3 oriLocalScale = Vector3.one;
        protected int hoveringHandCount = 0;

        [SerializeField] protected GameObject cursorPrefab;
        [SerializeField] protected float cursorOffset = 0.002f;
        [SerializeField] protected float hoverHapticPulseTime = 0.02f;
        protected readonly Dictionary<Hand, GameObject> cursorOfHand = new Dictionary<Hand, GameObject>();
        protected bool isHideCursor = false;

        /// <summary>
        /// Overrides must call base.Start, or oriLocalPos stays zero and a hover snaps the widget
        /// to the parent's origin.
        /// </summary>
        protected virtual void Start()
        {
            oriLocalPos = transform.localPosition;
            oriLocalScale = transform.localScale;
        }

        /// <summary> Ends the hover motion at once. </summary>
        protected void StopAnimation()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Values are set from the rest pose rather than added, so a repeated enter does not push
        /// the widget further.
        /// </summary>
        public virtual void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {
            switch (hoverBehavior)
            {
                case HoverBehavior.MoveForward:
                    // Vector3.forward here is the parent's +Z, so this moves hoverMoveDistance
                    // (0.01 by default) along the parent's -Z.
                    transform.localPosition = oriLocalPos - Vector3.forward * hoverMoveDistance;
                    break;
                case HoverBehavior.ScaleUp:
                    // Example: a rest scale of (1,1,1) with hoverScale 1.1 becomes (1.1,1.1,1.1).
                    transform.localScale = oriLocalScale * hoverScale;
                    break;
                case HoverBehavior.MoveForwardAndScaleUp:
                    transform.localPosition = oriLocalPos - Vector3.forward * hoverMoveDistance;
                    transform.localScale = oriLocalScale * hoverScale;
                    break;
                case HoverBehavior.Custom:
                    CustomHoverEnter(hand, info);
                    break;
            }
        }

        /// <summary>
        /// Only what the current hoverBehavior sets is restored, so changing the behavior between
        /// enter and exit leaves the enter change in place.
        /// </summary>
        public virtual void OnLastHandHoverExit(Hand hand, InputInfo info)
        {
            switch (hoverBehavior)
            {
                case HoverBehavior.MoveForward:
                    transform.localPosition = oriLocalPos;
                    break;
                case HoverBehavior.ScaleUp:
                    transform.localScale = oriLocalScale;
                    break;
                case HoverBehavior.MoveForwardAndScaleUp:
                    transform.localPosition = oriLocalPos;
                    transform.localScale = oriLocalScale;
                    break;
                case HoverBehavior.Custom:
                    CustomHoverExit(hand, info);
                    break;
            }
        }

        public virtual void OnEverySingleHandHoverEnter(Hand hand, InputInfo info)
        {
            hoveringHandCount++;
        }

        public virtual void OnEverySingleHandHoverStay(Hand hand, InputInfo info)
        {
        }

        public virtual void OnEverySingleHandHoverExit(Hand hand, InputInfo info)
        {
            // Clamped at zero so an exit without a matching enter cannot make the count negative.
            hoveringHandCount = Mathf.Max(0, hoveringHandCount - 1);
        }

        /// <summary>
        /// Null info gives null; any hand other than Hand.LEFT picks the right controller.
        /// </summary>
        static ControllerInfo ControllerOf(Hand hand, InputInfo info)
        {
            if (info == null)
            {
                return null;
            }
            return hand == Hand.LEFT ? info.LeftControl : info.RightControl;
        }

        /// <summary> The input of the given hand's controller (null when there is none). </summary>
        protected ControllerInfo GetControlOfHand(Hand hand, InputInfo info)
        {
            return ControllerOf(hand, info);
        }

        /// <summary> Whether the controller's laser pointer is on (a controller, not a tracked hand). </summary>
        protected bool IsControllerLaserPointerEnabled(ControllerInfo controller)
        {
            // Only RAYCAST control counts; every link is null-checked before the pointer's enabled
            // flag is read.
            return controller != null && controller.controlWay == Control.RAYCAST && controller.controlManager != null
                && controller.controlManager.Pointer != null && controller.controlManager.Pointer.enabled;
        }

        /// <summary> Whether the tracked hand's laser pointer is on. </summary>
        protected bool IsHandLaserPointerEnabled(ControllerInfo controller)
        {
            return controller != null && controller.handManager != null && controller.handManager.IsLaserPointerEnabled;
        }

        /// <summary> Hides (or shows again) the cursors this widget puts where the laser hits it. </summary>
        public void SetHideCursor(bool hide)
        {
            isHideCursor = hide;
            foreach (GameObject cursor in cursorOfHand.Values)
            {
                if (cursor != null)
                {
                    cursor.SetActive(!hide);
                }
            }
        }

        /// <summary> Shows a cursor where the hand's laser ray hits the widget. </summary>
        protected void CreateCursor(Hand hand, InputInfo info)
        {
            GameObject cursor;
            // A cursor destroyed elsewhere compares equal to null under Unity's overloaded ==, so
            // it is recreated rather than reused.
            if (!cursorOfHand.TryGetValue(hand, out cursor) || cursor == null)
            {
                cursor = cursorPrefab != null ? Instantiate(cursorPrefab, transform) : new GameObject("Cursor " + hand);
                // Needed for the new GameObject path, which starts at the scene root.
                cursor.transform.SetParent(transform, true);
                cursorOfHand[hand] = cursor;
            }
            // Follows the hide flag, so a cursor created while hidden stays hidden.
            cursor.SetActive(!isHideCursor);
            MoveCursor(hand, info);
        }

        protected virtual void MoveCursor(Hand hand, InputInfo info)
        {
            GameObject cursor;
            ControllerInfo controller = ControllerOf(hand, info);
            // With no hit the cursor keeps its last position.
            if (!cursorOfHand.TryGetValue(hand, out cursor) || cursor == null || controller == null || controller.raycastHit == null)
            {
                return;
            }
            RaycastHit hit = controller.raycastHit.Value;
            // Lifted cursorOffset (0.002) along the surface normal so it is not drawn inside the
            // surface.
            cursor.transform.position = hit.point + hit.normal * cursorOffset;
            cursor.transform.forward = -hit.normal;
        }

        protected void DestroyCursor(Hand hand, InputInfo info)
        {
            GameObject cursor;
            if (cursorOfHand.TryGetValue(hand, out cursor))
            {
                // The entry is removed even when its object was already destroyed.
                cursorOfHand.Remove(hand);
                if (cursor != null)
                {
                    Destroy(cursor);
                }
            }
        }

        /// <summary> Gives the hand's controller a short vibration. </summary>
        protected void HapticPulseController(Hand hand, InputInfo info)
        {
            ControllerInfo controller = ControllerOf(hand, info);
            // Falls back to VRSystem's manager for the hand when the controller info has none.
            IControllerManager controllerManager = controller != null && controller.controlManager != null
                ? controller.controlManager
                : (hand == Hand.LEFT ? VRSystem.instance.LeftControllerManager : VRSystem.instance.RightControllerManager);
            if (controllerManager != null)
            {
                controllerManager.HapticPulse(hoverHapticPulseTime);
            }
        }

        protected virtual void CustomHoverEnter(Hand hand, InputInfo info)
        {
        }

        protected virtual void CustomHoverExit(Hand hand, InputInfo info)
        {
        }
    }
}
