/*
 * Drives the skybox material's _BlendValue between 0 and 1 to follow the room appearance device,
 * refreshing environment lighting as it goes. On enable it snaps to the device's current state.
 * Each ChangeRoomAppearanceEvent stops any running blend and starts a new one that copies the
 * device's value every frame.
 */
namespace VRMeeting
{
    using CommonComponent;
    using System.Collections;
    using UnityEngine;

    public class TwoColorSkyboxAdjuster : MonoBehaviour
    {
        private IEnumerator changeSkyboxCoroutine;

        private void OnEnable()
        {
            this.InitializeAppearance();
            EventBus.StartListeningEvent<Events.ChangeRoomAppearanceEvent>(this.ChangeAppearance);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<Events.ChangeRoomAppearanceEvent>(this.ChangeAppearance);
        }

        /// <summary>
        /// With no device instance the skybox is left as it was; Original maps to 0 and Modified to
        /// 1.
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
                    this.SetSkyboxValue(0);
                    break;
                case RoomAppearanceChangeDevice.RoomAppearanceState.Modified:
                    this.SetSkyboxValue(1);
                    break;
            }
        }

        private void ChangeAppearance(Events.ChangeRoomAppearanceEvent theEvent)
        {
            // Stopping first keeps at most one blend running, so a reversal mid-way does not leave
            // two coroutines writing the value.
            if (this.changeSkyboxCoroutine != null)
                this.StopCoroutine(this.changeSkyboxCoroutine);

            switch (theEvent.changeDirection)
            {
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.ForwardDirection:
                    this.changeSkyboxCoroutine = this.ChangeSkyboxCoroutine(true, theEvent.roomAppearanceChangeDevice);
                    break;
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.BackwardDirection:
                    this.changeSkyboxCoroutine = this.ChangeSkyboxCoroutine(false, theEvent.roomAppearanceChangeDevice);
                    break;
            }

            this.StartCoroutine(this.changeSkyboxCoroutine);
        }

        /// <summary>
        /// The coroutine does not animate on its own: it mirrors
        /// roomDevice.CurrentRoomAppearanceValue each frame, stops once that passes the target,
        /// then writes the exact end value. For example, a forward blend that reads 0.97 and then
        /// 1.02 writes 0.97 and then 1, never 1.02.
        /// </summary>
        private IEnumerator ChangeSkyboxCoroutine(bool forward, RoomAppearanceChangeDevice roomDevice)
        {
            if (forward)
            {
                while (roomDevice.CurrentRoomAppearanceValue < 1)
                {
                    this.SetSkyboxValue(roomDevice.CurrentRoomAppearanceValue);
                    // Recomputes ambient lighting from the changed skybox so scene lighting
                    // follows the blend.
                    DynamicGI.UpdateEnvironment();
                    yield return null;
                }

                this.SetSkyboxValue(1);
                DynamicGI.UpdateEnvironment();
            }
            else
            {
                while (roomDevice.CurrentRoomAppearanceValue > 0)
                {
                    this.SetSkyboxValue(roomDevice.CurrentRoomAppearanceValue);
                    DynamicGI.UpdateEnvironment();
                    yield return null;
                }

                this.SetSkyboxValue(0);
                DynamicGI.UpdateEnvironment();
            }
        }

        private void SetSkyboxValue(float blendValue)
        {
            RenderSettings.skybox.SetFloat("_BlendValue", blendValue);
        }
    }
}
