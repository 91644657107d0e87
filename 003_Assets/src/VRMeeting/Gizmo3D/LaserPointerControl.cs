/*
 * Drives one hand's laser pointer against the selected gizmo, using the ObjectSelector on the same
 * object. Each frame it hides the laser and reticle while this hand drags a gizmo handle. It also
 * works out whether the hand has come within the configured turn-off distance of the handles. On a
 * change between two frames it raises HandCloseGizmoEvent or HandLeaveGizmoEvent. The pointer is
 * looked up lazily from the VR system and subscribed to once. Its hover callback keeps
 * PointedPosition at the point where the ray hits.
 */
using UnityEngine;
using VRMeeting.Events.Gizmo3D;
using CommonComponent;

namespace VRMeeting.Gizmo3D
{
    [RequireComponent(typeof(ObjectSelector))]
    public class LaserPointerControl : MonoBehaviour
    {
        public Transform HandTransform;
        public Hand hand = Hand.RIGHT;

        Vector3 pointedPosition = Vector3.zero;
        public Vector3 PointedPosition { get => pointedPosition; }

        public Renderer laserPointerRenderer;
        public Renderer reticleRenderer;

        /// <summary>
        /// Current and previous frame's "hand is near the gizmo handles" flags. Comparing the two
        /// turns a level into one-shot close/leave events.
        /// </summary>
        bool isClosingGizmoHandles;
        bool prevIsClosingGizmoHandles;

        ILaserPointer laserPointer;

        ObjectSelector objectSelector;

        private void Awake()
        {
            objectSelector = this.gameObject.GetComponent<ObjectSelector>();
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (objectSelector.IsPointerValid)
            {
                var gizmoManager = objectSelector.SelectedGizmosManager;
                if (null != gizmoManager)
                {
                    // ギズモハンドルを掴みつつ、引いて閉じるとき非表示
                    if (gizmoManager.IsDragging && (int)gizmoManager.DragHand == (int)hand)
                    {
                        SetLaserPointerVisibility(false);
                    }
                    else
                    {
                        SetLaserPointerVisibility(true);
                    }

                    // ギズモハンドルを掴んでいるときは判定しない
                    if (gizmoManager.IsDragging)
                    {
                        // While any hand drags, the frame ends here. The close/leave events and
                        // the pointer lookup below are skipped until the drag ends.
                        return;
                    }


                    // When the gizmo object is inactive, isClosingGizmoHandles keeps its last
                    // value, so no event fires for that frame.
                    if (gizmoManager.gameObject.activeSelf)
                    {
                        isClosingGizmoHandles = gizmoManager.CheckHandlesLessThanDistance(HandTransform.position, Gizmo3DParamsSettings.Instance.laserPointerSettings.turnOffDistance, hand);
                    }
                }
                else
                {
                    isClosingGizmoHandles = false;
                }


            }
            else
            {
                // With no valid pointer only the reticle is hidden. The laser renderer keeps its
                // last visibility.
                isClosingGizmoHandles = false;
                if (null != reticleRenderer)
                {
                    reticleRenderer.enabled = false;
                }
            }

            // Edge detection: false→true raises the close event once and true→false raises the
            // leave event once. Frames with no change raise nothing.
            if (false == prevIsClosingGizmoHandles && true == isClosingGizmoHandles)
            {
                EventBus.TriggerEvent(new HandCloseGizmoEvent(hand));
            }
            else if (true == prevIsClosingGizmoHandles && false == isClosingGizmoHandles)
            {
                EventBus.TriggerEvent(new HandLeaveGizmoEvent(hand));
            }
            prevIsClosingGizmoHandles = isClosingGizmoHandles;

            // The controller pointer may not exist yet, so this lookup is retried every frame
            // until one is found. After that the handler is attached exactly once.
            if (null == laserPointer)
            {
                if (Hand.LEFT == hand)
                {
                    laserPointer = VRSystem.instance.LeftControllerManager.Pointer;
                }
                else if (Hand.RIGHT == hand)
                {
                    laserPointer = VRSystem.instance.RightControllerManager.Pointer;
                }
                if (null != laserPointer)
                {
                    laserPointer.PointerHover += OnPointerHover;
                }
            }
        }

        private void OnDestroy()
        {
            // Detaches the hover handler so the pointer does not keep calling into a destroyed
            // component.
            if (null != laserPointer)
            {
                laserPointer.PointerHover -= OnPointerHover;
            }
        }

        void SetLaserPointerVisibility(bool _visibility)
        {
            if (null != laserPointerRenderer)
            {
                laserPointerRenderer.enabled = _visibility;
            }
            if (null != reticleRenderer)
            {
                reticleRenderer.enabled = _visibility;
            }
        }

        private void OnPointerHover(object sender, LaserPointerEventArgs eventArgs)
        {
            if (objectSelector.IsPointerValid)
            {
                // Hit point = pointer origin + forward × hit distance. Example: origin (0,1,0),
                // forward (0,0,1), distance 2 gives (0,1,2).
                pointedPosition = laserPointer.transform.position + laserPointer.transform.forward * eventArgs.distance;
            }
        }
    }
}
