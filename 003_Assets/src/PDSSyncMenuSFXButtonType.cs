/*
 * Tags a game object with an AudioUiController button audio type in one public field.
 */
using UnityEngine;

public class PDSSyncMenuSFXButtonType : MonoBehaviour
{
    public AudioUiController.ButtonAudioType ButtonAudioType;
}
