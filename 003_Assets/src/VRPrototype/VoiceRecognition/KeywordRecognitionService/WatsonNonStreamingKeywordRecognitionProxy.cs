/*
 * A KeywordRecognitionProxyComponent subclass that adds no members of its own.
 */
using UnityEngine;

namespace VRPrototype.VoiceRecognition.KeywordRecognitionService
{
    public class WatsonNonStreamingKeywordRecognitionProxy : KeywordRecognitionProxyComponent
    {

    }
}
