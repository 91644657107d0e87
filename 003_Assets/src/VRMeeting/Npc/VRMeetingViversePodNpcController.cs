/*
 * Drives a pod-style NPC. Clips from NpcReceiveAudioClipEvent play through an
 * NpcAudioSourceController, and the animator's Think and Answer flags follow whether the user's
 * voice was sent and whether audio is playing. Each LateUpdate, the loudest spectrum bin of the
 * output is averaged over recent frames and blends the speaking visual's color from c1 toward c2.
 */
using System.Collections.Generic;

using CommonComponent;

using UnityEngine;

using VRAvatar.Npc;

using VRMeeting.Assistant;
using VRMeeting.Npc.Event;

namespace VRMeeting.Npc {
  public class VRMeetingViversePodNpcController : MonoBehaviour {
    private Animator npcAnimator;
    private AudioSource npcAudioSource;
    private NpcAudioSourceController npcAudioSourceController;

    /// <summary>
    /// 256 bins, a power of two as GetSpectrumData requires.
    /// </summary>
    private float[] spectrumSamples = new float[256];
    List<float> smoothVolume = new List<float>();
    [SerializeField]
    private Color c1 = new Color(0.5647059f, 0.9098039f, 1f, 60f / 255f);
    [SerializeField]
    private Color c2 = new Color(1f, 0.38039216f, 0.38039216f, 0.7058824f);
    [SerializeField]
    private float maxVolume = 0.2f;

    private static readonly string TAG = "VRMeetingViversePodNpcController";

    /// <summary>
    /// Set when the user's voice is sent to the server. Cleared when a reply clip arrives or audio
    /// is playing.
    /// </summary>
    private bool isThinking;
    float sumSmoothVolume = 0;

    [SerializeField]
    private MeshRenderer speakVisualRenderer;

    private void Awake() {
      npcAnimator = this.gameObject.GetComponent<Animator>();
      npcAudioSource = this.gameObject.GetComponent<AudioSource>();
      npcAudioSourceController = new NpcAudioSourceController(npcAudioSource);
    }

    private void OnEnable() {
      EventBus.StartListeningEvent<NpcReceiveAudioClipEvent>(OnAudioClipReceived);
      EventBus.StartListeningEvent<VoiceSentToServerEvent>(OnUserVoiceSentToServer);
    }

    private void OnDisable() {
      EventBus.StopListeningEvent<NpcReceiveAudioClipEvent>(OnAudioClipReceived);
      EventBus.StopListeningEvent<VoiceSentToServerEvent>(OnUserVoiceSentToServer);
    }

    private void Update() {
      npcAudioSourceController?.UpdateController();

      UpdateAnimation();
    }

    private void LateUpdate() {
      npcAudioSource.GetSpectrumData(spectrumSamples, 0, FFTWindow.Rectangular);

      float maxSample = 0f;

      for(int i = 0; i < spectrumSamples.Length; i++) {
        maxSample = Mathf.Max(maxSample, spectrumSamples[i]);
      }

      // For example, a peak of 0.1 with maxVolume 0.2 gives 0.5.
      float newVolume = Mathf.Min(maxSample / maxVolume, 1.0f);
      smoothVolume.Add(newVolume);
      sumSmoothVolume += newVolume;
      // Keeps a running sum over the last 15 frames. The new value is added first, so the count is
      // at least 1 and the division below never divides by zero.
      if(smoothVolume.Count > 15) {
        sumSmoothVolume -= smoothVolume[0];
        smoothVolume.RemoveAt(0);
      }
      float volumeRatio = sumSmoothVolume / smoothVolume.Count;
      // Linear blend, so volumeRatio 0.5 gives an equal mix of c1 and c2, alpha included.
      speakVisualRenderer.material.SetColor("_Color", c1 * (1 - volumeRatio) + c2 * volumeRatio);
    }

    private void UpdateAnimation() {
      if(npcAudioSource.isPlaying) {
        isThinking = false;
        npcAnimator.SetBool("Answer", true);
      }
      else {
        npcAnimator.SetBool("Answer", false);
      }

      if(isThinking) {
        npcAnimator.SetBool("Think", true);
      }
      else {
        npcAnimator.SetBool("Think", false);
      }
    }

    private void OnAudioClipReceived(NpcReceiveAudioClipEvent theEvent) {
      Debug.Log("[" + TAG + "::OnAudioClipReceived]");
      npcAudioSourceController?.PlayAudioClip(theEvent.audioClip);
      isThinking = false;
    }

    private void OnUserVoiceSentToServer(VoiceSentToServerEvent theEvent) {
      Debug.Log("[" + TAG + "::OnUserVoiceSentToServer]");
      isThinking = true;
    }
  }
}
