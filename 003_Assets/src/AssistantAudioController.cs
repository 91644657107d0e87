/*
 * Plays a clip once at full volume on one serialized AudioSource, skips null or destroyed clips,
 * and can stop playback.
 */
using UnityEngine;
using VRMeeting;

public class AssistantAudioController : MonoBehaviour
{
    [SerializeField]
    private AudioSource audioSource;

    public void PlayAudioSource(AudioClip audioClip)
    {
        if (!!audioClip)
        {
            audioSource.volume = 1f;
            audioSource.PlayOneShot(audioClip);
        }
    }

    public void StopAudioSource()
    {
        audioSource.Stop();
    }

}
