/*
 * Keeps a drawing pen and a whiteboard surface in step, and tracks the lines attached to the
 * board. While the pen is in the zone, each frame measures the nib's signed distance from the
 * plane of `lineAnchorTransform`. That distance drives the touch state, which sends haptic pulses
 * and `WhiteboardTouchEvent`s. The nib is then projected onto the plane to place a cursor clamped
 * to the board rectangle, and while touching, the controller model is shifted so the nib sits on
 * the surface. `SetDrawTool` must run before `SetEditorModeEnable`, because entering or leaving
 * the zone dereferences `drawTool` without a null check. Lines live in a dictionary keyed by
 * `lineId`, are reparented under the anchor, and share one width scale.
 */
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using Draw3D;
using VRMeeting.Events.Whiteboard;
using Logger = VRMeeting.Utils.Logger;

namespace VRMeeting.Whiteboard
{
    public class WhiteboardBoardHelper: MonoBehaviour
    {
        /// <summary>
        /// `Awake` overwrites this: it is true only outside non-VR mode. When true, the controller
        /// model is repositioned and the touch threshold tightens to 0.003.
        /// </summary>
        [SerializeField]
        private bool isUpdateController = true;
        [SerializeField]
        private Transform lineAnchorTransform;
        [SerializeField]
        private GameObject pointPrefab;
        /// <summary>
        /// When true and the pen is not touching, the cursor follows the ray along the nib
        /// direction instead of the perpendicular projection.
        /// </summary>
        [SerializeField]
        private bool isSensetiveMode = true;
        /// <summary>
        /// The Y bounds are in the local space of this transform, because the cursor is
        /// instantiated as its child; X bounds are the constants below.
        /// </summary>
        [SerializeField]
        private float BoardRectMaxY = .255f; //board's max height
        [SerializeField]
        private float BoardRectMinY = -.225f; //board's min height
        [SerializeField]
        private float lineWidthScale = 1;
        [SerializeField]
        private Color eraserColor;
        [SerializeField]
        private bool isDrawPenInZone = false;
        [SerializeField]
        private bool isDrawPenTouch = false;
        [SerializeField]
        private Hand touchedHand;
        /// <summary>
        /// Kept serialized for inspection. `fDist` is positive when the nib is on the side of the
        /// plane opposite the anchor's forward axis.
        /// </summary>
        [SerializeField]
        private float fDot = 0f;
        [SerializeField]
        private float fDist = 0f;

        /// <summary>
        /// A touch counts when `fDist` lies in [-0.1, 0.01], or [-0.1, 0.003] when the controller
        /// is updated. The cursor counts as in range for [-0.1, 4].
        /// </summary>
        [SerializeField]
        private const float fTouchMaxDist = 0.01f;
        [SerializeField]
        private const float fTouchMinDist = -0.1f;
        [SerializeField]
        private const float fZoneMaxDist = 4f;
        [SerializeField]
        private const float fZoneMinDist = -.05f;

        /// <summary>
        /// While touching, a small pulse repeats every 0.05 s after an initial big pulse; each
        /// pulse lasts 0.01 s.
        /// </summary>
        private const float VibrateInterval = 0.05f;
        private const float VibrateSmall = 0.1f;
        private const float VibrateBig = 0.5f;
        private const float VibrateDuration = 0.01f;

        /// <summary>
        /// Removing an entry only drops the reference held here; the line object itself is not
        /// touched.
        /// </summary>
        private Dictionary<string, WhiteboardLine> lineTable = new Dictionary<string, WhiteboardLine>();
        private long boardId = 0;

        private PDSDrawTool drawTool;
        private WhiteboardCursorHelper cursorHelper;
        [SerializeField]
        private Vector3 projPos;

        /// <summary>
        /// After clamping, the cursor's local z is forced to this value, so it sits at a fixed
        /// depth relative to this transform.
        /// </summary>
        private const float BoardRectZ = .025f;
        private const float BoardRectMaxX = .41f; //board's max width
        private const float BoardRectMinX = -.41f; //board's min width


        private bool enableControllerVibrate = true;
        private float nextVibrateTime = 0f;
        private const string TAG = "WhiteboardBoardHelper";

        private bool isDrawingEnable = true;

        /// <summary>
        /// Creates the single cursor instance that every later call reuses.
        /// </summary>
        void Awake()
        {
            isUpdateController = !VRSystem.instance.IsNonVRMode;
            CreatePointObj();
        }

