/*
 * Full-screen portal transition effect that survives a scene load, follows the player's camera
 * rig, and plays a randomly chosen looping sound while the next room loads. Two bus events drive
 * its teardown, and their order matters. AltatroSceneLoadCompleteEvent sets isLoadSceneComplete,
 * but only for a fixed list of room scenes. FirstTimeCreateSelfAvatarEvent then fades a black mask
 * in, hides the portal geometry behind it, fades the mask out, stops the sound and destroys the
 * effect. If the avatar event arrives before the load event, or the room is not in the list, no
 * teardown starts from these handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Altatro.Events;
using VRMeeting.Events.AvatarEvents;
using CommonComponent;
using RenderHeads.Media.AVProVideo;

namespace VRMeeting.Altatro
{
    public class AltatroPortalSceneEffect : MonoBehaviour
    {
        #region Editor variables
        /// <summary>
        /// Root whose child Renderers are collected in Awake; those children are hidden when the
        /// effect is torn down.
        /// </summary>
        [SerializeField] private GameObject archFrontRootGo;
        [SerializeField] private GameObject archBackRootGo;
        [SerializeField] private Renderer sphereSkyRenderer;
        /// <summary>
        /// Entries may be null; every loop over this array skips null slots.
        /// </summary>
        [SerializeField] private Renderer[] portalSwirlRenderers;
        [SerializeField] private Renderer groundRenderer;

        [SerializeField] private GameObject blackMaskGo;
        /// <summary>
        /// Both clip names below must exist on this Animation, because GetClip is dereferenced
        /// without a null check.
        /// </summary>
        [SerializeField] private Animation blackMaskAnim;
        [SerializeField] private string blackMaskFadeInAnimStr = "BlackMask_FadeIn";
        [SerializeField] private string blackMaskFadeOutAnimStr = "BlackMask_FadeOut";

        [SerializeField] private MediaPlayer avProMediaPlayer;
        /// <summary>
        /// Needs at least one entry: Random.Range(0, 0) returns 0, and indexing an empty array
        /// throws. A null or empty entry falls back to a built-in file name.
        /// </summary>
        [SerializeField] private string[] bgmNames;
        #endregion

        #region Internal variable
        private Renderer[] archFrontRenderers;
        private Renderer[] archBackRenderers;

        private Vector3 offset = new Vector3(0,0,0);
        private float speed = 0.5f;
        private float delayFade = 2;

        /// <summary>
        /// Set only by OnAltatroSceneLoadCompleteEvent; it gates whether the avatar event starts
        /// the fade-out.
        /// </summary>
        private bool isLoadSceneComplete;
        #endregion Internal variable

        #region Unity methods

        private void Awake()
        {
            Debug.Log("[AltatroPortalSceneEffect][Awake]");
            // Keeps the effect alive through the scene change, so it can cover the transition and
            // remove itself afterwards.
            DontDestroyOnLoad(gameObject);

            archFrontRenderers = archFrontRootGo.GetComponentsInChildren<Renderer>();
            archBackRenderers = archBackRootGo.GetComponentsInChildren<Renderer>();

            // Fix the avatar's facing and effect's facing
            if(null == VRSystem.instance.HmdManager)
            {
                // With no HMD manager Awake ends here, so neither the initial facing nor the sound
                // is set up.
                return;
            }
            // Only the head's yaw is kept, so pitch and roll of the headset do not tilt the
            // effect.
            Vector3 playerHeadRot = new Vector3(0, VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation.eulerAngles.y, 0);
            transform.rotation = Quaternion.Euler(playerHeadRot);

            // Play BGM
            PlayPortalTransitionBgm();
        }

        private void PlayPortalTransitionBgm()
        {
            Debug.Log("[AltatroPortalSceneEffect][PlayPortalTransitionBgm] time : " + Time.realtimeSinceStartup);
            // The int overload excludes the upper bound; with three names the index is 0, 1 or 2.
            int randomBgmIndex = Random.Range(0, bgmNames.Length);
            string tempBgmName = bgmNames[randomBgmIndex];
            if(string.IsNullOrEmpty(tempBgmName))
            {
                tempBgmName = "SFX_PortalProgression_Loop_V1.wav";
            }
            Debug.Log("[AltatroPortalSceneEffect][PlayPortalTransitionBgm] tempBgmName : " + tempBgmName);
            // The path is resolved against StreamingAssets, and the final argument asks the player
            // to loop the clip.
            avProMediaPlayer.OpenMedia(RenderHeads.Media.AVProVideo.MediaPathType.RelativeToStreamingAssetsFolder, tempBgmName, true);
            avProMediaPlayer.Play();
        }

        private void StopPortalTransitionBgm()
        {
            Debug.Log("[AltatroPortalSceneEffect][StopPortalTransitionBgm] time : " + Time.realtimeSinceStartup);
            avProMediaPlayer.Stop();
        }

        private void OnEnable()
        {
            // Subscriptions are paired with OnDisable, so a disabled or destroyed effect no longer
            // reacts to the bus.
            EventBus.StartListeningEvent<AltatroSceneLoadCompleteEvent>(OnAltatroSceneLoadCompleteEvent);
            EventBus.StartListeningEvent<FirstTimeCreateSelfAvatarEvent>(OnFirstTimeCreateSelfAvatarEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<AltatroSceneLoadCompleteEvent>(OnAltatroSceneLoadCompleteEvent);
            EventBus.StopListeningEvent<FirstTimeCreateSelfAvatarEvent>(OnFirstTimeCreateSelfAvatarEvent);
        }

        void LateUpdate()
        {
            // Skips frames until the camera rig exists, so the Awake head rotation holds until
            // then.
            if(null == VRSystem.instance.CameraRigRoot)
            {
                return;
            }

            // Runs in LateUpdate so it follows the rig after this frame's movement; from here on
            // the rig's rotation replaces the Awake head yaw.
            transform.rotation = VRSystem.instance.CameraRigRoot.transform.rotation;
            transform.position = VRSystem.instance.CameraRigRoot.transform.position + offset;
        }

        #endregion Unity methods

        #region EventHandler

        private void OnAltatroSceneLoadCompleteEvent(AltatroSceneLoadCompleteEvent inEvent)
        {
            // Missing session or room data leaves the flag false.
            if (null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                Debug.Log("[AltatroPortalSceneEffect][OnAltatroSceneLoadCompleteEvent] VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene : " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene);
                // Only these exact, case-sensitive scene names arm the teardown; any other value
                // keeps the effect waiting.
                if ("lofi1" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "lofi2" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "lofi3" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ||
                    "CampusLargeRoom" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene      ||
                    "CampusSmallRoom" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene      ||
                    "CampusMediumRoom" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene      ||
                    "CampusAuditoriumRoom" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene  ||
                    "ResortsSmall" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene          ||
                    "ResortsMedium" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene         ||
                    "ResortsLarge" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene          ||
                    "ResortsAuditorium" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene     ||
                    "CitySky" == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene)
                {
                    isLoadSceneComplete = true;
                }
            }
        }

        private void OnFirstTimeCreateSelfAvatarEvent(FirstTimeCreateSelfAvatarEvent inEvent)
        {
            Debug.Log("[AltatroPortalSceneEffect][FirstTimeCreateSelfAvatarEvent]");
            // Start portal materialize effet
            if(isLoadSceneComplete)
            {
                // The mask object is switched on before its fade-in plays, so the animation has
                // something visible to drive.
                if (null != blackMaskGo)
                {
                    blackMaskGo.SetActive(true);
                }

                if (null != blackMaskAnim)
                {
                    // The fade-in length becomes the coroutine delay, so the geometry is hidden
                    // only once the screen is fully black. Without blackMaskAnim no coroutine
                    // starts and the effect stays up.
                    float animLength = blackMaskAnim.GetClip(blackMaskFadeInAnimStr).length;
                    blackMaskAnim.Play(blackMaskFadeInAnimStr, PlayMode.StopAll);
                    StartCoroutine(DisableAllEffectsThenFadeout(animLength));
                }
            }
        }

        #endregion EventHandler

        #region Coroutine
        private IEnumerator DisableAllEffectsThenFadeout(float inDelay)
        {
            Debug.Log("[AltatroPortalSceneEffect][DisableAllEffectsThenFadeout]");
            // Waits in scaled time, so a changed Time.timeScale stretches or shortens this delay.
            yield return new WaitForSeconds(inDelay);
            // Only the front arch children are deactivated here; the back arch is left as it is.
            for(int i = 0; i < archFrontRenderers.Length; i++)
            {
                archFrontRenderers[i].gameObject.SetActive(false);
            }

            sphereSkyRenderer.gameObject.SetActive(false);

            for(int i = 0; i < portalSwirlRenderers.Length; i++)
            {
                if (null != portalSwirlRenderers[i])
                {
                    portalSwirlRenderers[i].gameObject.SetActive(false);
                }
            }
            
            groundRenderer.gameObject.SetActive(false);
            // One frame passes so the deactivations take effect before the mask starts to reveal
            // the scene.
            yield return null;

            // Stays 0 when there is no Animation, so Destroy below then removes the object at the
            // end of this frame.
            float blackMask_fadeOut_AnimLength = 0.0f;
            if (null != blackMaskAnim)
            {
                Debug.Log("[AltatroPortalSceneEffect][DisableAllEffectsThenFadeout] Play black mask fade out anim");
                blackMask_fadeOut_AnimLength = blackMaskAnim.GetClip(blackMaskFadeOutAnimStr).length;
                blackMaskAnim.Play(blackMaskFadeOutAnimStr, PlayMode.StopAll);
            }
            StopPortalTransitionBgm();
            // The delay equals the fade-out length, so the mask finishes its animation before the
            // object, mask included, is destroyed.
            Destroy(gameObject, blackMask_fadeOut_AnimLength);
        }

        private IEnumerator FadeOutArchsCoroutine()
        {
            yield return new WaitForSeconds(delayFade);
            float tempArchColorScale = 1.5f;
            while (tempArchColorScale > 0)
            {
                tempArchColorScale -= Time.unscaledDeltaTime * speed;
                if (tempArchColorScale < 0)
                {
                    tempArchColorScale = 0;
                }

                for (int i = 0; i < archFrontRenderers.Length; i++)
                {
                    archFrontRenderers[i].material.SetFloat("_ColorScale", tempArchColorScale);
                }

                for (int i = 0; i < archBackRenderers.Length; i++)
                {
                    archBackRenderers[i].material.SetFloat("_ColorScale", tempArchColorScale);
                }
                yield return null;
            }
        }

        private IEnumerator FadeOutSkyCoroutine()
        {
            yield return new WaitForSeconds(delayFade);
            float tempOpacity = 1.5f;
            while (tempOpacity > 0)
            {
                tempOpacity -= Time.unscaledDeltaTime * speed;
                if (tempOpacity < 0)
                {
                    tempOpacity = 0;
                }
                sphereSkyRenderer.material.SetFloat("_Opacity", tempOpacity);
                yield return null;
            }
        }

        private IEnumerator FadeOutPortalSwirlCoroutine()
        {
            yield return new WaitForSeconds(delayFade);
            float tempIntensity = 1.5f;
            while (tempIntensity > 0)
            {
                tempIntensity -= Time.unscaledDeltaTime * speed;
                if (tempIntensity < 0)
                {
                    tempIntensity = 0;
                }
                for (int i = 0; i < portalSwirlRenderers.Length; i++)
                {
                    if (null != portalSwirlRenderers[i])
                    {
                        portalSwirlRenderers[i].material.SetFloat("_Intensity", tempIntensity);
                    }
                }
                yield return null;
            }
        }

        private IEnumerator FadeOutGroundCoroutine()
        {
            yield return new WaitForSeconds(delayFade);
            float tempIntensity = 1.5f;
            while (tempIntensity > 0)
            {
                tempIntensity -= Time.unscaledDeltaTime * speed;
                if (tempIntensity < 0)
                {
                    tempIntensity = 0;
                }
                groundRenderer.material.SetFloat("_Intensity", tempIntensity);
                yield return null;
            }
            yield return null;
            Destroy(gameObject);
        }
        #endregion Coroutine
    }
}
