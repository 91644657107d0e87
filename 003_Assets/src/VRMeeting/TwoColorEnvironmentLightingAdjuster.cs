/*
 * Blends the scene-wide ambient lighting in RenderSettings between two sets of colors as the room
 * appearance changes. Start applies the end that matches the device's current state: 0 for
 * Original, 1 for Modified. Each ChangeRoomAppearanceEvent stops the previous coroutine and starts
 * one that copies the device's progress value into the blend every frame.
 */
namespace VRMeeting
{
    using System.Collections;

    using UnityEngine;

    public class TwoColorEnvironmentLightingAdjuster : MonoBehaviour
    {
        /// <summary>
        /// Set 1 is shown at blend 0 (the Original state). Its defaults are a light neutral grey.
        /// </summary>
        [SerializeField]
        private Color AmbientColor1 = new Color(0.83f, 0.83f, 0.83f);
        [SerializeField]
        private Color AmbientSkyColor1 = new Color(0.83f, 0.83f, 0.83f);
        [SerializeField]
        private Color AmbientEquatorColor1 = new Color(0.83f, 0.83f, 0.83f);
        [SerializeField]
        private Color AmbientGroundColor1 = new Color(0.83f, 0.83f, 0.83f);

        /// <summary>
        /// Set 2 is shown at blend 1 (the Modified state).
        /// </summary>
        [SerializeField]
        private Color AmbientColor2 = new Color(0.362f, 0.42f, 0.455f);
        [SerializeField]
        private Color AmbientSkyColor2 = new Color(0.362f, 0.42f, 0.455f);
        [SerializeField]
        private Color AmbientEquatorColor2 = new Color(0.362f, 0.42f, 0.455f);
        [SerializeField]
        private Color AmbientGroundColor2 = new Color(0.362f, 0.42f, 0.455f);

        /// <summary>
        /// Handle to the running blend coroutine, kept so that a new event can stop it before
        /// starting another.
        /// </summary>
        private IEnumerator changeAmbientCoroutine;

        /// <summary>
        /// Runs once, so re-enabling the component does not reapply the state. With no
        /// RoomAppearanceChangeDevice instance, the lighting is left as the scene set it.
        /// </summary>
        private void Start()
        {
            if (RoomAppearanceChangeDevice.instance == null)
            {
                return;
            }
            switch (RoomAppearanceChangeDevice.instance.CurrentRoomAppearanceState)
            {
                case RoomAppearanceChangeDevice.RoomAppearanceState.Original:
                    SetAmbientValue(0f);
                    break;
                case RoomAppearanceChangeDevice.RoomAppearanceState.Modified:
                    SetAmbientValue(1f);
                    break;
            }
        }

        private void OnEnable()
        {
            // Registered here and removed in OnDisable, matching the component's enabled lifetime.
            CommonComponent.EventBus.StartListeningEvent<Events.ChangeRoomAppearanceEvent>(ChangeAppearance);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<Events.ChangeRoomAppearanceEvent>(ChangeAppearance);
        }

        private void ChangeAppearance(Events.ChangeRoomAppearanceEvent theEvent)
        {
            // Stopping the previous coroutine keeps two coroutines from writing opposite blends in
            // the same frame during a quick reversal.
            if (changeAmbientCoroutine != null)
            {
                StopCoroutine(changeAmbientCoroutine);
            }
            switch (theEvent.changeDirection)
            {
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.ForwardDirection:
                    changeAmbientCoroutine = ChangeAmbientCoroutine(true, theEvent.roomAppearanceChangeDevice);
                    break;
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.BackwardDirection:
                    changeAmbientCoroutine = ChangeAmbientCoroutine(false, theEvent.roomAppearanceChangeDevice);
                    break;
            }
            StartCoroutine(changeAmbientCoroutine);
        }

        /// <summary>
        /// Follows the device's value instead of timing its own fade. Forward loops while the value
        /// is below 1 and backward loops while it is above 0, then each snaps to the exact end. If
        /// the value is already at or past the end, the loop is skipped and the end is set at once.
        /// </summary>
        private IEnumerator ChangeAmbientCoroutine(bool forward, RoomAppearanceChangeDevice roomDevice)
        {
            if (forward)
            {
                while (roomDevice.CurrentRoomAppearanceValue < 1)
                {
                    SetAmbientValue(roomDevice.CurrentRoomAppearanceValue);
                    yield return null;
                }
                SetAmbientValue(1);
            }
            else
            {
                while (roomDevice.CurrentRoomAppearanceValue > 0)
                {
                    SetAmbientValue(roomDevice.CurrentRoomAppearanceValue);
                    yield return null;
                }
                SetAmbientValue(0);
            }
        }

        private void SetAmbientValue(float blendValue)
        {
            // Linear blend per channel. At blend 0.25 the result is color1 * 0.75 + color2 * 0.25;
            // with the defaults, red is 0.83*0.75 + 0.362*0.25 = 0.713.
            RenderSettings.ambientLight = AmbientColor1 * (1f - blendValue) + AmbientColor2 * blendValue;
            RenderSettings.ambientSkyColor = AmbientSkyColor1 * (1f - blendValue) + AmbientSkyColor2 * blendValue;
            RenderSettings.ambientEquatorColor = AmbientEquatorColor1 * (1f - blendValue) + AmbientEquatorColor2 * blendValue;
            RenderSettings.ambientGroundColor = AmbientGroundColor1 * (1f - blendValue) + AmbientGroundColor2 * blendValue;
        }
    }
}
