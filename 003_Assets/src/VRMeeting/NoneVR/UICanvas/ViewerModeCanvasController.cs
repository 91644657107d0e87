/*
 * Base for viewer-mode canvas controllers. It holds an optional UI root object and an integer uiId
 * that subclasses assign.
 */
using SmartLocalization;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public abstract class ViewerModeCanvasController: MenuController
    {
        // Serialized fields
        [SerializeField] private GameObject uiRootObject;

        // States
        public int uiId { get; protected set; }

        /// <summary>
        /// A null root or an unchanged state makes this a no-op.
        /// </summary>
        public virtual void SetUiRootActive(bool value)
        {
            if (uiRootObject != null && uiRootObject.activeSelf != value)
            {
                uiRootObject.SetActive(value);
            }
        }
    }
}
