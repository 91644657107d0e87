/*
 * Plays NPC voice clips one after another on a single AudioSource. PlayAudioClip only queues a
 * clip. UpdateController, called each frame by its owner, starts the next queued clip once the
 * source is idle. StopAudioClip halts playback and discards everything still queued.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRAvatar.Npc
{
    /// <summary>
    /// NPC AudioSource Controller.
    /// </summary>
    public class NpcAudioSourceController
    {
#region Private Variables
        /// <summary>
        /// NPC AudioSource.
        /// </summary>
        private AudioSource npcAudioSource;

        /// <summary>
        /// Received audio clips queue.
        /// </summary>
        private Queue<AudioClip> receivedAudioClips;
#endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        public NpcAudioSourceController(NpcAvatarController avatarController)
        {
            // Uses the avatar's lip-sync source, the same one NpcAnimationController and
            // NpcExpressionController watch through isPlaying.
            this.npcAudioSource = avatarController.LipSyncAudioSource;
            this.receivedAudioClips = new Queue<AudioClip>();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public NpcAudioSourceController(AudioSource audioSource)
        {
            this.npcAudioSource = audioSource;
            this.receivedAudioClips = new Queue<AudioClip>();
        }

        public void UpdateController()
        {
            // Waits while a clip plays, so clips never overlap or cut each other off; an empty
            // queue does nothing.
            if(this.receivedAudioClips.Count == 0 || this.npcAudioSource.isPlaying)
            {
                return;
            }

            AudioClip audioClip = this.receivedAudioClips.Dequeue();
            this.npcAudioSource.clip = audioClip;
            // Rewinds and restores full volume each time, because the source is reused for every
            // clip.
            this.npcAudioSource.time = 0f;
            this.npcAudioSource.volume = 1f;
            this.npcAudioSource.Play();
        }

        /// <summary>
        /// Start playing audio clipping.
        /// </summary>
        public void PlayAudioClip(AudioClip audioClip)
        {
            Debug.Log("[NpcAudioSourceController::PlayAudioClip]");
            this.receivedAudioClips.Enqueue(audioClip);
        }

        /// <summary>
        /// Stop playing audio clipping.
        /// </summary>
        public void StopAudioClip()
        {
            Debug.Log("[NpcAudioSourceController::StopAudioClip]");

            this.npcAudioSource.Stop();
            this.npcAudioSource.mute = false;
            // Clearing the queue keeps UpdateController from starting the next clip on the
            // following frame.
            this.receivedAudioClips.Clear();
        }
    }
}
