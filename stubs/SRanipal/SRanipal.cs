// Stand-in for HTC SRanipal (ViveSR.anipal.Eye, ViveSR.anipal.Lip): the frameworks start, find no tracking device and report NOT_SUPPORT.
using UnityEngine;

namespace ViveSR.anipal.Eye
{
    public enum EyeShape_v2
    {
        None = -1, Eye_Left_Blink = 0, Eye_Left_Wide, Eye_Left_Right, Eye_Left_Left, Eye_Left_Up, Eye_Left_Down,
        Eye_Right_Blink = 6, Eye_Right_Wide, Eye_Right_Right, Eye_Right_Left, Eye_Right_Up, Eye_Right_Down,
        Eye_Frown = 12, Eye_Left_Squeeze, Eye_Right_Squeeze, Max = 15
    }

    [System.Serializable]
    public class EyeShapeTable_v2
    {
        public SkinnedMeshRenderer skinnedMeshRenderer;
        public EyeShape_v2[] eyeShapes;
    }

    public class SRanipal_Eye_Framework : MonoBehaviour
    {
        public enum FrameworkStatus { STOP, START, WORKING, ERROR, NOT_SUPPORT }
        public enum SupportedEyeVersion { version1, version2 }

        public static FrameworkStatus Status { get; protected set; } = FrameworkStatus.STOP;

        public bool EnableEye = true;
        public bool EnableEyeDataCallback;
        public SupportedEyeVersion EnableEyeVersion = SupportedEyeVersion.version1;

        private void Start() { StartFramework(); }
        private void OnDestroy() { StopFramework(); }

        public void StartFramework()
        {
            if (!EnableEye) return;
            if (Status == FrameworkStatus.WORKING || Status == FrameworkStatus.NOT_SUPPORT) return;
            Status = FrameworkStatus.START;
            // Start always ends at NOT_SUPPORT, so later calls return early until StopFramework.
            // SRanipal's framework asks its runtime instead, and can reach WORKING or ERROR.
            Status = FrameworkStatus.NOT_SUPPORT;
        }

        public void StopFramework()
        {
            Status = FrameworkStatus.STOP;
        }
    }
}

namespace ViveSR.anipal.Lip
{
    public enum LipShape_v2
    {
        None = -1, Jaw_Right = 0, Jaw_Left, Jaw_Forward, Jaw_Open, Mouth_Ape_Shape, Mouth_Upper_Right, Mouth_Upper_Left,
        Mouth_Lower_Right, Mouth_Lower_Left, Mouth_Upper_Overturn, Mouth_Lower_Overturn, Mouth_Pout, Mouth_Smile_Right,
        Mouth_Smile_Left, Mouth_Sad_Right, Mouth_Sad_Left, Cheek_Puff_Right, Cheek_Puff_Left, Cheek_Suck,
        Mouth_Upper_UpRight, Mouth_Upper_UpLeft, Mouth_Lower_DownRight, Mouth_Lower_DownLeft, Mouth_Upper_Inside,
        Mouth_Lower_Inside, Mouth_Lower_Overlay, Tongue_LongStep1, Tongue_Left, Tongue_Right, Tongue_Up, Tongue_Down,
        Tongue_Roll, Tongue_LongStep2, Tongue_UpRight_Morph, Tongue_UpLeft_Morph, Tongue_DownRight_Morph,
        Tongue_DownLeft_Morph, Max
    }

    [System.Serializable]
    public class LipShapeTable_v2
    {
        public SkinnedMeshRenderer skinnedMeshRenderer;
        public LipShape_v2[] lipShapes;
    }

    public class SRanipal_Lip_Framework : MonoBehaviour
    {
        public enum FrameworkStatus { STOP, START, WORKING, ERROR, NOT_SUPPORT }
        public enum SupportedLipVersion { version1, version2 }

        public static FrameworkStatus Status { get; protected set; } = FrameworkStatus.STOP;

        public bool EnableLip = true;
        public SupportedLipVersion EnableLipVersion = SupportedLipVersion.version2;

        private void Start() { StartFramework(); }
        private void OnDestroy() { StopFramework(); }

        public void StartFramework()
        {
            if (!EnableLip) return;
            if (Status == FrameworkStatus.WORKING || Status == FrameworkStatus.NOT_SUPPORT) return;
            Status = FrameworkStatus.START;
            // As with the eye framework, this always ends at NOT_SUPPORT.
            Status = FrameworkStatus.NOT_SUPPORT;
        }

        public void StopFramework()
        {
            Status = FrameworkStatus.STOP;
        }
    }
}

namespace ViveSR.anipal.Eye
{
    /// <summary>Eye data access; with no device there is no data.</summary>
    public static class SRanipal_Eye
    {
        public static bool IsEyeDataAvailable() { return false; }
    }
}
