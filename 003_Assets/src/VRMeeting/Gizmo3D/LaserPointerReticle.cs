/*
 * Shows a reticle where a controller's laser pointer hovers over an object with a
 * TransformControl, and hides it otherwise. The chosen hand's pointer is looked up each frame
 * until found, then its hover and out events drive the reticle.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    public class LaserPointerReticle : MonoBehaviour
    {
        [SerializeField] private GameObject reticleObj;
        /// <summary>
        /// Only read while no pointer is bound, so later changes are ignored.
        /// </summary>
        [System.NonSerialized, HideInInspector] public Hand hand = Hand.RIGHT;

        private ILaserPointer laserPointer;

        private void Start()
        {
            if (reticleObj.activeSelf)
            {
                reticleObj.SetActive(false);
            }
        }

        private void Update()
        {
            // Retried each frame because the controller's pointer may not exist yet.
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
                    laserPointer.PointerOut += OnPointerOut;
                }
            }
        }

        private void OnDestroy()
        {
            // Unbinding stops events from reaching a destroyed component.
            if (null != laserPointer)
            {
                laserPointer.PointerHover -= OnPointerHover;
                laserPointer.PointerOut -= OnPointerOut;
            }
        }

        private void OnPointerOut(object sender, LaserPointerEventArgs eventArgs)
        {
            // Leaving other objects keeps the reticle as it is; only leaving a TransformControl or
            // a null target hides it.
            if (null == eventArgs.target || null != eventArgs.target.gameObject.GetComponent<TransformControl>()) reticleObj.SetActive(false);
        }
        private void OnPointerHover(object sender, LaserPointerEventArgs eventArgs)
        {
            if (null != eventArgs.target.gameObject.GetComponent<TransformControl>())
            {
                reticleObj.SetActive(true);
                UpdatePosition(eventArgs.distance);
            }
            else
            {
                reticleObj.SetActive(false);
            }
        }

        private void UpdatePosition(float _distance)
        {
            // Moves this object along the pointer ray: origin (0,1,0), forward (0,0,1) and
            // distance 2 give (0,1,2).
            transform.position = laserPointer.transform.position + laserPointer.transform.forward * _distance;
        }
    }
}
