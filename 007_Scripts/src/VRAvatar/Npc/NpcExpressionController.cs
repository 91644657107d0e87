/*
 * Eases three face blend shapes so an NPC's smile fades while it speaks. PlayAudioClip sets the
 * smile and both cheek-raiser targets to 0. UpdateController runs each frame; once the watched
 * audio source falls silent while speech is flagged, it sets the targets back to 60 and clears the
 * flag after more than one second of silence. Each frame the weights move 30% of the way toward
 * their targets.
 */
using UnityEngine;
using VRM;

using VRAvatar;
using VRAvatar.AvatarCreator;

namespace VRAvatar.Npc
{
    /// <summary>
    /// NPC Expression Controller.
    /// </summary>
    public class NpcExpressionController
    {
#region Private Variables
        /// <summary>
        /// The head mesh holding the FacialExpression blend shapes; without one, UpdateController
        /// stops after its timing step.
        /// </summary>
        private SkinnedMeshRenderer smRenderer;

        /// <summary>
        /// NPC AudioSource.
        /// </summary>
        private AudioSource npcAudioSource;

        /// <summary>
        /// Player is playing voice.
        /// </summary>
        private bool isPlayingVoice;

        /// <summary>
        /// Stop playing.
        /// </summary>
        private float stopTalkingTime;

        /// <summary>
        /// The weights the blend shapes ease toward: 60 while idle and 0 during speech.
        /// </summary>
        private float targetMouthSmileValue;
        private float targetCheekRaiserValue;
        private readonly float DetectMouthSmileValue = 60f;
        private readonly float DetectCheekRaiserValue = 60f;
#endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        public NpcExpressionController(NpcAvatarController avatarController, AvatarBase avatarBase)
        {
            this.npcAudioSource = avatarController.LipSyncAudioSource;

            this.smRenderer = avatarBase.HeadModelRoot.GetComponentInChildren<SkinnedMeshRenderer>();
            if(this.smRenderer != null)
            {
                // Starting at the idle values makes the face ease into a smile from the first
                // frames.
                this.targetMouthSmileValue = this.DetectMouthSmileValue;
                this.targetCheekRaiserValue = this.DetectCheekRaiserValue;
            }
        }

        public void UpdateController()
        {
            // NOTE: playingVoice 判定播放在script端做, 避免stop audiosource 是在主player 端.
            if( this.isPlayingVoice &&
                this.npcAudioSource != null && this.npcAudioSource.isPlaying == false)
            {
                this.stopTalkingTime += Time.deltaTime;

                // SDK wait for stop talking threshold.
                if(this.stopTalkingTime > 1)
                {
                    // Reset local variables.
                    this.isPlayingVoice = false;
                    this.stopTalkingTime = 0.0f;
                }

                // The targets are reset on every silent frame while the flag is set, not only when
                // it clears, so the smile starts returning at once.
                this.targetMouthSmileValue = this.DetectMouthSmileValue;
                this.targetCheekRaiserValue = this.DetectCheekRaiserValue;
            }

            // NOTE: Lerp will enlarge smile value with ResetExpression. Therefore we wil give target
            // value to BlendShape.
            if(this.smRenderer == null)
            {
                return;
            }
            int index = this.smRenderer.sharedMesh.GetBlendShapeIndex("FacialExpression.Detect_Mouth_Smile");
            // Example: going from weight 0 toward 60, successive frames give 18, 30.6 and 39.42,
            // approaching 60; how fast in seconds depends on the frame rate.
            float oMSValue = Mathf.Lerp(this.smRenderer.GetBlendShapeWeight(index), this.targetMouthSmileValue, 0.3f);
            this.smRenderer.SetBlendShapeWeight(index, oMSValue);

            index = this.smRenderer.sharedMesh.GetBlendShapeIndex("FacialExpression.Detect_Cheek_Raiser_Left");
            float oCRValue = Mathf.Lerp(this.smRenderer.GetBlendShapeWeight(index), this.targetCheekRaiserValue, 0.3f);
            this.smRenderer.SetBlendShapeWeight(index, oCRValue);

            index = this.smRenderer.sharedMesh.GetBlendShapeIndex("FacialExpression.Detect_Cheek_Raiser_Right");
            // The right cheek reuses the left cheek's eased value, so both sides stay equal.
            this.smRenderer.SetBlendShapeWeight(index, oCRValue);
        }

        /// <summary>
        /// Start playing audio clipping.
        /// </summary>
        public void PlayAudioClip()
        {
            Debug.Log("[NpcExpressionController::PlayAudioClip]");

            if(this.isPlayingVoice)
            {
                Debug.Log("[NpcExpressionController::PlayAudioClip] Already playing, return.");
                return;
            }

            // Cleared only by UpdateController after a second of silence.
            this.isPlayingVoice = true;

            this.targetMouthSmileValue = 0.0f;
            this.targetCheekRaiserValue = 0.0f;
        }
    }
}
