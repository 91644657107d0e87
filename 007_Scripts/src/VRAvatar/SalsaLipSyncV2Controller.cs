/*
 * Configures SALSA lip sync and an Emoter blink at runtime from named blend shapes on the avatar's
 * head mesh and, when enabled, a jaw mesh. Initialize resolves the meshes, creates a silent
 * AudioSource for the local avatar, builds the viseme list, adds the blink emote, then points
 * Salsa at the avatar's audio source. UpdateController retries that last step until a source
 * exists. Muting swaps Salsa's source for the silent one. Every driven blend index is recorded so
 * Deinitialize can zero it before destroying the components, and eye tracking type changes remove
 * or rebuild the blink.
 */
using System.Collections;
using System.Collections.Generic;
using CrazyMinnow.SALSA;
using UnityEngine;
using UnityEngine.Serialization;

namespace VRAvatar
{
    public class SalsaLipSyncV2Controller : BaseLipSyncController
    {
        /// <summary>
        /// Blend indices recorded by AddExpression for every viseme component; ClearLipSync zeroes
        /// these on the head mesh.
        /// </summary>
        protected List<int> lipSyncIndexes = new List<int>();

        /// <summary>
        /// Blend indices of blink emotes; ConfigureEmoter appends one each time it adds a blink, so
        /// repeats can appear, which only repeats the zeroing.
        /// </summary>
        protected List<int> blinkIndexes = new List<int>();

        protected SkinnedMeshRenderer head;

        protected SkinnedMeshRenderer jaw;

        protected Salsa salsa;

        protected Emoter emoter;

        protected QueueProcessor queueProcessor;

        /// <summary>
        /// Uses the cached processor first, then one already on the GameObject, and only then adds
        /// one, so Salsa and Emoter share a single QueueProcessor.
        /// </summary>
        protected QueueProcessor SalsaQueueProcessor
        {
            get
            {
                if (queueProcessor == null)
                {
                    queueProcessor = gameObject.GetComponent<QueueProcessor>();
                }

                if (queueProcessor == null)
                {
                    queueProcessor = gameObject.AddComponent<QueueProcessor>();
                }

                return queueProcessor;
            }
        }

        /// <summary>
        /// Read only in Initialize: when true, the jaw renderer is taken from the child at
        /// Model/Jaw; otherwise jaw stays null and every jaw component is skipped.
        /// </summary>
        protected bool enableJawSync;

        /// <summary>
        /// Exists only for the local avatar; it is created inactive and activated while muted.
        /// </summary>
        protected AudioSource muteAudioSource;

        /// <summary>
        /// Binding is just the audioSrc assignment; UpdateController treats a null audioSrc as
        /// unbound and calls this again.
        /// </summary>
        public void PlayAudio()
        {
            if (salsa == null || AvatarController.LipSyncAudioSource == null)
            {
                return;
            }

            if (!AvatarController.LipSyncAudioSource.isPlaying)
            {
                AvatarController.LipSyncAudioSource.Play();
            }

            salsa.audioSrc = AvatarController.LipSyncAudioSource;
        }

        public override void Initialize()
        {
            // head must be set before ConfigureLipSync, which looks up every viseme on
            // head.sharedMesh.
            head = AvatarController.HeadSkinnedMesh;
            jaw = enableJawSync ? transform.Find("Model/Jaw")
                            .GetComponentInChildren<SkinnedMeshRenderer>() : null;
            
            ConfigureMuteAudio();
            // ConfigureLipSync creates salsa, which ConfigureEmoter and PlayAudio both
            // dereference, so this order matters.
            ConfigureLipSync();
            ConfigureEmoter();
            PlayAudio();
            
            AvatarController.StartListeningEyeTrackingTypeChangedEvent(OnEyeTrackingTypeChanged);
        }

