/*
 * Tracks whether a networked player's voice is playing and reports start and stop as events
 * carrying that player's id, optionally routing the audio through a Vive 3DSP source. Awake
 * gathers the view and Speaker; Start resolves the owner's player id, then silences and registers
 * a local player's object or polls a remote Speaker every 0.1 s until OnDestroy.
 */
using System.Collections;
using UnityEngine;
using Photon.Voice.Unity;
using Photon.Pun;
using UnityEngine.Assertions;
using UnityEngine.Audio;
using BRARIBEX.UnityPlugin.Vive3DSP;

namespace CommonComponent {
  public class PhotonVoiceHelper : MonoBehaviour {
    [SerializeField]
    private AudioSpatializerSetting spatializerSetting;

    [SerializeField]
    private AudioMixerGroup ResonanceAudioMixerGroup;

    [SerializeField]
    private AudioMixerGroup VIVE3DSPAudioMixerGroup;

    [SerializeField]
    private AudioMixerGroup defaultAudioMixerGroup;

    PhotonView photonView;
    Speaker photonSpeaker;
    private bool isSpeaking = false;
    private IEnumerator detectSpeakingCoroutine = null;
    private string playerId;

    public event System.Action<string> OnStartedSpeaking;
    public event System.Action<string> OnStoppedSpeaking;

    public event System.Action OnLocalPlayerStartedSpeaking;
    public event System.Action OnLocalPlayerStoppedSpeaking;

    public AudioClip clipToStream;

    void Awake() {
      photonView = GetComponent<PhotonView>();
      photonSpeaker = GetComponent<Speaker>();

      // The Vive source and mixer group are applied only when a setting is assigned and set to
      // ViveCustomized; otherwise audio output is left as it is.
      if (spatializerSetting != null &&
        spatializerSetting.CurrentSpatializer == AudioSpatializer.ViveCustomized) {
        gameObject.AddComponent<Vive3DSPAudioSource>();
        gameObject.GetComponent<AudioSource>().outputAudioMixerGroup = VIVE3DSPAudioMixerGroup;
      }
    }

    void Start() {
      if (VoiceChatManager.instance!= null && photonView != null) {
        var playerInfo = PhotonNetworkUtility.GetPlayerInfoFromPhotonPlayer(photonView.Owner);
        // Without player info, playerId stays unset and neither branch runs, so this object never
        // raises speaking events.
        if (playerInfo == null) {
          Debug.Log("[PhotonVoiceHelper][Start] Failed to get player info.");
          return;
        }
        playerId = playerInfo.playerId;
      
        if (photonView.IsMine) {
          // Both the AudioSource and the Speaker are disabled for the player's own object before
          // it is registered.
          GetComponent<AudioSource>().enabled = photonSpeaker.enabled = false;

          if (VoiceChatManager.instance != null) {
            VoiceChatManager.instance.RegisterPlayerAudioObject(playerInfo.playerId, this.gameObject);
          }
        } else {
          // The enumerator is kept so OnDestroy can stop this exact coroutine.
          detectSpeakingCoroutine = DetectSpeakingCoroutine();
          StartCoroutine(detectSpeakingCoroutine);

          Debug.Log("[PhotonVoiceHelper][Start] Start to detect speaking of player: " + playerId);
        }
      }
    }

    void OnDestroy() {
      if (detectSpeakingCoroutine != null) {
        StopCoroutine(detectSpeakingCoroutine);
        Debug.Log("[PhotonVoiceHelper][OnDestroy] Stop to detect speaking of player: " + playerId);
      }
    }

    IEnumerator DetectSpeakingCoroutine() {
      while (true) {
        // Events fire only when IsPlaying changes, so a long utterance raises one start and one
        // stop, and a Speaker that never plays raises nothing.
        if (photonSpeaker != null && photonSpeaker.IsPlaying != isSpeaking) {   
          isSpeaking = photonSpeaker.IsPlaying;
          if (isSpeaking) {
            OnStartedSpeaking?.Invoke(playerId);
          } else {
            OnStoppedSpeaking?.Invoke(playerId);
          }
          Debug.Log("[PhotonVoiceHelper][DetectSpeakingCoroutine] Player "+ playerId + " is Speaking: " + isSpeaking);
        }
        yield return new WaitForSeconds(0.1f);
      }
    }

    public void BroadcastAudioClip(bool isBroadcast) {
    }
  }
}
