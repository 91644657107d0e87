/*
 * Plays a short VRM expression pulse between the avatar's utterances. Initialize finds the Joy
 * clip key on the avatar's VRMBlendShapeProxy, falling back to a key built from the preset.
 * StopSpeaking starts a coroutine on the avatar controller if none is running; StartSpeaking stops
 * it and zeroes the expression. The coroutine waits, then, if the current slot of a nine-entry
 * flag pattern is true, ramps the weight up, holds and ramps it down, and finally moves to the
 * next slot.
 */
using System.Collections;
using UnityEngine;
using VRM;

namespace VRAvatar
{
    public class VRAvatarVRMFacialController : VRAvatarFacialController
    {
        private string TAG = "VRAvatarVRMFacialController";
        private const BlendShapePreset targetPreset = BlendShapePreset.Joy;

        /// <summary>
        /// One slot is consumed per completed coroutine, so six of every nine pauses show the
        /// expression.
        /// </summary>
        private bool[] showFlagArray = new bool[] { true, true, true, false, true, true, false, true, false };

        private VRAvatarController avatarController;

        private VRMBlendShapeProxy blendShapeProxy;
        private BlendShapeKey blendShapeKey;

        private Coroutine updateBlendShapeCoroutine;
        private int flagIndex;

        public override void Initialize(VRAvatarController avatarController)
        {
            this.avatarController = avatarController;

            bool find = false;
            blendShapeProxy = avatarController.gameObject.GetComponent<VRMBlendShapeProxy>();
            foreach (var clip in blendShapeProxy.BlendShapeAvatar.Clips)
            {
                if (clip.Preset == targetPreset)
                {
                    blendShapeKey = clip.Key;
                    find = true;
                    break;
                }
            }

            if (!find)
            {
                // Used when the model has no Joy clip; the later ImmediatelySetValue calls then
                // use this generated key.
                blendShapeKey = BlendShapeKey.CreateFromPreset(targetPreset);
            }
        }

        public override void Deinitialize()
        {
            // Nothing to do.
        }

        public override void StartSpeaking()
        {
            Debug.Log("[" + TAG + "::StartSpeaking]");
            if (updateBlendShapeCoroutine != null)
            {
                // StopCoroutine must be called on the same MonoBehaviour that started it, hence
                // avatarController. The weight is zeroed because the coroutine may be stopped
                // mid-ramp, and flagIndex does not advance in that case.
                avatarController.StopCoroutine(updateBlendShapeCoroutine);
                updateBlendShapeCoroutine = null;
                blendShapeProxy.ImmediatelySetValue(blendShapeKey, 0);
            }
        }

        public override void StopSpeaking()
        {
            Debug.Log("[" + TAG + "::StopSpeaking]");
            if (updateBlendShapeCoroutine == null)
            {
                updateBlendShapeCoroutine = avatarController.StartCoroutine(UpdateBlendShapeCoroutine());
            }
        }

        IEnumerator UpdateBlendShapeCoroutine()
        {
            Debug.Log(string.Format("[{0}::UpdateBlendShapeCoroutine] showFlag:{1} flagIndex:{2}", TAG, showFlagArray[flagIndex], flagIndex));
            // Random.value lies in 0..1, so the hold lasts 0.35 to 0.5 seconds and is used both
            // before the ramp and at the peak.
            float holdTime = Random.value * 0.15f + 0.35f;
            yield return new WaitForSeconds(holdTime);
            if (showFlagArray[flagIndex])
            {
                float waitTime = 0.01f;
                float accumValue = 0.0f;
                float addValue = 0.2f;
                // Steps of 0.2 reach the peak in about five updates, each at least 0.01 s apart.
                while (accumValue < 1.0f)
                {
                    accumValue += addValue;
                    blendShapeProxy.ImmediatelySetValue(blendShapeKey, accumValue);
                    yield return new WaitForSeconds(waitTime);
                }

                yield return new WaitForSeconds(holdTime);

                while (accumValue > 0.0f)
                {
                    accumValue -= addValue;
                    blendShapeProxy.ImmediatelySetValue(blendShapeKey, accumValue);
                    yield return new WaitForSeconds(waitTime);
                }

                yield return new WaitForSeconds(waitTime);

                // Repeated 0.2 float steps can leave a small residue around zero, so the weight is
                // set to exactly 0.
                blendShapeProxy.ImmediatelySetValue(blendShapeKey, 0);
            }

            flagIndex = (flagIndex + 1) % showFlagArray.Length;
            // Clearing the handle lets the next StopSpeaking start a fresh pulse.
            updateBlendShapeCoroutine = null;
        }

        public override void UpdateController()
        {
            // Nothing to do.
        }
    }
}
