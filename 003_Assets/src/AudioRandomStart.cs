/*
 * Starts the attached AudioSource looping from a random offset into its clip.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioRandomStart : MonoBehaviour
{
    AudioSource source;

    // Use this for initialization
    void Start()
    {
        source = GetComponent<AudioSource>();

        // Needs a clip assigned; the offset lies between 0.1 s and the clip length.
        float t = Random.Range(0.1f, source.clip.length);
        source.time = t;
        source.playOnAwake = true;
        source.loop = true;
        source.Play();
    }
}
