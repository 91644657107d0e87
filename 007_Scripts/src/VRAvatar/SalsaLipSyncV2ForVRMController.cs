using UnityEngine;
using VRM;

namespace VRAvatar
{
    /// <summary>
    /// Lip sync of VRM avatars: the loudness of the voice opens the mouth through the VRM "A" and "O" blend shapes
    /// </summary>
    public class SalsaLipSyncV2ForVRMController : BaseLipSyncController
    {
        /// <summary>
        /// Samples read each update from channel 0.
        /// </summary>
        private const int SampleCount = 256;
        // Loudness (RMS) that opens the mouth fully
        private const float FullOpenLevel = 0.1f;
        /// <summary>
        /// With 15 at 60 fps the lerp factor is 15/60 = 0.25, so the mouth closes a quarter of the
        /// gap each frame. Below 15 fps the factor clamps to 1 and the mouth jumps to the target.
        /// </summary>
        private const float Smoothing = 15f;

        private VRMBlendShapeProxy blendShapeProxy;
        private readonly float[] samples = new float[SampleCount];
        private float mouthOpen = 0f;
        private bool isMute = false;

        public override void Initialize()
        {
            blendShapeProxy = AvatarController.gameObject.GetComponent<VRMBlendShapeProxy>();
            mouthOpen = 0f;
        }

        public override void UpdateController()
        {
            if (blendShapeProxy == null)
            {
                return;
            }
            float target = 0f;
            AudioSource source = AvatarController.LipSyncAudioSource;
            // Muted, missing or stopped audio gives a target of 0, so the mouth eases shut.
            if (!isMute && source != null && source.isPlaying)
            {
                source.GetOutputData(samples, 0);
                float sum = 0f;
                for (int i = 0; i < samples.Length; i++)
                {
                    sum += samples[i] * samples[i];
                }
                float rms = Mathf.Sqrt(sum / samples.Length);
                // An RMS of 0.05 opens the mouth halfway; 0.1 or more opens it fully.
                target = Mathf.Clamp01(rms / FullOpenLevel);
            }
            mouthOpen = Mathf.Lerp(mouthOpen, target, Mathf.Clamp01(Smoothing * Time.deltaTime));
            blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.A), mouthOpen);
            // O follows at 30% of A.
            blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.O), mouthOpen * 0.3f);
        }

        public override void SetIsMute(bool isMute)
        {
            this.isMute = isMute;
        }

        public override void Deinitialize()
        {
            if (blendShapeProxy != null)
            {
                blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.A), 0f);
                blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.O), 0f);
            }
            // Cleared so UpdateController does nothing after teardown.
            blendShapeProxy = null;
        }
    }
}