        public override void UpdateController()
        {
            // Retries each update while Salsa has no source, for avatars whose audio source
            // arrives after Initialize.
            if (salsa != null && salsa.audioSrc == null && AvatarController.LipSyncAudioSource != null)
            {
                PlayAudio();
            }
        }

        public override void SetIsMute(bool isMute)
        {
            if (salsa == null || AvatarController.LipSyncAudioSource == null)
            {
                return;
            }

            // Muting redirects Salsa to the silent source; the avatar's own source is not stopped.
            if (isMute)
            {
                // SALSA的initializer需要读取到audio source不为空才会初始化，
                // 但是当前在初次加载时需要mute的时序会在audio source为空之前到达，导致没有mute
                // 因此需要延后
                if (salsa.audioSrc == null)
                {
                    StartCoroutine(DelayMuteAudio());
                }
                else
                {
                    // The GameObject is switched on here because ConfigureMuteAudio created it
                    // inactive.
                    muteAudioSource.gameObject.SetActive(true);
                    salsa.audioSrc = muteAudioSource;
                }
            }
            else
            {
                // Unmuting reverses this: the silent source is deactivated and Salsa goes back to
                // the avatar's source.
                muteAudioSource.gameObject.SetActive(false);
                salsa.audioSrc = AvatarController.LipSyncAudioSource;
            }
        }

        public override void Deinitialize()
        {
            // Teardown removes the mute source, zeroes and destroys lip sync and blink, then
            // unsubscribes, so no later eye tracking change rebuilds the emoter.
            ClearMuteAudio();
            ClearLipSync();
            ClearBlinking();
            AvatarController.StopListeningEyeTrackingTypeChangedEvent(OnEyeTrackingTypeChanged);
        }

        protected virtual void ConfigureEmoter()
        {
            // Adds a new Emoter on each call, including calls from OnEyeTrackingTypeChanged, and
            // links it to salsa through the shared queue processor.
            emoter = gameObject.AddComponent<Emoter>();
            emoter.queueProcessor = SalsaQueueProcessor;
            salsa.emoter = emoter;

            salsa.emoter.emotes = new List<EmoteExpression>(); //this module doesn't clear the emotes
            salsa.emoter.emotes.Clear();
     
            // This is -1 when the head has no blink shape; then no blink emote is added and the
            // emoter keeps an empty list.
            var blinkIndex = head.sharedMesh.GetBlendShapeIndex("FacialExpression.Detect_Blink");
            if (AvatarController.EyeTrackingType != EyeTrackingType.SRanipal &&
                AvatarController.EyeTrackingType != EyeTrackingType.SRanipalForVRM &&
                AvatarController.EyeTrackingType != EyeTrackingType.FacialTrackingMediaPipe &&
                blinkIndex != -1)
            {
                salsa.emoter.emotes.Add(new EmoteExpression("Blink", new InspectorControllerHelperData(), //add blink
                    false, false, true, 5f, 0, true, 1f));
                // emotes was just emptied, so index 0 is the blink added above.
                var emote = salsa.emoter.emotes[0].expData; // get the blink reference


                //改变Emoter里的眨眼的参数，包括眨眼所需的混合形状的索引
                emote.components[0].name = "Blink";
                // The blink eases on over 0.08 and off over 0.06, and swings between 0.15 and 1
                // instead of starting from 0.
                emote.components[0].durationOn = 0.08f;
                emote.components[0].durationOff = 0.06f;
                emote.components[0].easing = LerpEasings.EasingType.EaseInOutQuad;
                emote.controllerVars[0].smr = head;
                emote.controllerVars[0].blendIndex = blinkIndex;
                emote.controllerVars[0].minShape = 0.15F;
                emote.controllerVars[0].maxShape = 1F;
                
                blinkIndexes.Add(blinkIndex);
            }

            // Both refreshes run even when no blink was added, so the Emoter is updated with the
            // emptied list.
            salsa.emoter.UpdateExpressionControllers();
            salsa.emoter.UpdateEmoteLists();
        }

