/*
 * Connects the event bus to the inherited speech recognizer for the local player. While enabled,
 * it listens for start, extended start, stop and set-language events and passes each to
 * speechToTextRecognition. It also forwards recognizer results and processing notices back onto
 * the bus as events. Starting recognition publishes a local mic mute request tagged with the
 * speech-to-text requestor, and stopping or disabling publishes the matching unmute. The private
 * Enable/Disable pairs register and unregister controller hot-key commands for recording and for
 * changing language.
 */
using rm = VRMeeting.Events.LocalMic;
using rmm = VRMeeting.Models.LocalMic;
using common = CommonComponent;
using VRPrototype.VoiceRecognition.SpeechToTextService;
using VRMeeting.Commands;
using UnityEngine;

namespace VRMeeting.SpeechToText
{
    public class LocalSpeechToTextDevice : SpeechToTextDeviceBase
    {
        /// <summary>
        /// Held so that the command registered by EnableRecordingCommand can be handed back to the
        /// unregister call.
        /// </summary>
        private SpeechToTextRecordingCommand recordingCommand;
        private SpeechToTextChangeLanguageCommand languageCommand;

        #region Event Listener
        private void OnEnable()
        {
            Debug.Log("[LocalSpeechToTextDevice][OnEnable]");
            common.EventBus.StartListeningEvent<Events.SpeechToText.LocalStartSpeechToTextEventEx>(OnStartEventEx);
            common.EventBus.StartListeningEvent<Events.SpeechToText.LocalStartSpeechToTextEvent>(OnStartEvent);
            common.EventBus.StartListeningEvent<Events.SpeechToText.LocalStopSpeechToTextEvent>(OnStopEvent);
            common.EventBus.StartListeningEvent<Events.SpeechToText.LocalSpeechToTextSetLanguageEvent>(OnSetLanguageEvent);
        }

        private void OnDisable()
        {
            Debug.Log("[LocalSpeechToTextDevice][OnDisable]");
            common.EventBus.StopListeningEvent<Events.SpeechToText.LocalStartSpeechToTextEventEx>(OnStartEventEx);
            common.EventBus.StopListeningEvent<Events.SpeechToText.LocalStartSpeechToTextEvent>(OnStartEvent);
            common.EventBus.StopListeningEvent<Events.SpeechToText.LocalStopSpeechToTextEvent>(OnStopEvent);
            common.EventBus.StopListeningEvent<Events.SpeechToText.LocalSpeechToTextSetLanguageEvent>(OnSetLanguageEvent);

            // Unmuting on disable covers a device turned off mid-recognition, so the mute
            // requested at start does not outlive the component.
            common.EventBus.TriggerEvent(new rm.LocalMicUnmuteEvent(rmm.MuteRequestor.SpeechToTextRecognition));
        }
        #endregion


        #region Command Enable/Disable
        private void EnableRecordingCommand()
        {
            this.recordingCommand = new VRMeeting.Commands.SpeechToTextRecordingCommand();
            // Recording is bound to the touch-pad down direction on either hand.
            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(recordingCommand, VRMeeting.Commands.Command.TriggerHand.Either);
        }

        private void DisableRecordingCommand()
        {
            
            // The instance check lets this run when the hot-key manager is already gone. A command
            // that was never created is skipped.
            if (this.recordingCommand != null && VRMeetingControllerHotKeyManager.instance != null)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(this.recordingCommand, VRMeeting.Commands.Command.TriggerHand.Either);
            }
        }

        private void EnableLanguageCommand()
        {
            this.languageCommand = new VRMeeting.Commands.SpeechToTextChangeLanguageCommand();
            // Language change is bound to the trigger button on either hand.
            VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(this.languageCommand, VRMeeting.Commands.Command.TriggerHand.Either);
        }

