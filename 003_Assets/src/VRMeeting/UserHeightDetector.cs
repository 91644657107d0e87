/*
 * Tracks the headset's height above the camera rig, in rig-unscaled units, as a running average
 * over the last 60 samples. It reports whether that average lies near the calibrated standing or
 * sitting height. UserHeightDetector is a plain class whose owner must call Update once per
 * sample. Each call pushes one value into a ValueQueue, a fixed-size ring buffer holding sum, mean
 * and sample standard deviation. An optional debug view draws text and cube bars for the tolerance
 * bands and the current average in front of the user.
 */
using UnityEngine;

using CommonComponent;

namespace VRMeeting
{
    public class UserHeightDetector
    {
        /// <summary>
        /// Number of samples averaged, so the average covers the last 60 Update calls.
        /// </summary>
        private static readonly int HmdHeightQueueSize = 60;
        /// <summary>
        /// Allowed distance from the standing height; the sitting band, at 0.25, is wider.
        /// </summary>
        private static readonly float ValidStandingHeightRange = 0.1f;
        private static readonly float ValidSittingHeightRange = 0.25f;
        private ValueQueue hmdHeightQueue;
        private bool isDebug = false;

        private GameObject infoObject;
        private TextMesh infoTextMesh;

        private GameObject debugRootObject;
        private GameObject standHeightTopBar;
        private GameObject standHeightBottomBar;
        private GameObject sitHeightTopBar;
        private GameObject sitHeightBottomBar;
        private GameObject currentHeightBar;
        private Material currentHeightBarMat;

        /// <summary>
        /// Valid when the average is strictly within 0.1 of the standing height or 0.25 of the
        /// sitting height. Example: standing 1.6, sitting 1.2 and average 1.45 give distances 0.15
        /// and 0.25, neither strictly below its limit, so the height is invalid. Before any Update
        /// the average is 0.
        /// </summary>
        public bool IsCurrentHeightValid => Mathf.Abs(hmdHeightQueue.Average - UnscaledStandPoseHmdHeight) < ValidStandingHeightRange ||
                                            Mathf.Abs(hmdHeightQueue.Average - UnscaledSitPoseHmdHeight) < ValidSittingHeightRange;

        private float UnscaledStandPoseHmdHeight => VRMeetingAvatarManager.instance.UnscaledStandPoseHmdHeight;
        private float UnscaledSitPoseHmdHeight => VRMeetingAvatarManager.instance.UnscaledSitPoseHmdHeight;
        /// <summary>
        /// Head height relative to the rig root, divided by the rig's world y scale to undo
        /// scaling. Example: head at y 3.4, root at 0.2 and scale 2 give 1.6.
        /// </summary>
        private float UnscaledCalibratedHmdHeight => (VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y -
                                                     VRSystem.instance.CameraRigRoot.transform.position.y) /
                                                     VRSystem.instance.CameraRigRoot.transform.lossyScale.y;

        public UserHeightDetector()
        {
            hmdHeightQueue = new ValueQueue(HmdHeightQueueSize);
        }

