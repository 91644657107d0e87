/*
 * Holds tunable numbers in one ScriptableObject asset, covering gizmo guide lines, snapping, the
 * laser pointer, model control, gizmo framing and input. Instance loads the asset lazily from
 * Resources at "Settings/Gizmo3DParamsSettings" and caches it. If no asset exists there the load
 * yields null, and every access tries again. Each group is a nested serializable class held in one
 * field, so it shows in the inspector and is saved inside the asset. The field initializers only
 * set what a newly created asset starts with; saved asset values replace them when loaded.
 */
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    public class Gizmo3DParamsSettings : ScriptableObject
    {
        /// <summary>
        /// Public and assignable, so code can supply a settings object before first access, and the
        /// Resources load is then skipped.
        /// </summary>
        public static Gizmo3DParamsSettings _instance = null;
        public static Gizmo3DParamsSettings Instance
        {
            get
            {
                if (null == _instance)
                {
                    // The path is relative to a Resources folder and has no extension; moving or
                    // renaming the asset makes Instance return null.
                    _instance = Resources.Load<Gizmo3DParamsSettings>("Settings/Gizmo3DParamsSettings");
                }
                return _instance;
            }
        }

        /// <summary>
        /// [Serializable] lets Unity store this nested group inside the asset and show it in the
        /// inspector; each group below relies on it the same way.
        /// </summary>
        [System.Serializable]
        public class GuideLinesSettings
        {
            public float PlanarMoveInterval = 0.1f;
            public float PlanarMoveGridWidth = 2.0f;
            public float DepthMoveInterval = 0.1f;
            public float DepthMoveLargeInterval = 1.0f;
            public float DepthMoveLength = 2.0f;
            public float RotateInterval = 15.0f;
            public float ScaleInterval = 0.25f;
            public float ScaleLength = 2.0f;
        }
        public GuideLinesSettings guideLinesSettings = new GuideLinesSettings();

        [System.Serializable]
        public class SnapSettings
        {
            public bool directSnap = false;	// direct snap instead of gradient
            public float PlanarMoveSnapRange = 0.02f;
            public float DepthMoveSnapRange = 0.025f;
            public float RotateSnapRange = 2.0f;
            public float scaleSnapRange = 0.02f;
        }
        public SnapSettings snapSettings = new SnapSettings();

        [System.Serializable]
        public class LaserPointerSettings
        {
            public float turnOffDistance = 0.15f;
        }
        public LaserPointerSettings laserPointerSettings = new LaserPointerSettings();

        // 设置模型操作的细节
        [System.Serializable]
        public class ModelControlSettings
        {
            public float autoRotateSpeed = 30.0f;
            // gizmo在scale的时候，如果模型的局部坐标系lossy的大小大于scaleNormalizeIfLargeThen，对lossy做归一化
            // 如果小于scaleNormalizeIfLessThen，也做归一化
            public float scaleNormalizeIfLargeThen = 5.0f;
            public float scaleNormalizeIfLessThen = 0.1f;
        }
        public ModelControlSettings modelControlSettings = new ModelControlSettings();

        [System.Serializable]
        public class GizmoSettings
        {
            public bool isAlwaysVisible = false;
            public bool isCenterToObject = true;
            public float extendPercent = 1.05f;
            public float boundsExtendSize = 0.15f;
            // 这三个参数是原先的boundsExtendSize，通过bounds动态调整边框的大小
            public float boundsExtendScaleFactor = 0.02f;
            public float minimumBoundsSize = 0.5f;
            public float maximumBoundsSize = 1.5f;
            public float minMaxScaleFactor = 0.05f;
            // HMD和物体之间的距离DistToHMD，bounds.size * (boundsScaleFactorForHMDCheck / DistToHMD) < boundsExtendSize
            // 则改变boundsExtendSize的大小，否则物体会挡住操作的UI交互
            public float boundsScaleFactorForHMDCheck = 0.75f;
            // 翻动UI操作面板的两个参数
            public float rotationHandleOffsetWhenFlip = 0.2f;
            public float scaleHandleOffsetWhenFlip = 0.2f;
            public float scaleHintOffsetWhenFlip = 0.3f;
        }
        public GizmoSettings gizmoSettings = new GizmoSettings();

        [System.Serializable]
        public class InputSettings
        {
            public float axis2DInputSpeedForDepthMove = 0.6f;
            public float axis2DInputSpeedForRotate = 30.0f;
            public float axis2DInputSpeedForScale = 1.0f;
            public float valueFactorForMove = 1.75f;
            public float decayFactorForMove = 0.5f;
            public float valueFactorForRotate = 1.5f;
            public float decayFactorForRotate = 0.5f;
            public float valueFactorForScale = 1.0f;
            public float decayFactorForScale = 0.25f;
        }

        public InputSettings inputSettings = new InputSettings();
    }
}