        void Update()
        {
            // `drawTool` stays null until `SetDrawTool` is called, so nothing runs before that or
            // while out of zone.
            if (!isDrawPenInZone || drawTool == null)
            {
                return;
            }

            // Example: anchor at the origin facing +Z, nib at (0,0,-0.002) gives `fDot` -0.002 and
            // `fDist` 0.002, inside the touch band.
            Vector3 penPos = drawTool.Pen.nibPoint.position;
            Vector3 linePos = penPos - lineAnchorTransform.position;
            fDot = Vector3.Dot(linePos, lineAnchorTransform.forward);
            fDist = -fDot;

            // Touch state is updated first, so the projection and controller updates see this
            // frame's `isDrawPenTouch`.
            UpdateTouchState(fDist);
            UpdateProjPoint(penPos, fDist);
            UpdateControllerPos();
        }

        /// <summary>
        /// Update projected pos for cursor
        /// </summary>
        /// <param name="pos"></param>
        private void UpdateProjPoint(Vector3 pos, float dist)
        {
            // Touching or non-sensitive mode uses the perpendicular foot of the nib on the plane,
            // which keeps the stroke under the nib.
            if (isDrawPenTouch || !isSensetiveMode)
            {
                projPos = ProjectPointOnPlane(lineAnchorTransform.forward, lineAnchorTransform.position, pos);
            }
            else
            {
                Vector3 nibDirection = drawTool.Pen.NibDirection;
                // A nib direction parallel to the plane returns early. `projPos` is then zero, and
                // the cursor and tool flags keep their last values.
                if (!LinePlaneIntersection(out projPos, pos, nibDirection, lineAnchorTransform.forward, lineAnchorTransform.position))
                {
                    return;
                }
            }
            
            // The world position is set and the local position read back, giving coordinates in
            // this transform's space for the rectangle test.
            cursorHelper.transform.position = projPos;

            // Rect filter
            bool rectFilter = true;
            Vector3 localPos = cursorHelper.transform.localPosition;

            // Example: local x 0.5 is clamped to 0.41 and clears `rectFilter`, which hides the
            // cursor and disables both tools for this frame.
            if (localPos.x < BoardRectMinX || localPos.x > BoardRectMaxX)
            {
                localPos.x = Mathf.Clamp(localPos.x, BoardRectMinX, BoardRectMaxX);
                rectFilter = false;
            }
            if (localPos.y < BoardRectMinY || localPos.y > BoardRectMaxY)
            {
                localPos.y = Mathf.Clamp(localPos.y, BoardRectMinY, BoardRectMaxY);
                rectFilter = false;
            }
            cursorHelper.transform.localPosition = new Vector3(localPos.x, localPos.y, BoardRectZ);

            // Update cursor
            bool isCursorEnable = dist <= fZoneMaxDist && dist >= fTouchMinDist;
            // Tools are enabled only when drawing is allowed and the point is inside the
            // rectangle, and the pen is either in cursor range or touching.
            bool isDrawingCursorEnable = isDrawingEnable && rectFilter && (isCursorEnable || isDrawPenTouch);
            bool isCursorUIActive = isDrawingEnable && isCursorEnable && rectFilter;

            Color cursorColor = Color.white;
            // The pen cursor takes the pen colour and hides its UI while a stroke is in progress.
            // The eraser uses `eraserColor`. Any other mode disables both tools and the cursor.
            switch (drawTool.Mode)
            {
                case ControllerModel.Mode.DrawingPen:
                    cursorColor = drawTool.Pen.penColor;
                    if (drawTool.Pen.isDrawing)
                    {
                        isCursorUIActive = false;
                    }
                    break;
                case ControllerModel.Mode.DrawingEraser:
                    cursorColor = this.eraserColor;
                    break;
                default:
                    isDrawingCursorEnable = false;
                    isCursorUIActive = false;
                    break;
            }

            // Pen and eraser share one flag whatever the current mode is.
            drawTool.Pen.isToolEnable = isDrawingCursorEnable;
            drawTool.Eraser.isToolEnable = isDrawingCursorEnable;

            if (isDrawingCursorEnable)
            {
                // The cursor is registered again on every enabled frame, not only on entering the
                // zone.
                drawTool.Pen.AddRefObject(cursorHelper.gameObject);
                drawTool.Eraser.AddRefObject(cursorHelper.gameObject);
            }
            cursorHelper.SetCursorActive(isCursorUIActive);

            if (isCursorUIActive)
            {
                // Example: `dist` 0.3 gives 0.5, which `SetOutlineScale` then clamps to the range
                // of the cursor parts. Negative distances clamp to the minimum.
                float scale = dist / 0.6f;
                cursorHelper.SetOutlineScale(scale);
                cursorHelper.SetCursorColor(cursorColor);
            }
        }

