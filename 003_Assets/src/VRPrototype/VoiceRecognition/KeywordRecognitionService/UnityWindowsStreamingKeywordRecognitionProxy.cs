/*
 * A KeywordRecognitionProxyComponent subclass importing Windows speech, adding no members itself.
 */
using UnityEngine;
using UnityEngine.Windows.Speech;

namespace VRPrototype.VoiceRecognition.KeywordRecognitionService
{
    public class UnityWindowsStreamingKeywordRecognitionProxy : KeywordRecognitionProxyComponent
    {

    }
}
