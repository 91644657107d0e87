/*
 * Abstract MonoBehaviour base for the keyword proxies; it declares no members.
 */
using UnityEngine;


namespace VRPrototype.VoiceRecognition.KeywordRecognitionService
{
    public abstract class KeywordRecognitionProxyComponent : MonoBehaviour
    {

    }
}
