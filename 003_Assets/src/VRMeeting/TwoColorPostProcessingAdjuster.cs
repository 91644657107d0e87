/*
 * Switches a global post-processing volume between two profiles according to the room appearance
 * state. Awake puts this object on the "PostProcess" layer and adds a global PostProcessVolume.
 * OnEnable picks the profile for the device's current state and subscribes to
 * ChangeRoomAppearanceEvent. Events swap the profile at once rather than fading, though the swap
 * still goes through a coroutine.
 */
namespace VRMeeting
{
    using System.Collections;

    using UnityEngine;
    using UnityEngine.Rendering.PostProcessing;

    public class TwoColorPostProcessingAdjuster : MonoBehaviour
    {
        /// <summary>
        /// profile1 is used for the Original state and profile2 for the Modified state.
        /// </summary>
        [SerializeField]
        private PostProcessProfile profile1;
        [SerializeField]
        private PostProcessProfile profile2;

        private IEnumerator changePostProcessingCoroutine;
        private PostProcessVolume ppVolume;

        private void Awake()
        {
            // The layer assignment and the global flag let the volume apply wherever the camera
            // is, provided the camera's post-process layer mask includes this layer.
            gameObject.layer = LayerMask.NameToLayer("PostProcess");
            ppVolume = gameObject.AddComponent<PostProcessVolume>();
            ppVolume.isGlobal = true;
        }

        private void OnEnable()
        {
            // Relies on Awake having created ppVolume; Unity calls Awake before OnEnable.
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
                    ppVolume.profile = profile1;
                    break;
                case RoomAppearanceChangeDevice.RoomAppearanceState.Modified:
                    ppVolume.profile = profile2;
                    break;
            }
        }

        private void ChangeAppearance(Events.ChangeRoomAppearanceEvent theEvent)
        {
            if (changePostProcessingCoroutine != null)
            {
                StopCoroutine(changePostProcessingCoroutine);
            }
            switch (theEvent.changeDirection)
            {
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.ForwardDirection:
                    changePostProcessingCoroutine = ChangePostProcessingCoroutine(true, theEvent.roomAppearanceChangeDevice);
                    break;
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.BackwardDirection:
                    changePostProcessingCoroutine = ChangePostProcessingCoroutine(false, theEvent.roomAppearanceChangeDevice);
                    break;
            }
            StartCoroutine(changePostProcessingCoroutine);
        }

        /// <summary>
        /// Sets the profile in the first step and ends with yield break, so the change lands in the
        /// same frame that StartCoroutine is called. The device value is not read.
        /// </summary>
        private IEnumerator ChangePostProcessingCoroutine(bool forward, RoomAppearanceChangeDevice roomDevice)
        {
            if (forward)
            {
                ppVolume.profile = profile2;
            }
            else
            {
                ppVolume.profile = profile1;
            }
            yield break;
        }
    }
}