        protected virtual void ConfigureLipSync()
        {
            // Only the lip sync section of the shared queue processor is shown in the Inspector.
            SalsaQueueProcessor.inspShowLipsync = true;
            SalsaQueueProcessor.inspShowEmote = false;
            SalsaQueueProcessor.inspShowEyes = false;

            salsa = gameObject.AddComponent<Salsa>();
            salsa.queueProcessor = SalsaQueueProcessor;
            salsa.audioUpdateDelay = 0.08f;

            // Microphone auto adjustment is on only for the local avatar.
            salsa.autoAdjustAnalysis = true;
            salsa.autoAdjustMicrophone = AvatarController.IsLocal;
            salsa.silencePulseThreshold = 3;

            salsa.loCutoff = 0.02F;
            // Local and remote avatars get different analysis values; secondary mixing is used
            // only for remote ones.
            salsa.hiCutoff = AvatarController.IsLocal ? 0.35f : 0.45f;
            salsa.useAdvDyn = true;
            salsa.advDynPrimaryBias = AvatarController.IsLocal ? 0.32f : 0.251f;
            salsa.useAdvDynJitter = true;
            salsa.advDynJitterAmount = AvatarController.IsLocal ? 0.1f : 0.146f;
            salsa.advDynJitterProb = AvatarController.IsLocal ? 0.35f : 0.270f;
            salsa.useAdvDynSecondaryMix = !AvatarController.IsLocal;
            salsa.advDynSecondaryMix = 0.048f;

            // Starts from an empty list, so the visemes are only those added below.
            salsa.visemes = new List<LipsyncExpression>();
            salsa.visemes.Clear();

            // Visemes are added in ascending trigger order, from 0 to 0.796. Each returns null
            // when its main head shape is missing, and then none of its extra components are
            // added.
            var saySmall = AddVisemes("FacialExpression.Detect_SaySmall", "SaySmall-i", 0.00f,
                "SaySmall", 1f);

            if (saySmall != null)
            {
                // A null jaw makes AddComponent return, so without jaw sync this viseme drives
                // only the head shape.
                AddComponent(jaw, saySmall, "JawFacialExpression.Detect_SaySmall", //add jaw blendshape to salsa.visemes
                    "Jaw", 1f);
            }

            var sayO = AddVisemes("FacialExpression.Detect_Mouth_O_Shape", "SayO-o", 0.082f,
                "SayO", 1f);
            if (sayO != null)
            {
                AddComponent(head, sayO, "FacialExpression.Detect_SayMedium", //add say medium blendshape to salsa.visemes
                    "SayMedium", 0.2f);
                
                AddComponent(jaw, sayO, "JawFacialExpression.Detect_SayMedium", //add jaw say medium blendshape to salsa.visemes
                    "Jaw", 0.252f);
            }

            var inSide = AddVisemes("FacialExpression.Detect_Mouth_Lower_Inside", "Inside-m", 0.184f,
                "LowerInside", 1f);
            if (inSide != null)
            {
                AddComponent(head, inSide, "FacialExpression.Detect_Mouth_Upper_Inside", //add upper inside blendshape to salsa.visemes
                    "UpperInside", 1f);
            }

            var sayMedium = AddVisemes("FacialExpression.Detect_SayMedium", "SayMedium-e", 0.306f,
                "SayMedium", 1f);
            if (sayMedium != null)
            {
                AddComponent(jaw, sayMedium, "JawFacialExpression.Detect_SayMedium", //add jaw say medium blendshape to salsa.visemes
                    "Jaw", 1f);
            }

            // Upper-left and upper-right share a 0.5 maximum, so this viseme lifts both sides to
            // the same extent.
            var upperLeftUp = AddVisemes("FacialExpression.Detect_Mouth_UpperLeft_Up", "Mouthup-pf", 0.449f,
                "UpperLeftUp", 0.5f);
            if (upperLeftUp != null)
            {
                AddComponent(head, upperLeftUp, "FacialExpression.Detect_Mouth_UpperRight_Up", //add upper right blendshape to salsa.visemes
                    "UpperRightUp", 0.5f);

                AddComponent(head, upperLeftUp, "FacialExpression.Detect_Mouth_Upper_Inside", //add upper inside blendshape to salsa.visemes
                    "UpperInside", 0.4f);

                AddComponent(head, upperLeftUp, "FacialExpression.Detect_Mouth_Lower_Inside", //add lower inside blendshape to salsa.visemes
                    "LowerInside", 1f);

                AddComponent(head, upperLeftUp, "FacialExpression.Detect_Jaw_Open", //add jaw open blendshape to salsa.visemes
                    "JawOpen", 0.15f);
            }

            // If the head lacks Detect_Mouth_Pout, its nose, jaw open and cheek companions are
            // skipped as well, even when those shapes exist.
            var pout = AddVisemes("FacialExpression.Detect_Mouth_Pout", "Pout-u", 0.612f,
                "Pout", 1f);
            if (pout != null)
            {
                AddComponent(head, pout, "FacialExpression.Detect_Nose_Bridge_Left", //add nose bridge left blendshape to salsa.visemes
                    "NoseLeft", 0.311f);

                AddComponent(head, pout, "FacialExpression.Detect_Nose_Bridge_Right", //add nose bridge right blendshape to salsa.visemes
                    "NoseRight", 0.311f);

                AddComponent(head, pout, "FacialExpression.Detect_Jaw_Open", //add jaw open blendshape to salsa.visemes
                    "JawOpen", 0.02f);

                AddComponent(head, pout, "FacialExpression.Detect_Cheek_Raiser_Right", //add cheek right blendshape to salsa.visemes
                    "CheekRight", 0.42f);

                AddComponent(head, pout, "FacialExpression.Detect_Cheek_Raiser_Left", //add cheek left blendshape to salsa.visemes
                    "CheekLeft", 0.35f);
            }

            var sayLarge = AddVisemes("FacialExpression.Detect_Mouth_Upper_Overturn", "SayLarge-a", 0.796f,
                "upperOverturn", 0.086f);
            if (sayLarge != null)
            {
                AddComponent(head, sayLarge, "FacialExpression.Detect_Mouth_Lower_Overturn", //add lower overturn blendshape to salsa.visemes
                    "LowerOvertrun", 0.38f);

                AddComponent(head, sayLarge, "FacialExpression.Detect_Jaw_Open", //add jaw open blendshape to salsa.visemes
                    "JawOpen", 0.4f);

                AddComponent(jaw, sayLarge, "JawFacialExpression.Detect_SayLarge", //add jaw large blendshape to salsa.visemes
                    "Jaw", 0.91f);
            }

            salsa.UpdateExpressionControllers();
        }

