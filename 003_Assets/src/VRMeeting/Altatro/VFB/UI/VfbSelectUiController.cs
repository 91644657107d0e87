using UnityEngine;

namespace VRMeeting.Altatro.VFB.UI {
    // Base controller of the VFB select uis.
    public class VfbSelectUiController : MonoBehaviour {
        [SerializeField]
        protected VfbSelectUiView view;

        /// <summary>
        /// Destroys the whole ui object. The view and the items it generated go with it.
        /// </summary>
        public void Close() {
            Destroy(gameObject);
        }
    }
}
