/*
 * Blends one Light's color, intensity and indirect (bounce) multiplier between two configured
 * setups as the room appearance changes. OnEnable applies the setup matching the device's current
 * state and subscribes to ChangeRoomAppearanceEvent. Each event replaces the running coroutine
 * with one that mirrors the device's progress value each frame, then snaps to 0 or 1. All writes
 * go through SetBlendValue, which does nothing when no Light is assigned.
 */
namespace VRMeeting
{
    using System.Collections;

    using UnityEngine;

    [RequireComponent(typeof(Light))]
    public class TwoColorLightAdjuster : MonoBehaviour
    {
        /// <summary>
        /// Setup 1 applies at blend 0 (Original state) and setup 2 at blend 1 (Modified state).
        /// </summary>
        [SerializeField]
        private Color lightColor1;
        [SerializeField]
        private float lightIntensity1;
        [SerializeField]
        private float lightIndirectMultiplier1;
        [SerializeField]
        private Color lightColor2;
        [SerializeField]
        private float lightIntensity2;
        [SerializeField]
        private float lightIndirectMultiplier2;
        /// <summary>
        /// Assigned in the Inspector. RequireComponent does not fill this field in, so it can point
        /// at a Light on another object.
        /// </summary>
        [SerializeField]
        private Light targetLight;

        private IEnumerator changeColorCoroutine;

        private void Awake()
        {
            // Only logs. The component keeps running, and SetBlendValue's null check turns every
            // later update into a no-op.
            if (targetLight == null)
            {
                Debug.LogError("[TwoColorLightAdjuster] You forget to set Light on: " + gameObject.name + ", and it will cause null exception!");
            }
        }

        private void OnEnable()
        {
            // Reapplied on each enable so the light matches the device's state after the object is
            // reactivated.
            InitializeAppearance();
            CommonComponent.EventBus.StartListeningEvent<Events.ChangeRoomAppearanceEvent>(ChangeAppearance);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<Events.ChangeRoomAppearanceEvent>(ChangeAppearance);
        }

        private void InitializeAppearance()
        {
            if (RoomAppearanceChangeDevice.instance == null)
            {
                return;
            }
            switch (RoomAppearanceChangeDevice.instance.CurrentRoomAppearanceState)
            {
                case RoomAppearanceChangeDevice.RoomAppearanceState.Original:
                    SetBlendValue(0f);
                    break;
                case RoomAppearanceChangeDevice.RoomAppearanceState.Modified:
                    SetBlendValue(1f);
                    break;
            }
        }

        private void ChangeAppearance(Events.ChangeRoomAppearanceEvent theEvent)
        {
            // Stops the previous fade so that only the latest direction drives the light.
            if (changeColorCoroutine != null)
            {
                StopCoroutine(changeColorCoroutine);
            }
            switch (theEvent.changeDirection)
            {
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.ForwardDirection:
                    changeColorCoroutine = ChangeColorCoroutine(true, theEvent.roomAppearanceChangeDevice);
                    break;
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.BackwardDirection:
                    changeColorCoroutine = ChangeColorCoroutine(false, theEvent.roomAppearanceChangeDevice);
                    break;
            }
            StartCoroutine(changeColorCoroutine);
        }

        /// <summary>
        /// The loop condition uses the device value itself, so a device already at 1 (forward) or 0
        /// (backward) skips straight to the final assignment.
        /// </summary>
        private IEnumerator ChangeColorCoroutine(bool forward, RoomAppearanceChangeDevice roomDevice)
        {
            if (forward)
            {
                while (roomDevice.CurrentRoomAppearanceValue < 1)
                {
                    SetBlendValue(roomDevice.CurrentRoomAppearanceValue);
                    yield return null;
                }
                SetBlendValue(1);
            }
            else
            {
                while (roomDevice.CurrentRoomAppearanceValue > 0)
                {
                    SetBlendValue(roomDevice.CurrentRoomAppearanceValue);
                    yield return null;
                }
                SetBlendValue(0);
            }
        }

        private void SetBlendValue(float blendValue)
        {
            if (targetLight != null)
            {
                targetLight.color = lightColor1 * (1f - blendValue) + lightColor2 * blendValue;
                targetLight.color = new Color(targetLight.color.r, targetLight.color.g, targetLight.color.b, 1); // always set light alpha to 1
                // With intensities 1 and 3, blend 0.5 gives 1*0.5 + 3*0.5 = 2.
                targetLight.intensity = lightIntensity1 * (1f - blendValue) + lightIntensity2 * blendValue;
                // bounceIntensity is the Light's indirect multiplier, blended the same way as the
                // intensity.
                targetLight.bounceIntensity = lightIndirectMultiplier1 * (1f - blendValue) + lightIndirectMultiplier2 * blendValue;
            }
        }
    }
}
