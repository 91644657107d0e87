using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Plays the app's voice overs by their audio id (the name of the audio component loaded by VRMeetingAudioLoader,
    /// one set per language). Voice overs play in 2D.
    /// </summary>
    public static class VRMeetingVoAudioPlayer
    {
        // Welcome for the first time user.
        public static readonly Action PlayWelcomeFtuVo = () => Play("Intro_WelcomeFtu");
        // Welcome for the second time user.
        public static readonly Action PlayWelcomeStuVo = () => Play("Intro_WelcomeStu");

        /// <summary>
        /// Returns what AudioManager plays, or null. The Action fields drop this result.
        /// </summary>
        private static GameObject Play(string audioId)
        {
            GameObject clipObject = VRMeetingAudioLoader.instance.GetAudioObject(audioId);
            // An id with no loaded audio object plays nothing and returns null instead of
            // throwing.
            if (clipObject == null)
            {
                return null;
            }
            return AudioManager.instance.Play(clipObject, null, true);
        }
    }
}