        /// <summary>
        /// While touching, the offset projPos − nib + controller position moves the model so the
        /// nib lands on `projPos`. Example: a nib 0.002 off the plane shifts the model 0.002 along
        /// the normal. Otherwise `Vector3.zero` is passed.
        /// </summary>
        private void UpdateControllerPos()
        {
            if (!isUpdateController)
            {
                return;
            }

            var penPoint = drawTool.Pen.nibPoint;
            bool isRightHand = drawTool.activeHand == Hand.RIGHT;
            Vector3 newPos = Vector3.zero;
            if (isDrawPenTouch)
            {
                ControllerModel controller = VRMeetingControllerModelManager.instance.GetUserControllerModel(isRightHand);
                newPos = projPos - penPoint.position + controller.transform.position;
            }
            VRMeetingControllerModelManager.instance.UpdateControllerModelPos(isRightHand, newPos);
        }

        /// <summary>
        /// Has three transitions. Entering the band sends a big pulse and a touch event. Leaving it
        /// sends a release event. Staying inside repeats a small pulse each interval. Pulses depend
        /// on `Pen.isToolEnable`, which was last set by the previous frame's `UpdateProjPoint`.
        /// </summary>
        private void UpdateTouchState(float fDist)
        {
            // A tighter upper limit applies while the controller model is being snapped onto the
            // surface.
            float d = isUpdateController ? 0.003f : fTouchMaxDist;
            bool b = fDist <= d && fDist >= fTouchMinDist;
            if (b && !isDrawPenTouch)
            {
                isDrawPenTouch = true;
                // Delays the first repeating pulse by one interval after the big pulse.
                nextVibrateTime = Time.time + VibrateInterval;
                if (drawTool.Pen.isToolEnable) {
                    ControllerVibrate(touchedHand, VibrateBig);
                }
                EventBus.TriggerEvent(new WhiteboardTouchEvent(boardId, isDrawPenTouch, touchedHand, WhiteboardDevice.IsAutoDrawWithoutPressButton));
            }
            else if (!b && isDrawPenTouch)
            {
                isDrawPenTouch = false;
                EventBus.TriggerEvent(new WhiteboardTouchEvent(boardId, isDrawPenTouch, touchedHand, WhiteboardDevice.IsAutoDrawWithoutPressButton));
            }
            else if (isDrawPenTouch && Time.time >= nextVibrateTime)
            {
                nextVibrateTime = Time.time + VibrateInterval;
                if (drawTool.Pen.isToolEnable) {
                    ControllerVibrate(touchedHand, 0.1f);
                }
                
            }
        }

        /// <summary>
        /// Picks the left or right controller manager from the hand recorded by
        /// `SetEditorModeEnable`.
        /// </summary>
        private void ControllerVibrate(Hand touchedHand, float amplitude)
        {
            if (!enableControllerVibrate)
            {
                return;
            }

            IControllerManager manager = touchedHand == Hand.LEFT
                    ? VRSystem.instance.LeftControllerManager : VRSystem.instance.RightControllerManager;
            manager.HapticPulse(VibrateDuration, amplitude);
        }

        /// <summary>
        /// Example: normal (0,0,1), plane point at the origin, point (1,2,3) gives distance 3, then
        /// -3, so the result is (1,2,0). The distance is exact only for a unit normal, which a
        /// transform's `forward` is.
        /// </summary>
        private Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
        {
            float distance;
            distance = Vector3.Dot(planeNormal, (point - planePoint));

            //translate the point to form a projection
            distance *= -1;
            Vector3 translationVector = Vector3.Normalize(planeNormal) * distance;

            return point + translationVector;
        }

