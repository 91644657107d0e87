using ViveSR.anipal.Eye;
using VRM;

namespace VRAvatar
{
    /// <summary>
    /// Eye tracking (SRanipal) on a VRM avatar: blinks through the VRM blink presets when the meshes have no eye shapes
    /// </summary>
    public class SRanipalEyeTrackingV2ForVRMController : SRanipalEyeTrackingV2Controller
    {
        private VRMBlendShapeProxy blendShapeProxy;

        public override void Initialize()
        {
            base.Initialize();
            blendShapeProxy = AvatarController.gameObject.GetComponent<VRMBlendShapeProxy>();
        }

        protected override void ApplyEyeShapes()
        {
            // The VRM blink presets are used only when no mesh has eye shapes and a proxy exists.
            if (eyeShapeTableList.Count > 0 || blendShapeProxy == null)
            {
                base.ApplyEyeShapes();
                return;
            }
            float leftBlink;
            float rightBlink;
            // A missing key leaves the value at 0, which means the eye is open. Values are passed
            // as 0 to 1 here, without the ×100 scaling the base applies.
            eyeWeightings.TryGetValue(EyeShape_v2.Eye_Left_Blink, out leftBlink);
            eyeWeightings.TryGetValue(EyeShape_v2.Eye_Right_Blink, out rightBlink);
            blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Blink_L), leftBlink);
            blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Blink_R), rightBlink);
        }

        public override void Deinitialize()
        {
            if (blendShapeProxy != null)
            {
                blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Blink_L), 0f);
                blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Blink_R), 0f);
            }
            // The proxy blinks are cleared before the base resets the tables and the eye
            // rotations.
            base.Deinitialize();
        }
    }
}
