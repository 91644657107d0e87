using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting;

namespace Draw3D
{
    /// <summary>
    /// A line drawn in the room: its id, who drew it, color and points (in the space of its game object).
    /// The public fields are what is sent to the others and stored; the game object that shows it is made by Create.
    /// </summary>
    [Serializable]
    public class Draw3DLine
    {
        public string lineId = "";
        public string userId = "";
        public ulong utcTime;
        public LineColor color = new LineColor();
        public LineType type = LineType.Drawing;
        public float width = Draw3DGlobalSetting.DefaultLineWidth;
        public List<Vector3> points = new List<Vector3>();

        /// <summary>
        /// Kept out of the serialized data; each side builds its own with Create.
        /// </summary>
        [NonSerialized] protected GameObject lineObject;
        [NonSerialized] protected LineRenderer lineRenderer;
        [NonSerialized] protected BoxCollider boundingBox;
        [NonSerialized] private bool isDeleting;
        /// <summary>
        /// Points already handed out by CopyPartialDataTo; the next partial copy starts one before
        /// this.
        /// </summary>
        [NonSerialized] private int sentPointCount;
        /// <summary>
        /// Scales only the drawn width and the box margin; the stored width is unchanged.
        /// </summary>
        [NonSerialized] private float widthScale = 1f;

        public LineType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary> Set while the line's deletion is on its way to the server. </summary>
        public bool IsDeleting
        {
            get { return isDeleting; }
            set
            {
                // Hides the line at once while deletion is pending; OnDeletingFailed shows it
                // again.
                isDeleting = value;
                if (lineObject != null)
                {
                    lineObject.SetActive(!value);
                }
            }
        }

        /// <summary> Whether the line is shown (from its start, before its first point). </summary>
        public bool IsValid => lineObject != null;

        public GameObject LineObject => lineObject;

        /// <summary>
        /// Returns null for any type other than Drawing or WhiteboardLine.
        /// </summary>
        public static Draw3DLine Create(LineType type, Transform parent, Color color, Texture2D highlightMask, Shader shader)
        {
            Draw3DLine line;
            switch (type)
            {
                case LineType.Drawing:
                    line = new Draw3DLine();
                    break;
                case LineType.WhiteboardLine:
                    line = new WhiteboardLine();
                    break;
                default:
                    return null;
            }
            line.type = type;
            line.color.Value = color;
            line.CreateLineObject(parent, highlightMask, shader);
            return line;
        }

        protected void CreateLineObject(Transform parent, Texture2D highlightMask, Shader shader)
        {
            lineObject = new GameObject("Draw3DLine");
            if (parent != null)
            {
                // worldPositionStays false puts the object at the parent's origin, so its local
                // points sit in parent space.
                lineObject.transform.SetParent(parent, false);
            }
            // NameToLayer gives -1 for an unknown name; the default layer then stays.
            int layer = LayerMask.NameToLayer(Draw3DGlobalSetting.LineLayerName);
            if (layer >= 0)
            {
                lineObject.layer = layer;
            }
            lineObject.AddComponent<Draw3DLineObject>().line = this;

            lineRenderer = lineObject.AddComponent<LineRenderer>();
            // Points are local, so the line moves with its object.
            lineRenderer.useWorldSpace = false;
            if (shader != null)
            {
                Material material = new Material(shader);
                if (highlightMask != null)
                {
                    material.SetTexture("_HighlightMask", highlightMask);
                }
                lineRenderer.material = material;
            }
            UpdateRenderer();
        }

        /// <summary> Adds a point given in world space. </summary>
        public void AddPoint(Vector3 worldPoint, bool updateRenderer, float simplifiedTolerence, float smoothPointSegmentLength)
        {
            // Stored in the object's local space; before the object exists, the world point is
            // kept as is.
            Vector3 point = lineObject != null ? lineObject.transform.InverseTransformPoint(worldPoint) : worldPoint;
            // A repeat of the last point is dropped.
            if (points.Count > 0 && points[points.Count - 1] == point)
            {
                return;
            }
            points.Add(point);
            if (updateRenderer)
            {
                UpdateRenderer();
            }
        }

