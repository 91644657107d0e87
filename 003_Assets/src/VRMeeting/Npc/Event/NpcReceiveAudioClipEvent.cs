/*
 * Event carrying an audio clip that NPC controllers play on receipt.
 */
using UnityEngine;

namespace VRMeeting.Npc.Event {
  public class NpcReceiveAudioClipEvent {
    public AudioClip audioClip;

    public NpcReceiveAudioClipEvent(AudioClip audioClip) {
      this.audioClip = audioClip;
    }
  }
}
