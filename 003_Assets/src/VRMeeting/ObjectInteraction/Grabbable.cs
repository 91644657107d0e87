/*
 * Attaches an object, or a chosen target transform, to the controller or tracked hand that presses
 * on it. It hides the object's meshes while held and returns it to its first parent on release.
 * OnButtonPressDown toggles: a press by the holding hand releases, a press by the other hand takes
 * over, and a press with no holder grabs. A hover exit by the holding hand also releases.
 * OnStartGrab and OnEndGrab fire on every attach and release.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;

namespace VRMeeting.ObjectInteraction
{
    public class Grabbable : MonoBehaviour
    {
        public delegate void GrabEvent(Grabbable grabbable);
        public event GrabEvent OnStartGrab;
        public event GrabEvent OnEndGrab;
        /// <summary>
        /// The transform that gets reparented; Awake falls back to this object when none is set.
        /// </summary>
        [SerializeField]
        private Transform grabbableTargetTransform;
        /// <summary>
        /// Parent at Awake; restored by each release.
        /// </summary>
        private Transform originParent;
        private bool isLeftGrabbing;
        private bool isRightGrabbing;
        /// <summary>
        /// Filled once in Awake, so renderers added later are not hidden during a grab.
        /// </summary>
        private List<MeshRenderer> meshList = new List<MeshRenderer>();

        public bool IsGrabbing {
            get {
                return isLeftGrabbing || isRightGrabbing;
            }
        }

        #region MonoBehaviour implement

        private void Awake()
        {
            // Makes the target's Rigidbody, added if missing, kinematic and free of gravity so it
            // simply follows its parent. Renderers are gathered from this object and its children,
            // which can differ from the target's when a separate target is set.
            if (grabbableTargetTransform == null)
            {
                grabbableTargetTransform = gameObject.transform;
            }
            originParent = grabbableTargetTransform.parent;

            // 将被抓到的物体本身的physics性质置于： 不受重力
            Rigidbody rigidbody = grabbableTargetTransform.gameObject.GetComponent<Rigidbody>();
            if (rigidbody == null)
            {
                rigidbody = grabbableTargetTransform.gameObject.AddComponent<Rigidbody>();
            }
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;

            // 收集子物体的MeshRenderer
            MeshRenderer[] childrenMeshRenderers = GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in childrenMeshRenderers)
            {
                meshList.Add(renderer);
            }
        }

        #endregion

        #region Event callback

        /// <summary>
        /// Example: right holds and left presses. The right flag is cleared and the object is
        /// released (OnEndGrab), then it is grabbed by the left hand (OnStartGrab).
        /// </summary>
        public void OnButtonPressDown(Hand hand, InputInfo info)
        {
            Debug.Log("[Grabbable][OnButtonPressDown]");

            // Lookup used only for the log line below.
            if (GetControlOfHand(hand, info).collider != null)
            {
                Debug.Log("[Grabbable][OnButtonPressDown] This object = " + GetControlOfHand(hand, info).collider.gameObject.name);
            }

            if (hand == Hand.LEFT)
            {
                if (isLeftGrabbing)
                {
                    isLeftGrabbing = false;
                    ReleaseHand(hand);
                }
                else
                {
                    if (isRightGrabbing)
                    {
                        isRightGrabbing = false;
                        ReleaseHand(hand);
                    }
                    isLeftGrabbing = true;
                    OnGrab(hand, info);
                }
            }
            else
            {
                if (isRightGrabbing)
                {
                    isRightGrabbing = false;
                    ReleaseHand(hand);
                }
                else
                {
                    if (isLeftGrabbing)
                    {
                        isLeftGrabbing = false;
                        ReleaseHand(hand);
                    }
                    isRightGrabbing = true;
                    OnGrab(hand, info);
                }
            }
        }

        /// <summary>
        /// Only logs. A release happens through a second press or a hover exit, not through button
        /// release.
        /// </summary>
        public void OnPressUpNoMatterHovering(Hand hand)
        {
            Debug.Log("[Grabbable][OnPressUpNoMatterHovering]");
        }

        private void OnGrab(Hand hand, InputInfo info)
        {
            Debug.Log("[Grabbable][OnGrab]" + hand.ToString());

            // Can be null when the input has neither a controller nor a hand object, which moves
            // the target to the scene root.
            grabbableTargetTransform.parent = GetInteractiveTransform(hand, info);
            SetMeshRendererEnable(false);
            if (OnStartGrab != null)
            {
                OnStartGrab(this);
            }
        }

        private void ReleaseHand(Hand hand)
        {
            Debug.Log("[Grabbable][ReleaseHand]" + hand.ToString());

            grabbableTargetTransform.parent = originParent;
            SetMeshRendererEnable(true);
            if (OnEndGrab != null)
            {
                OnEndGrab(this);
            }
        }

        #endregion

        #region Event showing implementation

        // 进入手柄的影响范围: hover中
        public void OnEverySingleHandHoverEnter(Hand inHand, InputInfo inInfo)
        {
            // Gives a short haptic pulse on entering hover. Tracked hands get none, because only a
            // controller manager is pulsed.
            ControllerInfo controllerInfo = GetControlOfHand(inHand, inInfo);
            HapticPulse(controllerInfo);
        }

        public void OnEverySingleHandHoverExit(Hand inHand, InputInfo inInfo)
        {
            Debug.Log("[Grabbable][OnEverySingleHandHoverExit] inHand = " + inHand.ToString());

            // Only the hand currently holding the object releases it on exit; exits by the other
            // hand are ignored.
            if (inHand == Hand.LEFT && isLeftGrabbing)
            {
                isLeftGrabbing = false;
                ReleaseHand(inHand);
            }
            else if (inHand == Hand.RIGHT && isRightGrabbing)
            {
                isRightGrabbing = false;
                ReleaseHand(inHand);
            }
        }

        private ControllerInfo GetControlOfHand(Hand hand, InputInfo info)
        {
            if (hand == Hand.LEFT)
            {
                return info.LeftControl;
            }
            return info.RightControl;
        }

        private Transform GetInteractiveTransform(Hand hand, InputInfo info)
        {
            // Prefers the controller object and falls back to the tracked hand object. If neither
            // exists, it logs an error and returns null.
            ControllerInfo controlInfo = GetControlOfHand(hand, info);
            if (controlInfo.controlManager != null)
            {
                return controlInfo.controlManager.ControllerObj.transform;
            }

            if (controlInfo.handManager != null)
            {
                return controlInfo.handManager.HandObj.transform;
            }

            Debug.LogError("Both controller manager and hand manager are null in ControllerInfo.");
            return null;
        }

        private void HapticPulse(ControllerInfo controllerInfo)
        {
            if (controllerInfo.controlManager != null)
            {
                controllerInfo.controlManager.HapticPulse(0.05f);
            }
        }

        private void SetMeshRendererEnable(bool isEnable)
        {
            // Toggles every renderer gathered in Awake, including any on this object itself.
            foreach(MeshRenderer renderer in meshList)
            {
                renderer.enabled = isEnable;
            }
        }
        #endregion
    }
}
