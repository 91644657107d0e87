/*
 * Keeps an object tied to a target RectTransform, measured in the local space of baseCanvasRect.
 * On enable and on Start, when AutoUpdateCurveObjs is set, a coroutine waits for the end of the
 * frame. It records this object's own center once and the target's center each time, stores their
 * difference as offset, then calls the virtual UpdateCorvedObjs, which here only sizes the
 * BoxCollider from the target's corners. GetRectTransCenter writes the shared corner array v,
 * which UpdateCorvedObjs reads afterwards, so the corner reads depend on that call coming first.
 */
using CommonComponent;
using BRARIBEX.UnityPlugin.Vive;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用來幫助維護UGUI的配置
/// </summary>
namespace VRMeeting.SyncUiObj
{
    /// <summary>
    /// 用於"其他"物件根據牆上RectTransform變化而對應調整Transform的Position、Scale
    /// </summary>
    public class PDSUGUIHelper : MonoBehaviour
    {
        #region private Variables
        [SerializeField]
        protected bool AutoUpdateCurveObjs = true;
        [SerializeField]
        protected RectTransform baseCanvasRect;
        [SerializeField]
        protected RectTransform targetRect;
        [SerializeField]
        protected bool UpdateBoxSize;

        protected float width;
        protected float height;
        protected BoxCollider boxCollider;
        /// <summary>
        /// Scratch buffer for GetWorldCorners, reused across calls; it holds the corners of
        /// whichever rect was measured last.
        /// </summary>
        protected Vector3[] v = new Vector3[4];
        protected Vector3 oriThisRectPos = Vector3.zero;
        protected Vector3 offset;
        #endregion


        /// <summary>
        /// Once this is true, oriThisRectPos is never re-measured, so later moves of this object's
        /// own rect don't change offset.
        /// </summary>
        protected bool isGetRectPos = false;
        public float Width
        {
            get { return width; }
        }

        public float Height
        {
            get { return height; }
        }


        private void Awake()
        {
            boxCollider = GetComponent<BoxCollider>();
        }

        protected virtual void Start()
        {
            Debug.Log("[PDSUGUIHelper][Start][Enter]");

            if (AutoUpdateCurveObjs)
            {
                UpdateCurveObjs();
            }

            Debug.Log("[PDSUGUIHelper][OnEnable][Leave]");
        }

        private void OnEnable()
        {
            // On first activation both OnEnable and Start queue an update, and each coroutine
            // computes the same offset.
            if (AutoUpdateCurveObjs)
            {
                UpdateCurveObjs();
            }
        }

        public virtual void UpdateCurveObjs()
        {
            // Unity cannot start a coroutine on an inactive object, so the update is skipped;
            // OnEnable runs it once the object is active again.
            if(!gameObject.activeInHierarchy)
            {
                return;
            }
            base.StartCoroutine(UpdateCurvedObjsCoroutine());
        }

        IEnumerator UpdateCurvedObjsCoroutine()
        {
            yield return new WaitForEndOfFrame();

            Vector3 oriPos = GetLocalPosByBaseCanvas(targetRect);

            if (!isGetRectPos)
            {
                oriThisRectPos = GetLocalPosByBaseCanvas(GetComponent<RectTransform>());
                isGetRectPos = true;
            }
            // E.g. an own center of (100, 50, 0) and a target center of (80, 50, 0) give an offset
            // of (20, 0, 0). If the target later moves to (80, -30, 0), subclasses place this
            // object at (100, -30, 0).
            offset = oriThisRectPos - oriPos;

            Debug.Log(string.Format("UpdateCorvedObjs: offset : {0}", offset));
            UpdateCorvedObjs();
        }

        public virtual void UpdateCorvedObjs()
        {
            Vector3 oriPos = GetLocalPosByBaseCanvas(targetRect);
            Debug.Log(string.Format("UpdateCorvedObjs GetLocalPosByBaseCanvas oriPos:{0}", oriPos));
            Vector3 currentPos = oriPos + offset;

            // The GetLocalPosByBaseCanvas call above has just filled v with the target's corners,
            // so these are its bottom-left, top-left and top-right corners.
            Vector3 a = baseCanvasRect.InverseTransformPoint(v[0]);
            Vector3 b = baseCanvasRect.InverseTransformPoint(v[1]);
            Vector3 c = baseCanvasRect.InverseTransformPoint(v[2]);

            height = Vector3.Distance(a, b);
            width = Vector3.Distance(b, c);
            if (UpdateBoxSize)
            {
                boxCollider.size = new Vector3(width, height, boxCollider.size.z);
            }
        }

        protected Vector3 GetLocalPosByBaseCanvas(RectTransform rectTrans)
        {
            Vector3 center = GetRectTransCenter(rectTrans);
            Debug.Log(string.Format("UpdateCorvedObjs GetLocalPosByBaseCanvas GetRectTransCenter center:{0}", center));
            Vector3 oriPos = baseCanvasRect.InverseTransformPoint(center);
            Debug.Log(string.Format("UpdateCorvedObjs GetLocalPosByBaseCanvas InverseTransformPoint oriPos:{0}", oriPos));

            return oriPos;
        }

        protected Vector3 GetRectTransCenter(RectTransform rectTrans)
        {
            // Get rect transform  Height & Width
            rectTrans.GetWorldCorners(v);
            Debug.Log(string.Format("UpdateCorvedObjs GetLocalPosByBaseCanvas GetRectTransCenter GetWorldCorners v:{0}", v));
            Vector3 center = (v[0] + v[2]) / 2;
            return center;
        }

        public virtual Vector3 GetBoxSize()
        {
            return boxCollider.size;
        }

        public virtual void SetBoxSize(Vector3 newSize)
        {
            boxCollider.size = newSize;
        }
    }
}
