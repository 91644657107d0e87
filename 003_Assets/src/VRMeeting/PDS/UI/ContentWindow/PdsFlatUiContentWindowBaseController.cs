using UnityEngine;
using VRMeeting.Data;
using VRMeeting.NORVATEC.UI;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// Base of the flat (decoration) form of a content window: keeps the window it belongs to, its published data,
    /// the view with the option buttons and the transform manipulator the owner moves it with.
    /// </summary>
    public class PdsFlatUiContentWindowBaseController : MonoBehaviour
    {
        /// <summary>
        /// Base of the flat form of a content window. It keeps the parent window, the published
        /// window data and the manipulator it is moved with.
        /// </summary>
        [SerializeField] protected PdsFlatUiContentWindowBaseView view;
        [SerializeField] protected NORVATECArObjIntersectDetector arObjIntersectDetector;

        protected PDSUiStackObj parentWindow;
        protected PublishedContentWindowData myPublishedContentWindowData;
        protected PDSTransformManipulater transformManipulater;
        /// <summary>
        /// True while the local user is moving, rotating or scaling this window.
        /// </summary>
        protected bool isDragging = false;

        public PDSUiStackObj ParentWindow => parentWindow;

        public PDSTransformManipulater TransformManipulater => transformManipulater;

        public bool IsDragging => isDragging;

        public virtual void SetParentWindow(PDSUiStackObj inParentWindow)
        {
            parentWindow = inParentWindow;
        }

        public virtual void SetPublishedContentWindowData(PublishedContentWindowData inData)
        {
            myPublishedContentWindowData = inData;
            if (null != view)
            {
                view.SetParentWindowData(inData);
            }
        }

        /// <summary>
        /// While a local drag runs, received transforms are dropped. The scale given here is
        /// written as localScale.
        /// </summary>
        public virtual void UpdateTransformWithScale(Vector3 inPos, Quaternion inRot, Vector3 inScale)
        {
            if (isDragging)
            {
                // the local drag wins over the received transform
                return;
            }
            transform.position = inPos;
            transform.rotation = inRot;
            transform.localScale = inScale;
        }
    }
}