        public void Update()
        {
            // One sample per call; the debug visuals below read the freshly updated average.
            hmdHeightQueue.PushValue(UnscaledCalibratedHmdHeight);

            if (isDebug)
            {
                Transform head = VRSystem.instance.HmdManager.CameraHeadObj.transform;

                // Information text
                infoObject.transform.position = head.position + head.forward * 7.0f - head.up * 1.0f;
                // The text sits 7 units ahead of and 1 unit below the head, turned so its forward
                // points from the head toward it.
                infoObject.transform.forward = infoObject.transform.position - head.position;
                infoTextMesh.text = string.Format("Hmd height: {0:0.00}", hmdHeightQueue.Average);

                debugRootObject.transform.position = VRSystem.instance.CameraRigRoot.transform.position;
                // The bar root follows the rig position and turns only around the vertical axis,
                // because the head's forward is flattened by zeroing y.
                Vector3 forward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
                forward.y = 0;
                debugRootObject.transform.forward = forward;

                // Bars are repositioned on every call so they track the current calibrated heights
                // rather than those at creation.
                SetHeightVisualizationObjHeight(standHeightTopBar, UnscaledStandPoseHmdHeight + ValidStandingHeightRange);
                SetHeightVisualizationObjHeight(standHeightBottomBar, UnscaledStandPoseHmdHeight - ValidStandingHeightRange);

                SetHeightVisualizationObjHeight(sitHeightTopBar, UnscaledSitPoseHmdHeight + ValidSittingHeightRange);
                SetHeightVisualizationObjHeight(sitHeightBottomBar, UnscaledSitPoseHmdHeight - ValidSittingHeightRange);

                SetHeightVisualizationObjHeight(currentHeightBar, hmdHeightQueue.Average);
                // Green when IsCurrentHeightValid holds, red otherwise.
                currentHeightBarMat.color = IsCurrentHeightValid ? Color.green : Color.red;
            }
        }

        /// <summary>
        /// Enabling creates the info text, a new DebugRootObject and any missing bars beneath it.
        /// The root is created first because CreateHeightVisualizationObj parents each bar to it.
        /// Disabling destroys the text and the root together with the bars under it.
        /// </summary>
        public void ToggleHeightDetectVisualization(bool isActive)
        {
            isDebug = isActive;
            if (isActive)
            {
                CreateInformationText();

                debugRootObject = new GameObject("DebugRootObject");
                debugRootObject.transform.parent = VRMeetingAvatarManager.instance.transform;

                // Unity reports destroyed objects as equal to null, so bars removed with an
                // earlier DebugRootObject are recreated here under the new root.
                if (standHeightTopBar == null)
                {
                    standHeightTopBar = CreateHeightVisualizationObj("StandHeightTop",
                                                                     UnscaledStandPoseHmdHeight + ValidStandingHeightRange,
                                                                     0.01f, 0.8f, Color.grey);
                }
                if (standHeightBottomBar == null)
                {
                    standHeightBottomBar = CreateHeightVisualizationObj("standHeightBottom",
                                                                        UnscaledStandPoseHmdHeight - ValidStandingHeightRange,
                                                                        0.01f, 0.8f, Color.grey);
                }
                if (sitHeightTopBar == null)
                {
                    sitHeightTopBar = CreateHeightVisualizationObj("sitHeightTop",
                                                                   UnscaledSitPoseHmdHeight + ValidSittingHeightRange,
                                                                   0.01f, 0.8f, Color.grey);
                }
                if (sitHeightBottomBar == null)
                {
                    sitHeightBottomBar = CreateHeightVisualizationObj("sitHeightBottom",
                                                                      UnscaledSitPoseHmdHeight - ValidSittingHeightRange,
                                                                      0.01f, 0.8f, Color.grey);
                }

                if (currentHeightBar == null)
                {
                    currentHeightBar = CreateHeightVisualizationObj("CurrentHeight", UnscaledCalibratedHmdHeight, 0.02f, 0.9f, Color.white);
                    // The material is kept so Update can recolour the current-height bar each
                    // call.
                    currentHeightBarMat = currentHeightBar.GetComponent<Renderer>().material;
                }
            }
            else
            {
                DestroyInformationText();

                if (debugRootObject != null)
                {
                    GameObject.Destroy(debugRootObject);
                }
            }
        }