        /// <summary>
        /// Example: line point (0,0,-1), direction (0,0,1), plane at the origin with normal
        /// (0,0,1): numerator 1, denominator 1, length 1, result (0,0,0). A zero denominator means
        /// the line is parallel; the result is then false and the intersection is zero.
        /// </summary>
        private bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint)
        {
            float length;
            float dotNumerator;
            float dotDenominator;
            Vector3 vector;
            intersection = Vector3.zero;

            //calculate the distance between the linePoint and the line-plane intersection point
            dotNumerator = Vector3.Dot((planePoint - linePoint), planeNormal);
            dotDenominator = Vector3.Dot(lineVec, planeNormal);

            if (dotDenominator != 0.0f)
            {
                length = dotNumerator / dotDenominator;

                vector = Vector3.Normalize(lineVec) * length;

                //calculate the coordinates of the line-plane intersection point
                intersection = linePoint + vector;

                return true;
            }
            else
            {
                return false; //Line and plane don't intersect
            }

        }


        /// <summary>
        /// Spawns the cursor at this transform's pose as its child. This is what makes the cursor's
        /// `localPosition` usable by the rectangle clamp. The prefab must carry a
        /// `WhiteboardCursorHelper`.
        /// </summary>
        private void CreatePointObj()
        {
            GameObject temp = Instantiate(pointPrefab, this.gameObject.transform.position, this.gameObject.transform.rotation, this.transform);
            cursorHelper = temp.GetComponent<WhiteboardCursorHelper>();
            cursorHelper.SetCursorActive(false);
        }

        /// <summary>
        /// Sends a release event first if a touch was active, so listeners never miss the end of a
        /// touch, then leaves the zone.
        /// </summary>
        private void StopDrawing()
        {
            if (isDrawPenTouch)
            {
                isDrawPenTouch = false;
                EventBus.TriggerEvent(new WhiteboardTouchEvent(boardId, isDrawPenTouch, touchedHand, WhiteboardDevice.IsAutoDrawWithoutPressButton));
            }
            SetDrawPenInZone(false);
        }

        /// <summary>
        /// Does nothing if the state is unchanged. Entering registers the cursor with both tools
        /// and enables them; leaving unregisters it and disables them. In VR mode it also resets
        /// the controller model offset to zero.
        /// </summary>
        private void SetDrawPenInZone(bool isInZone)
        {
            if (isDrawPenInZone == isInZone)
            {
                return;
            }
            isDrawPenInZone = isInZone;
            cursorHelper.SetCursorActive(isInZone);

            if (isInZone)
            {
                drawTool.Pen.AddRefObject(cursorHelper.gameObject);
                drawTool.Eraser.AddRefObject(cursorHelper.gameObject);
            }
            else
            {
                drawTool.Pen.RemoveRefObject(cursorHelper.gameObject);
                drawTool.Eraser.RemoveRefObject(cursorHelper.gameObject);
            }
            drawTool.Pen.isToolEnable = isInZone;
            drawTool.Eraser.isToolEnable = isInZone;

            if (isUpdateController)
            {
                bool isRightHand = drawTool.activeHand == Hand.RIGHT;
                VRMeetingControllerModelManager.instance.UpdateControllerModelPos(isRightHand, Vector3.zero);
            }
        }

        #region Public methods

        public void Initialize(long boardId)
        {
            this.boardId = boardId;
        }

        public void SetEditorModeEnable(Hand touchedHand, bool isEnable)
        {
            Debug.Log(string.Format("[{0}::SetEditorModeEnable] boardId:{1} touchedHand:{2} isEnable:{3}", TAG, boardId, touchedHand, isEnable));

            // The stored hand selects the haptic controller and is sent with every touch event.
            this.touchedHand = touchedHand;
            if (isEnable)
            {
                SetDrawPenInZone(true);
            }
            else
            {
                StopDrawing();
            }
        }

        /// <summary>
        /// Rejects deleting or invalid lines. If the id already exists, the entry is replaced, and
        /// an error is logged only when the old line is still live. The old object is not detached
        /// here, and a replacement never sets its local position.
        /// </summary>
        public void AddLine(WhiteboardLine line, bool setLocalPos)
        {
            if (line.IsDeleting || !line.IsValid)
            {
                Debug.LogError("[WhiteboardBoardHelper::AddLine] Line is deleted or invalid! lineId:" + line.lineId);
                return;
            }

            if (lineTable.ContainsKey(line.lineId))
            {
                var other = lineTable[line.lineId];
                if (other != null && !other.IsDeleting && other.IsValid)
                {
                    Debug.LogError("[WhiteboardBoardHelper::AddLine] Add duplicate line:" + other.lineId);
                }
                lineTable.Remove(line.lineId);
                setLocalPos = false;
            }

            line.SetAttachParent(lineAnchorTransform, false, setLocalPos);
            line.SetLineWidthScale(lineWidthScale);
            lineTable.Add(line.lineId, line);
        }

