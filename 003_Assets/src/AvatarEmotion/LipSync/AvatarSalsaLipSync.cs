/*
 * Lip sync driven by live recorded audio. Init reuses or adds a Salsa3D and an AudioSource, starts
 * AudioRecordingManager recording and loops its recorded clip through that source for Salsa3D.
 * Each LateUpdate copies Salsa3D's three mouth amounts into the saySmall, sayMedium and sayLarge
 * presets.
 */
using UnityEngine;
using CrazyMinnow.SALSA;
using Kalagaan.BlendShapesPresetTool;
using VRPrototype.VoiceRecognition.Utilities;

namespace AvatarEmotion.LipSync
{
    public class AvatarSalsaLipSync : AvatarLipSyncBase
    {
        /// <summary>
        /// Trigger levels handed to Salsa3D, rising from small to large.
        /// </summary>
        private float smallTrigger = 0.0001f;
        private float mediumTrigger = 0.0008f;
        private float largeTrigger = 0.002f;

        private BlendShapesPresetControllerBase blendShapeController;
        private Salsa3D salsa3D;
        private AudioSource audioSource;

        protected override void Init()
        {
            salsa3D = GetComponent<Salsa3D>();

            if (salsa3D == null)
            {
                salsa3D = gameObject.AddComponent<Salsa3D>();
            }

            salsa3D.saySmallTrigger = smallTrigger;
            salsa3D.sayMediumTrigger = mediumTrigger;
            salsa3D.sayLargeTrigger = largeTrigger;

            // Keeps a controller already assigned and otherwise searches children; DoUpdate writes
            // no weights if none is found.
            if (blendShapeController == null)
            {
                blendShapeController = GetComponentInChildren<BlendShapesPresetControllerBase>();
            }

            audioSource = GetComponent<AudioSource>();

            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }

            AudioRecordingManager.Instance.StartRecording();
            audioSource.clip = AudioRecordingManager.Instance.GetRecordedClip();
            // Looping keeps the recorded clip playing, so Salsa3D keeps receiving audio.
            audioSource.loop = true;
            salsa3D.audioSrc = audioSource;
            audioSource.Play();
        }

        protected override void DoUpdate()
        {
            if (blendShapeController != null)
            {
                // Dividing by 100 rescales the amount, so 50 becomes 0.5.
                blendShapeController.SetWeight("saySmall", salsa3D.sayAmount.saySmall / 100f);
                blendShapeController.SetWeight("sayMedium", salsa3D.sayAmount.sayMedium / 100f);
                blendShapeController.SetWeight("sayLarge", salsa3D.sayAmount.sayLarge / 100f);
            }
        }
    }
}