        private void DisableLanguageCommand()
        {
            if (this.languageCommand != null && VRMeetingControllerHotKeyManager.instance != null)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(this.languageCommand, VRMeeting.Commands.Command.TriggerHand.Either);
            }
        }
        #endregion


        #region Private Function 

        #region Event Handler
        // VRMeeting event handler
        private void OnStartEventEx(Events.SpeechToText.LocalStartSpeechToTextEventEx inEvent)
        {
            // Unlike OnStartEvent, this does not check whether recognition is already running. It
            // sets alternative languages and passes the event's result and notify callbacks to
            // StartRecognizingEx. A null event skips both the start and the mute.
            Debug.Log("[LocalSpeechToTextDevice::OnStartEventEx]");
            if (inEvent != null)
            {
                Debug.Log("[LocalSpeechToTextDevice::OnStartEventEx] inEvent : " + inEvent.languageCode.ToString());
                this.speechToTextRecognition.SetLanguage(inEvent.languageCode);
                this.speechToTextRecognition.SetAlternativeLanguage(inEvent.altLanguageCodes);
                this.speechToTextRecognition.StartRecognizingEx(inEvent.resultCb, inEvent.notifyCb);
                common.EventBus.TriggerEvent(new rm.LocalMicMuteEvent(rmm.MuteRequestor.SpeechToTextRecognition));
            }
        }

        private void OnStartEvent(Events.SpeechToText.LocalStartSpeechToTextEvent eventArg)
        {

            // A start is ignored while the recognizer is already enabled, so a repeated start
            // publishes no second mute request.
            if (!this.speechToTextRecognition.IsEnable())
            {
                this.speechToTextRecognition.SetLanguage(eventArg.languageCode);
                this.speechToTextRecognition.StartRecognizing();
                Debug.Log("[SpeechToTextPrivateDevice::OnStartEvent] recognizer started");
                common.EventBus.TriggerEvent(new rm.LocalMicMuteEvent(rmm.MuteRequestor.SpeechToTextRecognition));
            }
        }

        private void OnStopEvent(Events.SpeechToText.LocalStopSpeechToTextEvent eventArg)
        {
            Debug.Log("[LocalSpeechToTextDevice][OnStopEvent]");
            // When the recognizer is not running, this returns before publishing an unmute.
            if (!this.speechToTextRecognition.IsEnable())
            {
                Debug.LogError("[LocalSpeechToTextDevice][OnStopEvent] speechToTextRecognition is not enabled, so cannot stop");
                return;
            }

            // With enableEndRecognition set, StopRecognizing receives the event's end-result and
            // processing-status callbacks. Otherwise recognition just stops.
            if (eventArg.enableEndRecognition == true)
            {
                this.speechToTextRecognition.StopRecognizing(eventArg.endResultCallback, eventArg.endProcessingStatusCallback);
            }
            else
            {
                this.speechToTextRecognition.StopRecognizing();
            }
            
            Debug.Log("[SpeechToTextPrivateDevice::OnStopEvent] recognizer stopped");
            common.EventBus.TriggerEvent(new rm.LocalMicUnmuteEvent(rmm.MuteRequestor.SpeechToTextRecognition));
        }

        private void OnSetLanguageEvent(Events.SpeechToText.LocalSpeechToTextSetLanguageEvent eventArg)
        {
            // SetLanguage reports success as a bool. A failure is only logged.
            if (this.speechToTextRecognition.SetLanguage(eventArg.languageCode) == true)
            {
                Debug.LogFormat("[SpeechToTextPrivateDevice::OnSetLanguageEvent] language set to {0} successfully", eventArg.languageCode);
            }
            else
            {
                Debug.Log("[SpeechToTextPrivateDevice::OnSetLanguageEvent] language set fail");
            }
        }

        #endregion

        // device callback handler
        protected override void OnRecognition(SpeechToTextRecognizeResult result)
        {
            // Results reach listeners such as SpeechToTextExample.OnRecognize through this event.
            common.EventBus.TriggerEvent(new Events.SpeechToText.LocalSpeechToTextRecognizeEvent(result));
        }

        protected override void OnHandlerProcessingNotify(SpeechToTextHandlerProcessingResponse response)
        {
            common.EventBus.TriggerEvent(new VRMeeting.Events.SpeechToText.LocalSpeechToTextProcessingNotifyEvent(response));
        }
        #endregion
    }
}
