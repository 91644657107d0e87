/*
 * Event carrying a virtual-mic clip that VRMeetingNpcController plays through its avatar.
 */
using UnityEngine;

namespace VRMeeting.Npc.Event {
  public class NpcReceiveVirtualMicEvent {
    public AudioClip audioClip;

    public NpcReceiveVirtualMicEvent(AudioClip audioClip) {
      this.audioClip = audioClip;
    }
  }
}
