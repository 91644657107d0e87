using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// A small line graph of statistic values: one line of points per value index, each value scaled by
    /// valueResizeFactor to the graph height. Keeps the last maxPointCount points of each line.
    /// </summary>
    public class ValueVisualizer : MonoBehaviour
    {
        /// <summary>
        /// Points kept per line. Values below 1 still keep one point.
        /// </summary>
        [SerializeField]
        private int maxPointCount = 120;

        // Multiplies a value to get its height in the graph.
        public float valueResizeFactor = 1f;

        /// <summary>
        /// A line is created on the first push for its index.
        /// </summary>
        private readonly Dictionary<int, List<float>> lines = new Dictionary<int, List<float>>();

        public void PushPoint(int index, float value)
        {
            List<float> line;
            if (!lines.TryGetValue(index, out line))
            {
                line = new List<float>();
                lines[index] = line;
            }

            // Stored already scaled. A later change of valueResizeFactor does not rescale older
            // points.
            line.Add(value * valueResizeFactor);
            // Drops the oldest points. A loop and not a single removal, so a smaller maxPointCount
            // is also obeyed.
            while (line.Count > Mathf.Max(1, maxPointCount))
            {
                line.RemoveAt(0);
            }
        }

        public void ClearPoint(int index)
        {
            List<float> line;
            if (lines.TryGetValue(index, out line))
            {
                // Clearing empties the points but keeps the line.
                line.Clear();
            }
        }

        /// <summary> The graph heights of a line, oldest first. </summary>
        public IList<float> GetPoints(int index)
        {
            // A read-only view of the live list, which changes with later pushes. An unknown index
            // gives an empty array.
            List<float> line;
            return lines.TryGetValue(index, out line) ? line.AsReadOnly() : new float[0];
        }
    }
}
