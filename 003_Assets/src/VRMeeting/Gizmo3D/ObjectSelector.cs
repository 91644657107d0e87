using CommonComponent;
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    // Sits on a laser pointer; keeps what the pointer points at: the hit point and the gizmo of the pointed object.
    public class ObjectSelector : MonoBehaviour
    {
        public Transform handTransform;

        private Hand hand = Hand.RIGHT;
        private ILaserPointer laserPointer;
        private bool isPointerValid;
        private Vector3 hitPoint = Vector3.zero;
        private GizmoManager selectedGizmosManager;

        public bool IsPointerValid { get { return isPointerValid; } }
        public Vector3 HitPoint { get { return hitPoint; } }
        public GizmoManager SelectedGizmosManager { get { return selectedGizmosManager; } }

        public void Initialize(Hand inHand)
        {
            hand = inHand;
            // Unbinding first lets Initialize run again without leaving handlers on the old
            // pointer or adding them twice.
            UnbindPointer();
            laserPointer = GetComponent<ILaserPointer>();
            BindPointer();
        }

        private void OnDestroy()
        {
            UnbindPointer();
        }

        private void BindPointer()
        {
            if (null == laserPointer)
            {
                return;
            }
            laserPointer.PointerIn += OnPointerHover;
            laserPointer.PointerHover += OnPointerHover;
            laserPointer.PointerOut += OnPointerOut;
        }

        private void UnbindPointer()
        {
            if (null == laserPointer)
            {
                return;
            }
            laserPointer.PointerIn -= OnPointerHover;
            laserPointer.PointerHover -= OnPointerHover;
            laserPointer.PointerOut -= OnPointerOut;
            laserPointer = null;
        }

        private void OnPointerHover(object sender, LaserPointerEventArgs eventArgs)
        {
            // Events with no target or from the other hand are ignored, so a selector keeps only
            // its own hand's state.
            if (null == eventArgs || null == eventArgs.target || eventArgs.handId != hand)
            {
                return;
            }
            isPointerValid = true;
            Transform tempOrigin = (null != handTransform) ? handTransform : transform;
            // The hit point is rebuilt along the origin's forward ray. For example, an origin at
            // (0,1,0) facing +z with distance 2 gives (0,1,2).
            hitPoint = tempOrigin.position + tempOrigin.forward * eventArgs.distance;
            // This is null when neither the target nor any parent has a GizmoManager.
            selectedGizmosManager = eventArgs.target.GetComponentInParent<GizmoManager>();
        }

        private void OnPointerOut(object sender, LaserPointerEventArgs eventArgs)
        {
            // Null args still clear the selection; only an event from the other hand is ignored.
            if (null != eventArgs && eventArgs.handId != hand)
            {
                return;
            }
            isPointerValid = false;
            selectedGizmosManager = null;
        }
    }
}
