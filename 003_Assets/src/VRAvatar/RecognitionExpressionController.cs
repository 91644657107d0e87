/*
 * Drives facial blend shapes on a remote avatar from emotions recognised in that player's voice.
 * Initialize, which is skipped for the local avatar, attaches an AvatarEmotionActor whose player
 * maps six named blend shapes, and subscribes to the voice chat join event. When the event names
 * this avatar's user, a coroutine waits for the audio clip and then starts recognition.
 * Deinitialize removes the subscription and stops and tears down the actor.
 */
using System;
using System.Collections;
using UnityEngine;
using VRPrototype.VoiceRecognition;
using VRPrototype.VoiceRecognition.Utilities;
using AvatarEmotion;

namespace VRAvatar
{
    public class RecognitionExpressionController : BaseExpressionController
    {
        /// <summary>
        /// These names are passed to SkinMeshRendererEmotionPlayer in the order neutral, joy, sad,
        /// fear, disgust, anger, together with AvatarController.HeadSkinnedMesh.
        /// </summary>
        string neutralBlendShapeName = "FacialExpression.Neutral";
        string joyBlendShapeName = "FacialExpression.Smile";
        string sadBlendShapeName = "FacialExpression.Sad";
        string fearBlendShapeName = "FacialExpression.Fear";
        string disgustBlendShapeName = "FacialExpression.Disgust";
        string angerBlendShapeName = "FacialExpression.Anger";

        AvatarEmotionActor actor;
        /// <summary>
        /// Set only after subscribing, so Deinitialize unsubscribes only what Initialize added.
        /// </summary>
        bool isListeningEvent = false;

        VRPrototype.VoiceRecognition.Utilities.AudioRingBuffer audioRingBuffer;
        
        public override void Initialize()
        {
            if (AvatarController.IsLocal)
                return;

            actor = gameObject.AddComponent<AvatarEmotionActor>();

            var emotionPlayer = new SkinMeshRendererEmotionPlayer(AvatarController.HeadSkinnedMesh,
                            neutralBlendShapeName, joyBlendShapeName, sadBlendShapeName,
                            fearBlendShapeName, disgustBlendShapeName, angerBlendShapeName);
            actor.SetPlayer(emotionPlayer);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.VoiceChat.VoiceChatOtherPlayerJoinedSessionEvent>(OnOtherPlayerJoinedRoom);
            isListeningEvent = true;
        }

        public override void UpdateController()
        {
        }

        public override void Deinitialize()
        {
            // Mirrors the early return in Initialize; for the local avatar no actor was created.
            if (AvatarController.IsLocal)
                return;
            if (isListeningEvent)
            {
                CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.VoiceChat.VoiceChatOtherPlayerJoinedSessionEvent>(OnOtherPlayerJoinedRoom);
            }
            actor.StopActing();
            actor.DestroyRecognizer();
        }

        void OnOtherPlayerJoinedRoom(VRMeeting.Events.VoiceChat.VoiceChatOtherPlayerJoinedSessionEvent eventArg)
        {
            // The event fires for every joining player; only the one whose playerId matches this
            // avatar's UserId starts recognition.
            if (eventArg.playerId != AvatarController.UserId)
                return;
            StartCoroutine(StartActorCouroutine(eventArg.audioSessionInfo.audioSource));
        }

        private void OnAudioFilterReadCallback(float[] data, int channel)
        {
            int writePos = audioRingBuffer.Buffer.WritePosition;
            audioRingBuffer.Buffer.PushData(data);
        }

        IEnumerator StartActorCouroutine(AudioSource audioSource)
        {
            var waitFor05Secs = new WaitForSeconds(0.5f);
            /* wait until the clip is set */
            while (audioSource.clip == null || audioSource.clip.samples <= 0)
            {
                yield return waitFor05Secs;
            }

            // The recognizer is set up on this audio source before StartActing is called with the
            // default profile.
            actor.InitRecognizer(audioSource);

            actor.StartActing(RecognitionExpressionDefaultProfile.DefaultAvatarEmotionProfile);
            Debug.Log("[RecognitionExpressionController] start actor with audio source");
        }
    }
}
