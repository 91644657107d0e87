/*
 * Drives the head mesh's mouth blend shapes from an audio source through a Salsa3D component, and
 * blinking through a RandomEyes3D wrapper. Initialize adds Salsa3D and binds audio if a source
 * exists. It adds blinking unless the eye tracking type is SRanipal, SRanipalForVRM or
 * FacialTrackingMediaPipe, and subscribes to eye tracking type changes, which later add or remove
 * blinking. UpdateController retries PlayAudio until a source appears; Deinitialize zeroes the
 * driven blend shapes, destroys both components and unsubscribes.
 */
using CrazyMinnow.SALSA;
using UnityEngine;

namespace VRAvatar
{
    public class SalsaLipSyncController : BaseLipSyncController
    {
        private Salsa3D salsa3D;
        private RandomEyes3D re3D;
        /// <summary>
        /// Set once Salsa3D is bound to an audio source; ClearLipSync resets it so PlayAudio can
        /// bind again.
        /// </summary>
        private bool isAudioInitialized;

        private readonly string SaySmallBlendShapeName = "FacialExpression.Detect_SaySmall";
        private readonly string SayMediumBlendShapeName = "FacialExpression.Detect_Mouth_O_Shape";
        private readonly string SayLargeBlendShapeName = "FacialExpression.Detect_SayLarge";
        private readonly string BlinkBlendShapeName = "FacialExpression.Detect_Blink";

        public void PlayAudio()
        {
            // Binds at most once per Salsa3D and returns quietly until both Salsa3D and the
            // avatar's audio source exist.
            if (isAudioInitialized || salsa3D == null || AvatarController.LipSyncAudioSource == null)
            {
                return;
            }

            if (!AvatarController.LipSyncAudioSource.isPlaying)
            {
                AvatarController.LipSyncAudioSource.Play();
            }
            salsa3D.audioSrc = AvatarController.LipSyncAudioSource;
            salsa3D.Play();

            isAudioInitialized = true;
        }
        
        public void AddSalsa3DComponents()
        {
            Mesh mesh = AvatarController.HeadSkinnedMesh.sharedMesh;
            salsa3D = gameObject.AddComponent<Salsa3D>();
            salsa3D.skinnedMeshRenderer = AvatarController.HeadSkinnedMesh;
            // Blend shapes are found by name; if a name is missing, the index falls back to 0, 1
            // or 2.
            salsa3D.saySmallIndex = GetBlendShapeIndex(mesh, SaySmallBlendShapeName, 0);
            salsa3D.sayMediumIndex = GetBlendShapeIndex(mesh, SayMediumBlendShapeName, 1);
            salsa3D.sayLargeIndex = GetBlendShapeIndex(mesh, SayLargeBlendShapeName, 2);

            // Compared with remote avatars, the local avatar uses lower medium and large triggers
            // (0.0002 and 0.0004 against 0.001 and 0.01) and a slower blend speed (13 against 50).
            if (AvatarController.IsLocal)
            {
                salsa3D.saySmallTrigger = 0.0001f;
                salsa3D.sayMediumTrigger = 0.0002f;
                salsa3D.sayLargeTrigger = 0.0004f;

                salsa3D.audioUpdateDelay = 0.01f;
                salsa3D.blendSpeed = 13.0f;
                salsa3D.rangeOfMotion = 100.0f;
            }
            else
            {
                salsa3D.saySmallTrigger = 0.0001f;
                salsa3D.sayMediumTrigger = 0.001f;
                salsa3D.sayLargeTrigger = 0.01f;

                salsa3D.audioUpdateDelay = 0.01f;
                salsa3D.blendSpeed = 50.0f;
                salsa3D.rangeOfMotion = 100.0f;
            }

            salsa3D.broadcast = false;
        }

        private int GetBlendShapeIndex(Mesh mesh, string blendShapeName, int defaultValue = -1)
        {
            int blendShapeIndex = mesh.GetBlendShapeIndex(blendShapeName);
            // Unity returns -1 for a missing name, which is replaced by defaultValue; with the
            // default of -1 the result passes through unchanged.
            return blendShapeIndex == -1 ? defaultValue : blendShapeIndex;
        }

