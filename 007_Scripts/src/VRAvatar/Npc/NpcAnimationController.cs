using UnityEngine;
using VRAvatar;

namespace VRAvatar.Npc
{
    /// <summary>
    /// NPC Animation Controller.
    /// </summary>
    public class NpcAnimationController
    {
#region Private Variables
        /// <summary>
        /// Avatar Controller.
        /// </summary>
        private NpcAvatarController avatarController;

        /// <summary>
        /// NPC AudioSource.
        /// </summary>
        private AudioSource npcAudioSource;

        /// <summary>
        /// Player is playing voice.
        /// </summary>
        private bool isPlayingVoice;

        /// <summary>
        /// Prevent talking too long.
        /// </summary>
        private float talkingTime;

        /// <summary>
        /// Stop playing.
        /// </summary>
        private float stopTalkingTime;
#endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        public NpcAnimationController(NpcAvatarController avatarController)
        {
            this.avatarController = avatarController;
            // When this is null, neither branch in UpdateController runs and the flag stays set.
            this.npcAudioSource = avatarController.LipSyncAudioSource;
            this.isPlayingVoice = false;
        }

        /// <summary>
        /// Call once per frame. While a voice is flagged, silence lasting over 1 second returns the
        /// NPC to idle, and steady playback picks a new talking pose every 5 seconds.
        /// </summary>
        public void UpdateController()
        {
            // NOTE: playingVoice 判定播放在script端做, 避免stop audiosource 是在主player 端.
            if( this.isPlayingVoice &&
                this.npcAudioSource != null && this.npcAudioSource.isPlaying == false)
            {
                // This adds up only while the source is silent, so gaps under 1 second between
                // queued clips keep the talking pose.
                this.stopTalkingTime += Time.deltaTime;
                // SDK wait for stop talking threshold.
                if(this.stopTalkingTime > 1)
                {
                    // Reset local variables.
                    this.isPlayingVoice = false;

                    // Start idle animation.
                    this.avatarController.SetTalkingPose( PoseType.StandIdle, TalkingPose.None);

                    talkingTime = 0.0f;
                    this.stopTalkingTime = 0.0f;

                    Debug.Log("[NpcAnimationController::Update] Stop talking animation.");
                }
            }

            if (this.isPlayingVoice &&
                this.npcAudioSource != null && this.npcAudioSource.isPlaying)
            {
                // This is cleared on every playing frame, so the 1-second idle threshold needs
                // unbroken silence.
                this.stopTalkingTime = 0;
                talkingTime += Time.deltaTime;
                if(talkingTime > 5.0f)
                {
                    talkingTime = 0.0f;

                    // The integer max is exclusive, so this gives 1, 2 or 3, never 0.
                    int offset = UnityEngine.Random.Range(1, 4);
                    Debug.LogError("Random talk pose: " + offset);

                    // Switch talking animation.
                    this.avatarController.SetTalkingPose( PoseType.StandIdle, (TalkingPose)offset);
                }
            }
        }

        /// <summary>
        /// Start playing audio clipping.
        /// </summary>
        public void PlayAudioClip()
        {
            Debug.Log("[NpcAnimationController::PlayAudioClip]");

            // Repeat calls while talking keep the current pose. Only UpdateController clears this
            // flag, after silence.
            if(this.isPlayingVoice)
            {
                Debug.Log("[NpcAnimationController::PlayAudioClip] Already playing, return.");
                return;
            }

            this.isPlayingVoice = true;

            // Switch talking animation.
            int offset = UnityEngine.Random.Range(1, 4);
            Debug.LogError("Random talk pose: " + offset);

            this.avatarController.SetTalkingPose(PoseType.StandIdle, (TalkingPose)offset);
        }
    }
}
