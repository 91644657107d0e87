using System;
using System.Collections;
using UnityEngine;
using VRMeeting.Events.AppFlow;

namespace VRMeeting
{
    /// <summary>
    /// Implementation of all the logo loading logic of a VRMeetingSession.
    /// </summary>
    public class VRMeetingLogoManager
    {
        /// <summary>
        /// Backing field of LogoTextureWhite.
        /// </summary>
        Texture logoTextureWhite;

        /// <summary>
        /// Backing field of LogoTextureDark.
        /// </summary>
        Texture logoTextureDark;

        /// <summary>
        /// The latest LoadLogoCoroutine, if any. Null otherwise.
        /// </summary>
        IEnumerator loadLogoCoroutine;

        /// <summary>
        /// Texture for the session logo when UseDarkTheme is false. Null if no logo was loaded.
        /// </summary>
        public Texture LogoTextureWhite { get => logoTextureWhite; set => logoTextureWhite = value; }

        /// <summary>
        /// Texture for the session logo when UseDarkTheme is true. Null if no logo was loaded.
        /// </summary>
        public Texture LogoTextureDark { get => logoTextureDark; set => logoTextureDark = value; }

        /// <summary>
        /// Starts a fresh load on VRMeetingSceneManager's coroutine runner. Reset runs first, so an
        /// older load is stopped and both textures are cleared before this one begins. The callback
        /// runs after FloorLogoReadyEvent, even when an image failed.
        /// </summary>
        public void LoadLogo(Action callback = null)
        {
            Reset();
            // The IEnumerator is kept so that Reset can stop this exact coroutine with
            // StopCoroutine.
            loadLogoCoroutine = LoadLogoCoroutine(callback);
            VRMeetingSceneManager.instance.StartCoroutine(loadLogoCoroutine);
        }

        /// <summary>
        /// Forget all the logo loading state for this VRMeetingSession. This will stop any ongoing logo loading task.
        /// </summary>
        public void Reset()
        {
            if (loadLogoCoroutine != null)
            {
                VRMeetingSceneManager.instance.StopCoroutine(loadLogoCoroutine);
            }
            logoTextureWhite = logoTextureDark = null;
        }

        /// <summary>
        /// To make sure TimeOutMilliSecondsPerImage works as expected, there also is a timeout configured
        /// for the download itself.
        /// </summary>
        readonly float TimeOutMilliSecondsPerImage = 7500; /*Milliseconds*/

        /// <summary>
        /// Try to (re-)load the logo images for this VRMeetingSession.
        /// </summary>
        IEnumerator LoadLogoCoroutine(Action callback)
        {
            // Get whie logo image
            yield return LoadLogoImage(true);

            // Get dark/black logo image
            yield return LoadLogoImage(false);

            // Trigger FloorLogoReadyEvent event to notice app that logo is ready.
            if (logoTextureWhite == null || logoTextureDark == null)
            {
                Debug.Log("[VRMeetingWaitLoginState::LoadLogoImage] the images are not downloaded.");
            }
            // The event fires whether or not both images loaded, so listeners must accept a null
            // LogoTextureWhite or LogoTextureDark.
            CommonComponent.EventBus.TriggerEvent(new FloorLogoReadyEvent());

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Load the logo for this VRMeetingSession with or without the dark theme.
        /// </summary>

        IEnumerator LoadLogoImage(bool isDark)
        {
            // With no current file room there is no token, so this image is skipped and its
            // texture stays null.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                yield break;
            }

            Data.DownloadLogoFileInputData downloadLogoFileInput = new Data.DownloadLogoFileInputData();
            downloadLogoFileInput.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            downloadLogoFileInput.isDark = isDark;
            downloadLogoFileInput.version = Version.GetFullVersion();

            // Call web service to download file
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();

            // Timings are in milliseconds from realtimeSinceStartup, so the timeout below does not
            // depend on Time.timeScale.
            float time0 = Time.realtimeSinceStartup * 1000;
            // Either callback sets ready, and the loop below polls it once per frame.
            bool ready = false;
            helper.DownloadLogoImageFileRequestEx(downloadLogoFileInput, null, (byte[] inData, string inPath) =>
            {
                 float time1 = Time.realtimeSinceStartup * 1000;
                 // The 2x2 size is only a starting size, because LoadImage resizes the texture to
                 // the decoded image.
                 Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false); // Other logo file formats may need other TextureFormat.
                 texture.name = "LogoTex";
                 float time2 = Time.realtimeSinceStartup * 1000;
                 texture.LoadImage(inData); // Actually load the image file.
                 float time3 = Time.realtimeSinceStartup * 1000;
                 texture.Apply();
                 float time4 = Time.realtimeSinceStartup * 1000;

                 // isDark true fills LogoTextureDark, and false fills LogoTextureWhite.
                 if (isDark)
                 {
                     logoTextureDark = texture;
                 }
                 else
                 {
                     logoTextureWhite = texture;
                 }
                 ready = true;
                 Debug.Log("[VRMeetingLogoManager::LoadLogoImage] Spent time to load image with size: " + texture.width + " X " + texture.height);
                 Debug.Log("[VRMeetingLogoManager::LoadLogoImage] Request image data time: " + (time1 - time0));
                 Debug.Log("[VRMeetingLogoManager::LoadLogoImage] New texure time: " + (time2 - time1));
                 Debug.Log("[VRMeetingLogoManager::LoadLogoImage] LoadImage time: " + (time3 - time2));
                 Debug.Log("[VRMeetingLogoManager::LoadLogoImage] Apply time: " + (time4 - time3));
                 Debug.Log("[VRMeetingLogoManager::LoadLogoImage] Total time to prepare this texture after downloading: " + (time4 - time1));
             }, (string message) =>
             {
                 Debug.LogWarning("Request image fail: " + message);
                 // A failed request also ends the wait, and that texture stays null.
                 ready = true;
             }, 20);

            while (!ready)
            {
                // Still waiting for downloads to complete.
                float now = Time.realtimeSinceStartup * 1000;
                // Waiting stops after 7500 ms per image, so a full load waits at most about 15 s
                // before the event fires. A response that arrives later still runs the callback
                // and assigns the texture.
                if (now - time0 >= TimeOutMilliSecondsPerImage)
                {
                    break;
                }
                yield return null;
            }
        }
    }
}
