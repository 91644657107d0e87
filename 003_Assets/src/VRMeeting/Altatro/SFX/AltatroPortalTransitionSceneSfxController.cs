/*
 * Chooses which background music source is active during the portal transition scene and fades it
 * out once the user's avatar first appears in a recognized world. Start takes the first source as
 * current, then 0.3 s later DelayPlayBgm keeps one random source's game object active, deactivates
 * the rest and records it as playingBgm. Two event-bus handlers drive the end: the scene-load
 * handler sets isLoadSceneComplete only for the listed customScene names, and the first
 * self-avatar handler, if that flag is set, cancels the pending pick and starts a 2.5 s fade that
 * stops the track and destroys this game object. The load event must arrive before the avatar
 * event or nothing fades.
 */
using System.Collections;
using UnityEngine;

using CommonComponent;
using VRMeetingEvents = VRMeeting.Events;
using AltatroEvents = VRMeeting.Altatro.Events;

namespace VRMeeting.Altatro.SFX
{
    public class AltatroPortalTransitionSceneSfxController : MonoBehaviour
    {
        /// <summary>
        /// Start reads index 0 directly, so the array needs at least one entry; a source is
        /// selected by toggling its game object.
        /// </summary>
        [SerializeField] private AudioSource[] backgroundMusics;

        /// <summary>
        /// Source the fade acts on; it points at entry 0 until the delayed pick replaces it, so a
        /// fade that starts before 0.3 s fades entry 0.
        /// </summary>
        private AudioSource playingBgm = null;

        private Coroutine delayPlayBgmCoroutine = null;

        /// <summary>
        /// Set only by the scene-load handler and never cleared; it gates the fade.
        /// </summary>
        private bool isLoadSceneComplete = false;

        private Coroutine fadeoutPlayingBgmCoroutine = null;

        private void OnEnable()
        {
            // Subscriptions are paired with OnDisable, so a disabled or destroyed controller
            // receives no events.
            EventBus.StartListeningEvent<AltatroEvents.AltatroSceneLoadCompleteEvent>(OnAltatroSceneLoadCompleteEvent);
            EventBus.StartListeningEvent<VRMeetingEvents.AvatarEvents.FirstTimeCreateSelfAvatarEvent>(OnFirstTimeCreateSelfAvatarEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<AltatroEvents.AltatroSceneLoadCompleteEvent>(OnAltatroSceneLoadCompleteEvent);
            EventBus.StopListeningEvent<VRMeetingEvents.AvatarEvents.FirstTimeCreateSelfAvatarEvent>(OnFirstTimeCreateSelfAvatarEvent);
        }

        private void Start()
        {
            // At first, first bgm in backgroundMusics array would be played. Cache this audio source.
            playingBgm = backgroundMusics[0];

            // Portal sequence would start at 0.3 second. Delay 0.3 second, then a random bgm would be played.
            if (null != delayPlayBgmCoroutine)
            {
                StopCoroutine(delayPlayBgmCoroutine);
                delayPlayBgmCoroutine = null;
            }
            delayPlayBgmCoroutine = StartCoroutine(DelayPlayBgm());
        }

        private IEnumerator DelayPlayBgm()
        {
            yield return new WaitForSeconds(0.3f);

            if (null != backgroundMusics && 0 < backgroundMusics.Length)
            {
                // Random.Range with int bounds excludes the upper bound, so the index runs from 0
                // to Length-1; with 3 sources it is 0, 1 or 2.
                int randomIndex = Random.Range(0, backgroundMusics.Length);

                for(int i = 0; i < backgroundMusics.Length; ++i)
                {
                    backgroundMusics[i].gameObject.SetActive(i == randomIndex);

                    if(i == randomIndex)
                    {
                        playingBgm = backgroundMusics[i];
                    }
                }
            }
        }

        private void OnDestroy()
        {
            playingBgm = null;

            if (null != delayPlayBgmCoroutine)
            {
                StopCoroutine(delayPlayBgmCoroutine);
                delayPlayBgmCoroutine = null;
            }

            if(null != fadeoutPlayingBgmCoroutine)
            {
                StopCoroutine(fadeoutPlayingBgmCoroutine);
                fadeoutPlayingBgmCoroutine = null;
            }
        }

        private void OnAltatroSceneLoadCompleteEvent(AltatroEvents.AltatroSceneLoadCompleteEvent inEvent)
        {
            // SessionData and CurrentFileRoomData must both be non-null; otherwise the flag stays
            // false and the later avatar event does nothing.
            if (null != VRMeetingDataManager.instance.SessionData && null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                // Check if customScene is that world's scene name. If world has changed, setup fake portal sequence playing mechanism here.
                Debug.Log($"[AltatroPortalTransitionSceneSfxController][OnAltatroSceneLoadCompleteEvent] VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene : {VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene}");
                // F2F lofi walking garden scene
                if ("lofi1" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "lofi2" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "lofi3" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "CampusLargeRoom" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "CampusSmallRoom" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "CampusMediumRoom" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "CampusAuditoriumRoom" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "ResortsSmall" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "ResortsMedium" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "ResortsLarge" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "ResortsAuditorium" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "CitySky" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene)
                {
                    isLoadSceneComplete = true;
                }
            }
        }

        private void OnFirstTimeCreateSelfAvatarEvent(VRMeetingEvents.AvatarEvents.FirstTimeCreateSelfAvatarEvent inEvent)
        {
            // Without a prior recognized scene load the avatar event is ignored and the chosen
            // music keeps playing.
            if(isLoadSceneComplete)
            {
                // Stop delay play bgm anyway
                if (null != delayPlayBgmCoroutine)
                {
                    // Cancelling the pending pick stops it from switching the active source while
                    // the fade runs.
                    StopCoroutine(delayPlayBgmCoroutine);
                    delayPlayBgmCoroutine = null;
                }

                if (null != fadeoutPlayingBgmCoroutine)
                {
                    StopCoroutine(fadeoutPlayingBgmCoroutine);
                    fadeoutPlayingBgmCoroutine = null;
                }
                fadeoutPlayingBgmCoroutine = StartCoroutine(FadeoutPlayingBgm());
            }
        }

        // Last 2.5 second
        private IEnumerator FadeoutPlayingBgm()
        {
            if(null != playingBgm)
            {
                // Each frame removes a fixed fraction of the starting volume, so the fade is
                // linear and lasts about 2.5 s at any frame rate: from 0.8 at 60 fps each frame
                // removes about 0.0053, reaching 0 after about 150 frames. A starting volume of 0
                // skips the loop.
                float tempInitVol = playingBgm.volume;

                while (0f < playingBgm.volume)
                {
                    playingBgm.volume -= tempInitVol * Time.deltaTime / 2.5f;
                    yield return null;
                }

                playingBgm.Stop();
                // Set audio source volume back to init volume.
                playingBgm.volume = tempInitVol;
            }

            // Destroy game object
            Destroy(gameObject);
        }
    }
}
