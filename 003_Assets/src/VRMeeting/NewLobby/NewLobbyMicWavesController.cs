/*
 * Drives a microphone level indicator. While enabled it keeps recording running, scrolls the UV of
 * each wave image every frame, and stretches a RectTransform vertically to the peak loudness of
 * the newest 128 recorded samples. Recording starts on enable. It stops on disable, or when the
 * cancel-loading or start-meeting button event arrives. The isEnableMicRecord flag gates all
 * per-frame work.
 */
using CommonComponent;
using CommonComponent.MicrophoneRecording;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.NewLobby.Events.UI;

namespace VRMeeting.NewLobby
{
    public class NewLobbyMicWavesController : NewLobbyBaseController
    {
        [SerializeField] private float waveSpeed = 0.1f; // speed of uv moving left
        /// <summary>
        /// Multiplies the squared peak sample before it is clamped to 1..10; a peak of 0.5 gives
        /// 0.25 × 4 = 1.0.
        /// </summary>
        [SerializeField] private float scaleAmplifier = 4f;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private RawImage[] waves;
        private AudioClip micAudioClip;
        private AudioSource micAudioSource;
        private float[] fData;
        private float levelMax;
        /// <summary>
        /// Samples read per frame; fData is allocated each frame with this length.
        /// </summary>
        private int _sampleWindow = 128;
        /// <summary>
        /// Largest change of the y scale per frame; it is not multiplied by deltaTime, so the rate
        /// follows the frame rate.
        /// </summary>
        public float speed = .5f;
        /// <summary>
        /// Cleared on disable and by the two meeting buttons, so Update neither animates nor
        /// restarts recording.
        /// </summary>
        private bool isEnableMicRecord = true;

        private int preIndex = 0;

        protected override void OnEnabled()
        {
            isEnableMicRecord = true;
            if (!MicrophoneRecordingManager.IsRecording())
            {
                MicrophoneRecordingManager.StartRecording("NewLobbyMicWavesController");
            }
        }

        protected override void OnDisabled()
        {
            isEnableMicRecord = false;
            if (MicrophoneRecordingManager.IsRecording())
            {
                MicrophoneRecordingManager.StopRecording();
            }
        }

        protected override void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent)
        {
            switch (theEvent.btnType)
            {
                case NewLobbyLandingBtnType.CancelRoomLoadingBtn:
                    // Clearing the flag matters, because otherwise Update would start recording
                    // again on the next frame.
                    isEnableMicRecord = false;
                    if (MicrophoneRecordingManager.IsRecording())
                    {
                        MicrophoneRecordingManager.StopRecording();

                    }
                    break;
                case NewLobbyLandingBtnType.StartMeetingBtn:
                    isEnableMicRecord = false;
                    if (MicrophoneRecordingManager.IsRecording())
                    {
                        MicrophoneRecordingManager.StopRecording();
                    }
                    break;
            }
        }

        protected override void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent)
        {
        }

        private void Update()
        {
            if(!isEnableMicRecord)
                return;

            for (int i = 0; i < waves.Length; i++)
            {
                // Each x offset grows by deltaTime × waveSpeed and wraps modulo 2, so 1.98 plus
                // 0.03 becomes 0.01.
                waves[i].uvRect = new Rect(new Vector2((waves[i].uvRect.x + Time.deltaTime * waveSpeed) % 2, waves[i].uvRect.y), waves[i].uvRect.size);
            }

            // When recording has stopped, it is restarted and no new level is read this frame.
            if (!MicrophoneRecordingManager.IsRecording() && isEnableMicRecord)
            {
                MicrophoneRecordingManager.StartRecording("NewLobbyMicWavesController");
            }
            else
            {
                micAudioClip = MicrophoneRecordingManager.GetRecordedClip();

                if (micAudioClip != null)
                {
                    int length = _sampleWindow;
                    fData = new float[length];
                    // Reset every frame; if the window cannot be read (startPosition ≤ 0), it
                    // stays 0 and the bar eases toward 0.
                    levelMax = 0;

                    // The window ends one sample before the write position: at position 1000 the
                    // start is 1000 − 129 = 871, and samples 871..998 are read.
                    int startPosition = MicrophoneRecordingManager.GetWritingPositionInSamples() - (_sampleWindow + 1);
                    if (startPosition > 0)
                    {
                        micAudioClip.GetData(fData, startPosition);

                        for (int i = 0; i < _sampleWindow; i++)
                        {
                            // Squaring makes negative and positive swings count alike.
                            float waveData = fData[i] * fData[i];
                            if (levelMax < waveData)
                            {
                                levelMax = waveData;
                            }
                        }
                        levelMax *= scaleAmplifier;
                        // Worked example: a peak of 0.2 gives 0.04 × 4 = 0.16, which is raised to
                        // 1; a peak of 0.9 gives 3.24, which is kept.
                        levelMax = Mathf.Max(levelMax, 1);
                        levelMax = Mathf.Min(10, levelMax);
                    }
                }
            }

            if (MicrophoneRecordingManager.IsRecording() && micAudioClip != null)
            {
                // Only y changes, stepping at most speed toward levelMax; from 1 to 3.24 at 0.5
                // takes five frames.
                rectTransform.localScale = new Vector3(rectTransform.localScale.x, Mathf.MoveTowards(rectTransform.localScale.y, levelMax, speed), rectTransform.localScale.z);
            }
        }
    }
}