        /// <summary> The line is finished: drops the points that lie on a straight run (within the tolerance). </summary>
        public void OnLineCreated(bool simplify, float simplifiedTolerence, float smoothPointSegmentLength)
        {
            // Needs 3 or more points, since 2 are already a straight run.
            if (simplify && points.Count > 2 && simplifiedTolerence > 0f)
            {
                points = Simplify(points, simplifiedTolerence);
            }
            // All points now count as sent, so the next partial copy starts at the end.
            sentPointCount = points.Count;
            UpdateRenderer();
        }

        /// <summary> A box collider around the line, so that the eraser can hit it. </summary>
        public void AddBoundingBox()
        {
            if (lineObject == null || points.Count == 0)
            {
                return;
            }
            Vector3 min = points[0];
            Vector3 max = points[0];
            foreach (Vector3 point in points)
            {
                min = Vector3.Min(min, point);
                max = Vector3.Max(max, point);
            }
            if (boundingBox == null)
            {
                boundingBox = lineObject.AddComponent<BoxCollider>();
                boundingBox.isTrigger = true;
            }
            // Pads the box by the drawn width, so a flat or one-point line still has thickness.
            // Width 0.01 at scale 2 adds 0.02 on each axis.
            float margin = width * widthScale;
            boundingBox.center = (min + max) * 0.5f;
            boundingBox.size = (max - min) + new Vector3(margin, margin, margin);
        }

        /// <summary> Adds this (partial) line's points to target, taking this line's id and look if target is new. </summary>
        public void AddTo(Draw3DLine target, float simplifiedTolerence, float smoothPointSegmentLength)
        {
            if (target == null)
            {
                return;
            }
            // The header is copied only onto an empty target; a target with points keeps its id
            // and look.
            if (target.points.Count == 0)
            {
                CopyHeaderTo(target);
            }
            foreach (Vector3 point in points)
            {
                // Skips a point equal to the target's last one, since each partial piece repeats
                // the previous piece's last point.
                if (target.points.Count == 0 || target.points[target.points.Count - 1] != point)
                {
                    target.points.Add(point);
                }
            }
            target.UpdateRenderer();
        }

        /// <summary> This is the whole line (as stored): target takes its points and time. </summary>
        public void MergeTo(Draw3DLine target, float simplifiedTolerence, float smoothPointSegmentLength)
        {
            if (target == null)
            {
                return;
            }
            CopyHeaderTo(target);
            // Points are replaced only when this line has at least as many, so a shorter copy
            // never shortens the target. The header is copied anyway.
            if (points.Count >= target.points.Count)
            {
                target.points = new List<Vector3>(points);
            }
            target.UpdateRenderer();
            target.AddBoundingBox();
        }

        public void CopyTo(Draw3DLine target, float simplifiedTolerence, float smoothPointSegmentLength)
        {
            if (target == null)
            {
                return;
            }
            CopyHeaderTo(target);
            // A new list, so the two lines never share points.
            target.points = new List<Vector3>(points);
            // All of the target's points count as sent.
            target.sentPointCount = target.points.Count;
            target.UpdateRenderer();
            target.AddBoundingBox();
        }

        /// <summary> Copies the points drawn since the last call (and the one before them, to join up) to target. </summary>
        public void CopyPartialDataTo(Draw3DLine target)
        {
            if (target == null)
            {
                return;
            }
            CopyHeaderTo(target);
            // Starts one before the first unsent point so pieces join. With 10 of 15 points sent,
            // it copies points 9 to 14 (6 points). On the first call it starts at 0.
            int start = Mathf.Max(0, sentPointCount - 1);
            // With no new points the last point is still copied; the list is empty only when the
            // line has no points.
            target.points = start < points.Count ? points.GetRange(start, points.Count - start) : new List<Vector3>();
            sentPointCount = points.Count;
        }

        /// <summary>
        /// Virtual, so subclasses can copy fields of their own.
        /// </summary>
        protected virtual void CopyHeaderTo(Draw3DLine target)
        {
            target.lineId = lineId;
            target.userId = userId;
            target.utcTime = utcTime;
            target.type = type;
            target.width = width;
            target.color.Value = color.Value;
        }

