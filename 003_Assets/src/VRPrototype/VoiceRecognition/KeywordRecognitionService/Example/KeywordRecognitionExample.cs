/*
 * Declares a MonoBehaviour with no members, so attaching it does nothing.
 */
using UnityEngine;

namespace VRPrototype.VoiceRecognition.KeywordRecognitionService.Example
{
    public class KeywordRecognitionExample : MonoBehaviour
    {

    }
}
