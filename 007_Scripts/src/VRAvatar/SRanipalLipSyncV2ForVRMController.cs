using System.Collections.Generic;
using ViveSR.anipal.Lip;
using VRM;

namespace VRAvatar
{
    /// <summary>
    /// Lip tracking (SRanipal) on a VRM avatar: meshes with lip shapes get them, else the VRM mouth presets follow jaw open and pout
    /// </summary>
    public class SRanipalLipSyncV2ForVRMController : SRanipalLipSyncV2Controller
    {
        private VRMBlendShapeProxy blendShapeProxy;

        public override void Initialize()
        {
            base.Initialize();
            blendShapeProxy = AvatarController.gameObject.GetComponent<VRMBlendShapeProxy>();
        }

        protected override void ApplyWeightings()
        {
            // Meshes with lip shape names take priority. The VRM presets are driven only when no
            // mesh matched and the avatar has a VRMBlendShapeProxy.
            if (lipShapeTableList.Count > 0 || blendShapeProxy == null)
            {
                base.ApplyWeightings();
                return;
            }
            if (lipWeightings == null)
            {
                return;
            }
            float jawOpen;
            float pout;
            // A missing key leaves the value at 0, so that preset closes.
            lipWeightings.TryGetValue(LipShape_v2.Jaw_Open, out jawOpen);
            lipWeightings.TryGetValue(LipShape_v2.Mouth_Pout, out pout);
            blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.A), jawOpen);
            blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.U), pout);
        }

        /// <summary>
        /// The presets are zeroed before the base clears the mesh tables, so neither path leaves
        /// the mouth open.
        /// </summary>
        public override void Deinitialize()
        {
            if (blendShapeProxy != null)
            {
                blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.A), 0f);
                blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.U), 0f);
            }
            base.Deinitialize();
        }
    }
}