        private Expression AddVisemes(string blendShapeName, string expressionName, float triggerValue,
            string comName, float maxShapeValue)
        {
            // The head mesh decides whether the viseme exists at all; -1 means the name is
            // missing.
            int blendShapeIndex = head.sharedMesh.GetBlendShapeIndex(blendShapeName);
            if (blendShapeIndex != -1)
            {
                // AddExpression configures the last entry of components and controllerVars, so the
                // new expression must already hold one; the trigger is set on the list entry just
                // added.
                salsa.visemes.Add(new LipsyncExpression(expressionName, new InspectorControllerHelperData(), 0.0F, true));
                int lastIndex = salsa.visemes.Count - 1;
                salsa.visemes[lastIndex].trigger = triggerValue;
                LipsyncExpression visemes = salsa.visemes[lastIndex];

                Expression expression = visemes.expData;
                AddExpression(expression, comName, head, blendShapeIndex, maxShapeValue);

                return expression;
            }

            return null;
        }

        private void AddComponent(SkinnedMeshRenderer meshRenderer, Expression viseme, string blendShapeName,
            string comName, float maxShapeValue)
        {
            if (meshRenderer == null)
            {
                return;
            }

            int blendShapeIndex = meshRenderer.sharedMesh.GetBlendShapeIndex(blendShapeName);
            if (blendShapeIndex != -1)
            {
                // A controller entry and a component are appended together so both lists share the
                // last index that AddExpression fills.
                viseme.controllerVars.Add(new InspectorControllerHelperData());
                viseme.components.Add(new ExpressionComponent());
                AddExpression(viseme, comName, meshRenderer, blendShapeIndex, maxShapeValue);
            }
        }

