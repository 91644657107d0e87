/*
 * Blends RenderSettings fog color and density between two configured values in step with the room
 * appearance device. OnEnable applies the end for the device's current state and subscribes to
 * ChangeRoomAppearanceEvent. Each event restarts a coroutine that feeds the device's progress into
 * SetFogValue every frame until it reaches 0 or 1.
 */
namespace VRMeeting
{
    using System.Collections;

    using UnityEngine;

    public class TwoColorFogAdjuster : MonoBehaviour
    {
        /// <summary>
        /// Pair 1 applies at blend 0 (Original) and pair 2 at blend 1 (Modified).
        /// </summary>
        [SerializeField]
        private Color fogColor1;
        [SerializeField]
        private float fogDensity1;
        [SerializeField]
        private Color fogColor2;
        [SerializeField]
        private float fogDensity2;

        private IEnumerator changeFogCoroutine;

        private void OnEnable()
        {
            // Applied on every enable, not just once, so the fog matches the device's state again
            // after the object is re-enabled.
            InitializeAppearance();
            CommonComponent.EventBus.StartListeningEvent<Events.ChangeRoomAppearanceEvent>(ChangeAppearance);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<Events.ChangeRoomAppearanceEvent>(ChangeAppearance);
        }

        /// <summary>
        /// Does nothing when no device instance exists, leaving the fog as the scene set it.
        /// </summary>
        private void InitializeAppearance()
        {
            if (RoomAppearanceChangeDevice.instance == null)
            {
                return;
            }
            switch (RoomAppearanceChangeDevice.instance.CurrentRoomAppearanceState)
            {
                case RoomAppearanceChangeDevice.RoomAppearanceState.Original:
                    SetFogValue(0f);
                    break;
                case RoomAppearanceChangeDevice.RoomAppearanceState.Modified:
                    SetFogValue(1f);
                    break;
            }
        }

        private void ChangeAppearance(Events.ChangeRoomAppearanceEvent theEvent)
        {
            // Stops the earlier coroutine so that a reversal mid-fade leaves only the new
            // direction writing the fog.
            if (changeFogCoroutine != null)
            {
                StopCoroutine(changeFogCoroutine);
            }
            switch (theEvent.changeDirection)
            {
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.ForwardDirection:
                    changeFogCoroutine = ChangeFogCoroutine(true, theEvent.roomAppearanceChangeDevice);
                    break;
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.BackwardDirection:
                    changeFogCoroutine = ChangeFogCoroutine(false, theEvent.roomAppearanceChangeDevice);
                    break;
            }
            StartCoroutine(changeFogCoroutine);
        }

        /// <summary>
        /// Snaps to exactly 1 or 0 after the loop, so the last write is the configured endpoint
        /// even if the device value overshoots.
        /// </summary>
        private IEnumerator ChangeFogCoroutine(bool forward, RoomAppearanceChangeDevice roomDevice)
        {
            if (forward)
            {
                while (roomDevice.CurrentRoomAppearanceValue < 1)
                {
                    SetFogValue(roomDevice.CurrentRoomAppearanceValue);
                    yield return null;
                }
                SetFogValue(1);
            }
            else
            {
                while (roomDevice.CurrentRoomAppearanceValue > 0)
                {
                    SetFogValue(roomDevice.CurrentRoomAppearanceValue);
                    yield return null;
                }
                SetFogValue(0);
            }
        }

        private void SetFogValue(float blendValue)
        {
            RenderSettings.fogColor = fogColor1 * (1f - blendValue) + fogColor2 * blendValue;
            // Density is blended the same way as color. With densities 0.02 and 0.06 at blend
            // 0.25, the result is 0.02*0.75 + 0.06*0.25 = 0.03.
            RenderSettings.fogDensity = fogDensity1 * (1f - blendValue) + fogDensity2 * blendValue;
        }
    }
}
