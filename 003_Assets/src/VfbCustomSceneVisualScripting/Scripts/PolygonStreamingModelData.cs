using UnityEngine;

namespace VfbCustomSceneVisualScripting.Scripts
{
    // Settings of a streamed model, set in the scene.
    public class PolygonStreamingModelData : MonoBehaviour
    {
        public string sourceURL;
        public Sos.NormalsMode normalOption = Sos.NormalsMode.Import;
        public int qualityPriority;
        public bool lightProbeUsage;

        /// <summary>
        /// Defaults are a budget of one million triangles, factors of 1, maximum quality 1, and 0
        /// for close-up distance and download size.
        /// </summary>
        public int triangleBudget = 1000000;
        public float distanceFactor = 1f;
        public float closeUpDistance = 0f;
        public float closeUpDistanceFactor = 1f;
        public StreamController.DistanceType distanceTo = StreamController.DistanceType.BoundingBox;
        public float maxDownloadSizeInMB = 0f;
        public float maximumQuality = 1f;

        public bool occlusionCulling;
        public int timeSlicing;
        public int raysPerFrame;
    }
}
