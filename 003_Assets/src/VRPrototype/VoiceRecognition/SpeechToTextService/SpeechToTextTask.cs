/*
 * Bundles one audio clip with the callbacks that receive its recognition result and status
 * updates, so the clip can be queued and processed later.
 */
using System;

using UnityEngine;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    public class SpeechToTextTask
    {
        public AudioClip sourceAudioClip = null;

        public Action<SpeechToTextRecognizeResult> resultCb;

        public Action<SpeechToTextHandlerProcessingResponse> notifyCb;

        public SpeechToTextTask(AudioClip inAudioClip, Action<SpeechToTextRecognizeResult> inResultCb, Action<SpeechToTextHandlerProcessingResponse> inNotifyCb)
        {
            sourceAudioClip = inAudioClip;
            resultCb = inResultCb;
            notifyCb = inNotifyCb;
        }

        ~SpeechToTextTask()
        {
            resultCb = null;
            notifyCb = null;
            sourceAudioClip = null;
        }
    }
}