        public void AddRandomEyes3DComponents()
        {
            // An existing component is reused and only reconfigured, so repeated eye tracking
            // changes don't add more components.
            if (re3D == null)
            {
                re3D = gameObject.AddComponent<SalsaRandomEyes3DWrapper>();
            }

            re3D.skinnedMeshRenderer = AvatarController.HeadSkinnedMesh;
            // Falls back to index 8 when the blink shape is missing.
            re3D.blinkIndex = GetBlendShapeIndex(AvatarController.HeadSkinnedMesh.sharedMesh, BlinkBlendShapeName, 8);

            re3D.rangeOfMotion = 100.0f;
            re3D.blendSpeed = 10.0f;
            re3D.blinkDuration = 0.05f;
            re3D.blinkSpeed = 20.0f;
            re3D.SetOpenMax(0.0f);
            re3D.SetCloseMax(100.0f);
            re3D.SetBlink(true);
            re3D.SetRandomEyes(false);

            // This reads salsa3D's indices, so AddSalsa3DComponents must run first, as it does in
            // Initialize. All four look directions share one blend shape that neither the mouth
            // nor the blink uses, and random eyes are off.
            int lookUpIndex = FindUnusedBlendShapeIndex(re3D.skinnedMeshRenderer.sharedMesh, salsa3D.saySmallIndex, salsa3D.sayMediumIndex, salsa3D.sayLargeIndex, re3D.blinkIndex);
            re3D.lookUpIndex = lookUpIndex;
            re3D.lookDownIndex = lookUpIndex;
            re3D.lookLeftIndex = lookUpIndex;
            re3D.lookRightIndex = lookUpIndex;
        }

        private int FindUnusedBlendShapeIndex(Mesh mesh, int saySmallIndex, int sayMediumIndex, int sayLargeIndex, int blinkIndex)
        {
            // Returns the lowest free index: with mouth shapes at 0, 1 and 2 and blink at 8, it
            // returns 3.
            for (int i = 0; i < mesh.blendShapeCount; i++)
            {
                if (i != saySmallIndex && i != sayMediumIndex && i != sayLargeIndex && i != blinkIndex)
                {
                    return i;
                }
            }

            Debug.LogError("[SalsaLipSyncController] Can't find unused blend shape index.");
            // When every blend shape is taken, the blink index is reused.
            return blinkIndex;
        }


        public void ClearBlinking()
        {
            if (re3D != null)
            {
                // The blink weight is zeroed before destroying so the eyes aren't left partly
                // closed.
                AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(re3D.blinkIndex, 0);
                Destroy(re3D);
            }
        }

        public void ClearLipSync()
        {
            if (salsa3D != null)
            {
                // Zeroes the three mouth shapes, then destroys Salsa3D and clears the audio flag
                // so a later PlayAudio can bind again.
                AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(salsa3D.saySmallIndex, 0);
                AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(salsa3D.sayMediumIndex, 0);
                AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(salsa3D.sayLargeIndex, 0);
                Destroy(salsa3D);
                isAudioInitialized = false;
            }
        }

        public override void Initialize()
        {
            AddSalsa3DComponents();
            if (AvatarController.LipSyncAudioSource != null)
            {
                PlayAudio();
            }

            // Blinking is left to the tracker for these three eye tracking types.
            if (AvatarController.EyeTrackingType != EyeTrackingType.SRanipal
                && AvatarController.EyeTrackingType != EyeTrackingType.SRanipalForVRM
                && AvatarController.EyeTrackingType != EyeTrackingType.FacialTrackingMediaPipe)
            {
                AddRandomEyes3DComponents();
            }
            AvatarController.StartListeningEyeTrackingTypeChangedEvent(OnEyeTrackingTypeChanged);
        }

        public override void Deinitialize()
        {
            ClearLipSync();
            ClearBlinking();
            AvatarController.StopListeningEyeTrackingTypeChangedEvent(OnEyeTrackingTypeChanged);
        }

        public override void UpdateController()
        {
            // Polls every update until an audio source exists and binding succeeds.
            if (!isAudioInitialized)
            {
                if (AvatarController.LipSyncAudioSource != null)
                {
                    PlayAudio();
                }
            }
        }

        public override void SetIsMute(bool isMute)
        {
            // not implement
        }
        
        private void OnEyeTrackingTypeChanged(EyeTrackingType eyeTrackingType)
        {
            switch (eyeTrackingType)
            {
                // These eye types take over blinking, so the random blink is removed; any other
                // type restores it.
                case EyeTrackingType.SRanipal:
                case EyeTrackingType.SRanipalForVRM:
                case EyeTrackingType.FacialTrackingMediaPipe:
                    ClearBlinking();
                    break;
                default:
                    AddRandomEyes3DComponents();
                    break;
            }
        }
    }
}
