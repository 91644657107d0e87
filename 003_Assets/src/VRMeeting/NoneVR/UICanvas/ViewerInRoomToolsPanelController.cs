using System;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    // The tools panel of the viewer's control bar; tells the bar when it is shown or hidden.
    public class ViewerInRoomToolsPanelController : MonoBehaviour
    {
        public Action<bool> panelVisibleCallback = null;

        /// <summary>
        /// Follows activeInHierarchy, so an inactive parent makes this false even while the panel
        /// object itself is active.
        /// </summary>
        public bool IsPanelVisible => gameObject.activeInHierarchy;

        /// <summary>
        /// Fires on every enable and disable, including the first enable, so the callback must be
        /// set before the panel is shown.
        /// </summary>
        private void OnEnable()
        {
            panelVisibleCallback?.Invoke(true);
        }

        private void OnDisable()
        {
            panelVisibleCallback?.Invoke(false);
        }
    }
}
