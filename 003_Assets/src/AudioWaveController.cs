/*
 * Recolours the voice-chat wave material and changes its three speed properties whenever the local
 * player starts or stops speaking. Listening is tied to the enabled state: OnEnable subscribes
 * both handlers on the event bus and OnDisable removes them, so a disabled object ignores voice
 * events. Each handler sets all three colours and all three speeds, so the material always ends in
 * one of two complete states. The changes go to the referenced material asset itself, so every
 * renderer that shares it sees them.
 */
using UnityEngine;

public class AudioWaveController : MonoBehaviour
{
    [SerializeField]
    private Material audioWaveMaterial;

    private void OnEnable()
    {
        CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.VoiceChat.VoiceChatLocalPlayerStartedSpeakingEvent>(OnVoiceChatLocalPlayerStartedSpeakingEvent);
        CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.VoiceChat.VoiceChatLocalPlayerStoppedSpeakingEvent>(OnVoiceChatLocalPlayerStoppedSpeakingEvent);
    }

    private void OnDisable()
    {
        CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.VoiceChat.VoiceChatLocalPlayerStartedSpeakingEvent>(OnVoiceChatLocalPlayerStartedSpeakingEvent);
        CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.VoiceChat.VoiceChatLocalPlayerStoppedSpeakingEvent>(OnVoiceChatLocalPlayerStoppedSpeakingEvent);
    }
    /// <summary>
    /// Only logs whether the material was assigned; the handlers below use it without a null check,
    /// so it must be set in the Inspector.
    /// </summary>
    private void Start()
    {
        if (audioWaveMaterial != null)
        {
            Debug.Log("[AudioWaveController][Start] audioWaveMaterial != null");
        }
        else
        {
            Debug.Log("[AudioWaveController][Start] audioWaveMaterial = null");
        }
    }
    private void OnVoiceChatLocalPlayerStartedSpeakingEvent(VRMeeting.Events.VoiceChat.VoiceChatLocalPlayerStartedSpeakingEvent theEvent)
    {
        Debug.Log("[AudioWaveController][OnVoiceChatLocalPlayerStartedSpeakingEvent][Entry]");
        
        // Speaking state: three fixed colours and nonzero speeds that rise from 3 to 4 across the
        // three layers.
        audioWaveMaterial.SetColor("_Color1", new Color(1f, 0.1803922f, 1f, 1f));
        audioWaveMaterial.SetColor("_Color2", new Color(0.2270826f, 0.764151f, 0.764151f, 1f));
        audioWaveMaterial.SetColor("_Color3", new Color(0f, 0.1049198f, 0.6603774f, 1f));
        audioWaveMaterial.SetFloat("_Speed1", 3f);
        audioWaveMaterial.SetFloat("_Speed2", 3.5f);
        audioWaveMaterial.SetFloat("_Speed3", 4f);
        Debug.Log("[AudioWaveController][OnVoiceChatLocalPlayerStartedSpeakingEvent][Leave]");
    }

    private void OnVoiceChatLocalPlayerStoppedSpeakingEvent(VRMeeting.Events.VoiceChat.VoiceChatLocalPlayerStoppedSpeakingEvent theEvent)
    {
        Debug.Log("[AudioWaveController][OnVoiceChatLocalPlayerStoppedSpeakingEvent][Entry]");
        
        // Idle state: a second fixed colour set, with every speed property set to 0.
        audioWaveMaterial.SetColor("_Color1", new Color(0.4528302f, 0.3268067f, 0.4528302f , 1f));
        audioWaveMaterial.SetColor("_Color2", new Color(0.2672659f, 0.3962264f, 0.3962264f, 1f));
        audioWaveMaterial.SetColor("_Color3", new Color(0.2965913f, 0.3141203f, 0.4056604f, 1f));
        audioWaveMaterial.SetFloat("_Speed1", 0f);
        audioWaveMaterial.SetFloat("_Speed2", 0f);
        audioWaveMaterial.SetFloat("_Speed3", 0f);
        Debug.Log("[AudioWaveController][OnVoiceChatLocalPlayerStoppedSpeakingEvent][Leave]");
    }
}
