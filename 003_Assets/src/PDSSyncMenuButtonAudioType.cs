/*
 * Attaches one AudioUiController button audio type value to a game object.
 */
using UnityEngine;

public class PDSSyncMenuButtonAudioType : MonoBehaviour
{
    public AudioUiController.ButtonAudioType ButtonAudioType;
}