        public void OnDeletingFailed(string errorLog)
        {
            Debug.LogError("[Draw3DLine::OnDeletingFailed] lineId: " + lineId + " " + errorLog);
            // Shows the line again.
            IsDeleting = false;
        }

        public void Destroy()
        {
            if (lineObject != null)
            {
                UnityEngine.Object.Destroy(lineObject);
            }
            // Clearing the references makes IsValid false at once, while Unity destroys the object
            // only at the end of the frame.
            lineObject = null;
            lineRenderer = null;
            boundingBox = null;
        }

        public void SetActive(bool active)
        {
            if (lineObject != null)
            {
                // While a delete is pending, the line stays hidden whatever active says.
                lineObject.SetActive(active && !isDeleting);
            }
        }

        public void SetAttachParent(Transform parent, bool worldPositionStays, bool setLocalPos)
        {
            if (lineObject == null)
            {
                return;
            }
            lineObject.transform.SetParent(parent, worldPositionStays);
            if (setLocalPos)
            {
                // Resets to the parent's origin with unit scale, so the local points line up with
                // the parent.
                lineObject.transform.localPosition = Vector3.zero;
                lineObject.transform.localRotation = Quaternion.identity;
                lineObject.transform.localScale = Vector3.one;
            }
        }

        public void SetLineWidthScale(float scale)
        {
            widthScale = scale;
            UpdateRenderer();
        }

        public void ChangeLineLayer(int layer)
        {
            // Negative layers, such as a missed NameToLayer result, are ignored.
            if (lineObject != null && layer >= 0)
            {
                lineObject.layer = layer;
            }
        }

        protected void UpdateRenderer()
        {
            if (lineRenderer == null)
            {
                return;
            }
            Color lineColor = color.Value;
            lineRenderer.startColor = lineColor;
            lineRenderer.endColor = lineColor;
            lineRenderer.startWidth = width * widthScale;
            lineRenderer.endWidth = width * widthScale;
            lineRenderer.positionCount = points.Count;
            // Rebuilt in full on every call, so the cost grows with the point count.
            lineRenderer.SetPositions(points.ToArray());
        }

        // Ramer-Douglas-Peucker: keeps the points that are farther than tolerance from the straight run.
        private static List<Vector3> Simplify(List<Vector3> input, float tolerance)
        {
            // Needs at least 2 points (0 would index -1); OnLineCreated only calls it with 3 or
            // more.
            bool[] keep = new bool[input.Count];
            keep[0] = true;
            keep[input.Count - 1] = true;
            SimplifySection(input, 0, input.Count - 1, tolerance, keep);
            List<Vector3> result = new List<Vector3>();
            for (int i = 0; i < input.Count; ++i)
            {
                if (keep[i])
                {
                    result.Add(input[i]);
                }
            }
            return result;
        }

        private static void SimplifySection(List<Vector3> input, int first, int last, float tolerance, bool[] keep)
        {
            // No points lie between first and last, so there is nothing to test.
            if (last <= first + 1)
            {
                return;
            }
            Vector3 a = input[first];
            Vector3 ab = input[last] - a;
            float maxDistance = 0f;
            int index = first;
            for (int i = first + 1; i < last; ++i)
            {
                Vector3 ap = input[i] - a;
                // Distance to the line through first and last is |ab × ap| / |ab|. For ab (2,0,0)
                // and ap (1,1,0) that is 2 / 2 = 1. When first and last coincide, the plain
                // distance to a is used instead of dividing by almost 0.
                float distance = ab.sqrMagnitude < 1e-12f ? ap.magnitude : Vector3.Cross(ab, ap).magnitude / ab.magnitude;
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    index = i;
                }
            }
            // Keeps the farthest point and splits there. If no point is farther than tolerance,
            // all points between are dropped. Recursion can go as deep as the point count.
            if (maxDistance > tolerance)
            {
                keep[index] = true;
                SimplifySection(input, first, index, tolerance, keep);
                SimplifySection(input, index, last, tolerance, keep);
            }
        }
    }
}
