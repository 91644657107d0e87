/*
 * Lets an annotation switch its own collider on and off and exposes a read-only IsScaling flag.
 * Its hover handlers do nothing.
 */
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.Annotation;
using CommonComponent;
using UnityEngine.UI;

namespace VRMeeting.Menu.Annotation
{
    public class AnnotationScaleHelper : MonoBehaviour
    {
        [SerializeField]
        private AnnotationMenuController menuController;

        private bool isScaling;

        private Collider selfCollider;

        public bool IsScaling
        {
            get
            {
                return isScaling;
            }
        }

        private void Awake()
        {
            // Cached once; if the GameObject has no Collider, SetEnableColliders becomes a no-op.
            selfCollider = GetComponent<Collider>();
        }

        /// <summary>
        /// Toggles only this GameObject's own collider, not those of its children.
        /// </summary>
        public void SetEnableColliders(bool inEnable)
        {
            if (null != selfCollider)
            {
                selfCollider.enabled = inEnable;
            }
        }

        public void OnEverySingleHandHoverEnter(Hand inHand, InputInfo inInfo)
        {

        }
        public void OnEverySingleHandHoverExit(Hand inHand, InputInfo inInfo)
        {

        }
        public void OnEverySingleHandHoverStay(Hand inHand, InputInfo inInfo)
        {
        }
    }
}