        /// <summary>
        /// Creates the yellow, centred text once; later calls return early while it exists.
        /// </summary>
        private void CreateInformationText()
        {
            if (infoObject != null) { return; }

            infoObject = new GameObject("UserHeightDetectorInfoObject");
            infoObject.transform.parent = VRMeetingAvatarManager.instance.transform;
            infoObject.transform.localScale = new Vector3(0.03f, 0.03f, 0.03f);
            infoTextMesh = infoObject.AddComponent<TextMesh>();
            infoTextMesh.fontSize = 100;
            infoTextMesh.color = Color.yellow;
            infoTextMesh.anchor = TextAnchor.MiddleCenter;
            infoTextMesh.alignment = TextAlignment.Center;

            var meshRdr = infoTextMesh.GetComponent<MeshRenderer>();
            // A render queue of 9999 makes the text render after the standard queues.
            if (meshRdr != null && meshRdr.material != null)
                meshRdr.material.renderQueue = 9999;
        }

        private void DestroyInformationText()
        {
            if (infoObject != null)
            {
                GameObject.Destroy(infoObject);
            }
        }

        /// <summary>
        /// Builds a cube stretched along local x to length, with size as its thickness, placed 2
        /// units ahead of the debug root at the given height.
        /// </summary>
        private GameObject CreateHeightVisualizationObj(string name, float height, float size, float length, Color color)
        {
            GameObject newObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
            newObj.name = name;
            newObj.transform.parent = debugRootObject.transform;
            newObj.transform.localScale = new Vector3(length, size, size);
            newObj.transform.localPosition = Vector3.forward * 2.0f + Vector3.up * height;
            newObj.transform.localRotation = Quaternion.identity;
            newObj.GetComponent<Renderer>().material.color = color;
            return newObj;
        }

        private void SetHeightVisualizationObjHeight(GameObject obj, float height)
        {
            obj.transform.localPosition = Vector3.forward * 2.0f + Vector3.up * height;
        }
    }

    /// <summary>
    /// Fixed-size ring buffer of floats that keeps a running sum, so the mean costs one division
    /// per push. The standard deviation is recomputed over all stored values on every push.
    /// </summary>
    public class ValueQueue
    {
        private int size;
        private float[] values;
        private int count;
        private int nextPushIndex;
        private float sum;

        private float average;
        private float std;

        public int ValueCount => count;
        public float Average => average;
        public float STD => std;

        public ValueQueue(int size)
        {
            this.size = size;
            values = new float[size];
            count = 0;
            nextPushIndex = 0;
            sum = 0.0f;
            average = 0.0f;
            std = 0.0f;
        }

        /// <summary>
        /// Once the buffer is full, the slot about to be overwritten holds the oldest value, so it
        /// is subtracted from sum and count stays at size. Example with size 3: after 1, 2, 3 the
        /// sum is 6; pushing 4 overwrites the 1, giving sum 9 and average 3.
        /// </summary>
        public void PushValue(float value)
        {
            count++;
            if (count > size)
            {
                sum -= values[nextPushIndex];
                count--;
            }

            values[nextPushIndex] = value;
            // Advances and wraps the write position, going from size - 1 back to 0.
            nextPushIndex = (++nextPushIndex) % size;
            sum += value;

            ComputeAverage();
            ComputeSTD();
        }

        /// <summary>
        /// The average is 0 while the queue is empty.
        /// </summary>
        public void ComputeAverage()
        {
            if (count == 0)
            {
                average = 0.0f;
                return;
            }
            average = sum / count;
        }

        /// <summary>
        /// Sample standard deviation with an n - 1 divisor; with zero or one value it is set to
        /// float.MaxValue. Until the buffer fills, indices 0 to count - 1 hold exactly the pushed
        /// values, because writing starts at index 0. Example: 1, 2, 3 give squared deviations 1,
        /// 0, 1, sum 2, divided by 2, root 1.
        /// </summary>
        public void ComputeSTD()
        {
            std = 0.0f;
            if (count <= 1)
            {
                std = float.MaxValue;
                return;
            }

            for (int i = 0; i < count; i++)
            {
                std += Mathf.Pow(values[i] - average, 2.0f);
            }
            std /= count - 1;
            std = Mathf.Sqrt(std);
        }
    }
}