        private void AddExpression(Expression visemes, string name, SkinnedMeshRenderer meshRenderer, int blendShapeIndex,
            float maxShapeValue)
        {
            // Every component uses the same on and off durations and easing, with a minimum of 0;
            // only the renderer, blend index and maximum differ.
            int lastIndex = visemes.components.Count - 1;
            visemes.components[lastIndex].name = name;
            visemes.components[lastIndex].durationOn = 0.08f;
            visemes.components[lastIndex].durationOff = 0.06f;
            visemes.components[lastIndex].easing = LerpEasings.EasingType.EaseInOutQuad;
            visemes.controllerVars[lastIndex].smr = meshRenderer;
            visemes.controllerVars[lastIndex].blendIndex = blendShapeIndex;
            visemes.controllerVars[lastIndex].minShape = 0F;
            visemes.controllerVars[lastIndex].maxShape = maxShapeValue;

            // Recorded for ClearLipSync, including repeats such as jaw open, which several visemes
            // use.
            lipSyncIndexes.Add(blendShapeIndex);
        }
        
        protected virtual void ClearBlinking()
        {
            // Reads salsa.emoter, so salsa must exist; the blink weights are zeroed first so the
            // eyes aren't left partly closed.
            if (salsa.emoter != null)
            {
                for (int i = 0; i < blinkIndexes.Count; i++)
                {
                    AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(blinkIndexes[i], 0);
                }

                Destroy(salsa.emoter);
            }
        }

        protected virtual void ClearLipSync()
        {
            if (salsa != null)
            {
                // Zeroes every recorded index before destroying Salsa so the mouth doesn't stay in
                // its last pose.
                for (int i = 0; i < lipSyncIndexes.Count; i++)
                {
                    AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(lipSyncIndexes[i], 0);
                }

                Destroy(salsa);
            }
        }

        protected void OnEyeTrackingTypeChanged(EyeTrackingType eyeTrackingType)
        {
            // These eye types take over blinking; any other type rebuilds the emoter with a blink.
            switch (eyeTrackingType)
            {
                case EyeTrackingType.SRanipal:
                case EyeTrackingType.SRanipalForVRM:
                case EyeTrackingType.FacialTrackingMediaPipe:
                    ClearBlinking();
                    break;
                default:
                    ConfigureEmoter();
                    break;
            }
        }

        protected void ConfigureMuteAudio()
        {
            if (!AvatarController.IsLocal)
            {
                return;
            }
            
            // The silent source gets its own child of the avatar, so muting can switch it by
            // activating or deactivating the GameObject.
            GameObject muteAudioGO = new GameObject("MuteAudio");
            muteAudioGO.transform.SetParent(AvatarController.gameObject.transform);
            muteAudioSource = muteAudioGO.AddComponent<AudioSource>();
            muteAudioGO.SetActive(false);
        }

        protected void ClearMuteAudio()
        {
            if (muteAudioSource != null)
            {
                Destroy(muteAudioSource.gameObject);
                // Nulled so a second call does nothing.
                muteAudioSource = null;
            }
        }
        
        private IEnumerator DelayMuteAudio()
        {
            // Waits one frame, then mutes the same way as the immediate branch of SetIsMute.
            yield return null;
            muteAudioSource.gameObject.SetActive(true);
            salsa.audioSrc = muteAudioSource;
        }
    }
}