        /// <summary>
        /// Same rules as `AddLine`, but local position is never set. Invalid entries are skipped
        /// while the rest of the list continues.
        /// </summary>
        public void AddLines(List<WhiteboardLine> lineList)
        {
            foreach (var line in lineList)
            {
                if (line.IsDeleting || !line.IsValid)
                {
                    Debug.LogError("[WhiteboardBoardHelper::AddLines] Line is deleted or invalid! lineId:" + line.lineId);
                    continue;
                }

                if (lineTable.ContainsKey(line.lineId))
                {
                    var other = lineTable[line.lineId];
                    if (other != null && !other.IsDeleting && other.IsValid)
                    {
                        Debug.LogError("[WhiteboardBoardHelper::AddLines] Add duplicate line:" + other.lineId);
                    }
                    lineTable.Remove(line.lineId);
                }

                line.SetAttachParent(lineAnchorTransform, false, false);
                line.SetLineWidthScale(lineWidthScale);
                lineTable.Add(line.lineId, line);
            }
        }

        /// <summary>
        /// An unknown id only logs an error.
        /// </summary>
        public void RemoveLine(string lineId)
        {
            if (!lineTable.ContainsKey(lineId))
            {
                Debug.LogError(string.Format("[{0}::RemoveLine] Line in whiteboard not found! boardID:{1} lineID:{2}", TAG, boardId, lineId));
                return;
            }
            lineTable.Remove(lineId);
        }

        /// <summary>
        /// Empties the dictionary only; the line objects stay in the scene.
        /// </summary>
        public void ClearAllLines()
        {
            Debug.Log(string.Format("[{0}::ClearAllLines] boardId:{1}", TAG, boardId));
            lineTable.Clear();
        }

        /// <summary>
        /// Returns a new list each call, leaving out null, deleting or invalid entries.
        /// </summary>
        public List<WhiteboardLine> GetAllLines()
        {
            List<WhiteboardLine> retList = new List<WhiteboardLine>();
            foreach(var pair in lineTable)
            {
                if (pair.Value != null && !pair.Value.IsDeleting && pair.Value.IsValid)
                {
                    retList.Add(pair.Value);
                }
            }
            return retList;
        }

        public void ChangeAllLinesLayer(int layer)
        {
            Debug.Log(string.Format("[{0}::ChangeAllLinesLayer] boardId:{1} layer:{2}", TAG, boardId, layer));
            foreach (var pair in lineTable)
            {
                if (pair.Value != null && !pair.Value.IsDeleting && pair.Value.IsValid)
                {
                    pair.Value.ChangeLineLayer(layer);
                }
            }
        }

        /// <summary>
        /// The stored scale also applies to lines added later.
        /// </summary>
        public void SetLineWidthScale(float scale)
        {
            Debug.Log(string.Format("[{0}::SetLineWidthScale] lineWidthScale:{1} newValue:{2}", TAG, lineWidthScale, scale));
            lineWidthScale = scale;

            foreach (var pair in lineTable)
            {
                if (pair.Value != null && !pair.Value.IsDeleting && pair.Value.IsValid)
                {
                    pair.Value.SetLineWidthScale(scale);
                }
            }
        }

        /// <summary>
        /// Takes effect on the next frame in which the pen is not touching.
        /// </summary>
        public void SetSensitiveMode(bool isEnable)
        {
            Debug.Log(string.Format("[{0}::SetEditorModeEnable] boardId:{1} isSensetiveMode:{2} newValue:{3}", TAG, boardId, isSensetiveMode, isEnable));


            isSensetiveMode = isEnable;
        }

        public void SetDrawTool(PDSDrawTool drawTool)
        {
            this.drawTool = drawTool;
        }

        /// <summary>
        /// Projects perpendicularly onto the board plane defined by the anchor's position and
        /// forward axis.
        /// </summary>
        public Vector3 GetProjectionPoint(Vector3 point)
        {
            return ProjectPointOnPlane(lineAnchorTransform.forward, lineAnchorTransform.position, point);
        }

        public void SetEnableControllerVibrate(bool isEnable)
        {
            this.enableControllerVibrate = isEnable;
        }

        /// <summary>
        /// Gates both the cursor UI and tool enabling in `UpdateProjPoint`.
        /// </summary>
        public void SetDrawingEnable(bool isEnable)
        {
            this.isDrawingEnable = isEnable;
        }

        #endregion

    }
}
