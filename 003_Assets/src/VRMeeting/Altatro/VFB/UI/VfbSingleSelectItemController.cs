using System;
using UnityEngine;

namespace VRMeeting.Altatro.VFB.UI {
    // One selectable item of a VFB select ui (an org, a container...): holds its data and reports clicks.
    public class VfbSingleSelectItemController : MonoBehaviour {
        [SerializeField]
        protected VfbSingleSelectItemView view;

        protected object data;

        private Action<VfbSingleSelectItemController> clickCb;

        /// <summary>
        /// Overrides call this first, so GetData returns the new data before they read it.
        /// </summary>
        public virtual void SetData(object inData) {
            data = inData;
        }

        public object GetData() {
            return data;
        }

        /// <summary>
        /// Only one callback is kept, and registering again replaces it.
        /// </summary>
        public void RegisterClickCb(Action<VfbSingleSelectItemController> inCb) {
            clickCb = inCb;
        }

        public void SetSelected(bool inSelected) {
            // Without a view the selection is not shown, but clicks still work.
            if (null == view) {
                return;
            }
            if (inSelected) {
                view.SetToggleOn();
            } else {
                view.SetToggleOff();
            }
        }

        // Called by the item's button.
        public void OnItemClick() {
            clickCb?.Invoke(this);
        }
    }
}
