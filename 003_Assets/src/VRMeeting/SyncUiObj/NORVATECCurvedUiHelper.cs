/*
 * Places this object on a curved canvas and sizes its BoxCollider from a target rect. The base
 * PDSUGUIHelper works out the target's center in flat canvas space and the fixed offset to this
 * object. The override then passes that flat point through CurvedUISettings to get a curved world
 * position and a surface normal. The CurvedUISettings reference is searched for among the parents
 * when it is not assigned, and it also supplies baseCanvasRect. It must be set before
 * UpdateCorvedObjs runs.
 */
using CurvedUI;
using BRARIBEX.UnityPlugin.Vive;
using Michsky.MUIP;
using UnityEngine;
using UnityEngine.UI;


namespace VRMeeting.SyncUiObj
{
    /// <summary>
    /// 在走CurvedUi的流程最後執行修改牆上物件碰撞箱的大小
    /// </summary>
    public class NORVATECCurvedUiHelper : PDSUGUIHelper
    {
        [SerializeField]
        CurvedUISettings curvedUiSettings;
        GameObject testObj;
        GameObject testObjCurved;

        bool isDebug = false;

        private void Awake()
        {
            boxCollider = GetComponent<BoxCollider>();
        }

        protected override void Start()
        {
            Debug.Log("[NORVATECCurvedUiHelper][Start][Enter]");

            // Resolved before base.Start so that the base update, which ends in UpdateCorvedObjs,
            // finds both the settings and baseCanvasRect.
            if (null == curvedUiSettings)
            {
                FindParentSettings();
            }

            base.Start();
        }

        public override void UpdateCorvedObjs()
        {
            Vector3 oriPos = GetLocalPosByBaseCanvas(targetRect);
            Vector3 currentPos = oriPos + offset;

            Vector3 curvedPos = curvedUiSettings.CanvasToCurvedCanvas(currentPos);
            Vector3 normal = curvedUiSettings.CanvasToCurvedCanvasNormal(currentPos);

            transform.position = curvedPos;
            // The object faces along the curved surface normal, and passing transform.up as the up
            // hint keeps it from rolling around that axis.
            transform.rotation = Quaternion.LookRotation(normal, transform.up);

            // v still holds targetRect's world corners from the GetLocalPosByBaseCanvas call
            // above, in the order bottom-left, top-left, top-right. So height is the left edge and
            // width is the top edge, both measured in flat canvas units rather than along the
            // curve.
            Vector3 a = baseCanvasRect.InverseTransformPoint(v[0]);
            Vector3 b = baseCanvasRect.InverseTransformPoint(v[1]);
            Vector3 c = baseCanvasRect.InverseTransformPoint(v[2]);

            height = Vector3.Distance(a, b);
            width = Vector3.Distance(b, c);
            if (UpdateBoxSize)
            {
                boxCollider.size = new Vector3(width, height, boxCollider.size.z);
            }

            if (isDebug)
            {
                Vector3 center = GetRectTransCenter(targetRect);

                ShowDebugInfo(center, curvedPos, normal);
            }
        }

        void ShowDebugInfo(Vector3 center, Vector3 curvedPos, Vector3 normal)
        {
            if (testObj == null)
            {
                testObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
                testObj.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            }
            testObj.transform.position = center;
            if (testObjCurved == null)
            {
                testObjCurved = GameObject.CreatePrimitive(PrimitiveType.Cube);
                testObjCurved.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            }
            testObjCurved.transform.position = curvedPos;
            testObjCurved.transform.rotation = Quaternion.LookRotation(normal);
        }

        /// <summary>
        /// forceNew repeats the search even when a reference is cached. When no ancestor has
        /// CurvedUISettings this returns null and leaves baseCanvasRect unchanged.
        /// </summary>
        public CurvedUISettings FindParentSettings(bool forceNew = false)
        {
            if (curvedUiSettings == null || forceNew)
            {
                curvedUiSettings = GetComponentInParent<CurvedUISettings>();
                if (curvedUiSettings == null)
                {
                    return null;
                }
                baseCanvasRect = curvedUiSettings.GetComponent<RectTransform>();
            }

            return curvedUiSettings;
        }
    }
}
