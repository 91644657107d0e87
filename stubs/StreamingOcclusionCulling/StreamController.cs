// Stand-in for the Sos streaming package's StreamController component: the settings that all streamed models share.
using UnityEngine;

public class StreamController : MonoBehaviour
{
    public enum DistanceType { BoundingBox = 0, Center = 1 }

    [System.Serializable]
    public class InitOptions
    {
        public int TriangleBudget = 1000000;
        public float DistanceFactor = 1f;
        public float CloseUpDistance = 0f;
        public float CloseUpDistanceFactor = 1f;
        public DistanceType DistanceTo = DistanceType.BoundingBox;
        public float MaxDownloadSizeInMB = 0f;
        public float MaximumQuality = 1f;
    }

    [System.Serializable]
    public class MonobehaviourConfiguration
    {
        public bool occlusionCulling;
        public int timeSlicing;
        public int raysPerFrame;
    }

    public InitOptions streamControllerInitOptions = new InitOptions();
    public MonobehaviourConfiguration streamControllerMonobehaviourConfiguration = new MonobehaviourConfiguration();
}
