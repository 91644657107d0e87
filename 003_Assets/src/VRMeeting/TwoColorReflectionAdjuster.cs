/*
 * Chooses which of two reflection probe objects is active according to the room appearance state.
 * It can optionally give each probe a cubemap supplied through the CubeMap1 and CubeMap2 setters.
 * OnEnable applies the current state and subscribes to ChangeRoomAppearanceEvent, and an event
 * switches probes at once through a coroutine that completes in its first step. Original activates
 * probe 1 and deactivates probe 2; Modified does the reverse.
 */
namespace VRMeeting
{
    using System.Collections;

    using UnityEngine;

    public class TwoColorReflectionAdjuster : MonoBehaviour
    {
        /// <summary>
        /// GameObjects that carry the ReflectionProbe components; each is toggled as a whole.
        /// </summary>
        [SerializeField]
        private GameObject reflectionProbe1;
        [SerializeField]
        private GameObject reflectionProbe2;

        private IEnumerator changeReflectionProbeCoroutine;
        /// <summary>
        /// Cubemaps are optional. Until one is set, its probe keeps whatever mode and texture it
        /// already had.
        /// </summary>
        private RenderTexture cubeMap1;
        private RenderTexture cubeMap2;
        /// <summary>
        /// Looks up the component on every access rather than caching it.
        /// </summary>
        public ReflectionProbe ReflectionProbe1
        {
            get
            {
                return reflectionProbe1.GetComponent<ReflectionProbe>();
            }
        }
        public ReflectionProbe ReflectionProbe2
        {
            get
            {
                return reflectionProbe2.GetComponent<ReflectionProbe>();
            }
        }
        /// <summary>
        /// Write-only. The cubemap takes effect the next time its probe is selected, not
        /// immediately.
        /// </summary>
        public RenderTexture CubeMap1
        {
            set
            {
                cubeMap1 = value;
            }
        }
        public RenderTexture CubeMap2
        {
            set
            {
                cubeMap2 = value;
            }
        }

        private void OnEnable()
        {
            InitializeAppearance();
            CommonComponent.EventBus.StartListeningEvent<Events.ChangeRoomAppearanceEvent>(ChangeAppearance);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<Events.ChangeRoomAppearanceEvent>(ChangeAppearance);
        }

        private void InitializeAppearance()
        {
            // With no device instance, neither probe is toggled, leaving both as the scene
            // activated them.
            if (RoomAppearanceChangeDevice.instance == null)
            {
                return;
            }

            switch (RoomAppearanceChangeDevice.instance.CurrentRoomAppearanceState)
            {
                case RoomAppearanceChangeDevice.RoomAppearanceState.Original:
                    SetAsOriginalReflectionProbe();
                    break;
                case RoomAppearanceChangeDevice.RoomAppearanceState.Modified:
                    SetAsModifiedReflectionProbe();
                    break;
            }
        }

        private void ChangeAppearance(Events.ChangeRoomAppearanceEvent theEvent)
        {
            if (changeReflectionProbeCoroutine != null)
            {
                StopCoroutine(changeReflectionProbeCoroutine);
            }
            switch (theEvent.changeDirection)
            {
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.ForwardDirection:
                    changeReflectionProbeCoroutine = ChangeReflectionProbeCoroutine(true, theEvent.roomAppearanceChangeDevice);
                    break;
                case Events.ChangeRoomAppearanceEvent.ChangeDirection.BackwardDirection:
                    changeReflectionProbeCoroutine = ChangeReflectionProbeCoroutine(false, theEvent.roomAppearanceChangeDevice);
                    break;
            }
            StartCoroutine(changeReflectionProbeCoroutine);
        }

        /// <summary>
        /// Ignores the device's progress value: the switch happens in the first step and the
        /// coroutine ends.
        /// </summary>
        private IEnumerator ChangeReflectionProbeCoroutine(bool forward, RoomAppearanceChangeDevice roomDevice)
        {
            if (forward)
            {
                SetAsModifiedReflectionProbe();
            }
            else
            {
                SetAsOriginalReflectionProbe();
            }

            yield break;
        }

        private void SetAsOriginalReflectionProbe()
        {
            // Exactly one probe object is left active after either Set method.
            reflectionProbe1.SetActive(true);
            reflectionProbe2.SetActive(false);

            if (cubeMap1 != null)
            {
                // Mode and texture are reassigned only when one of them differs, so selecting the
                // same probe again with the same cubemap leaves it untouched.
                if (ReflectionProbe1.mode != UnityEngine.Rendering.ReflectionProbeMode.Custom || ReflectionProbe1.customBakedTexture != cubeMap1)
                {
                    ReflectionProbe1.mode = UnityEngine.Rendering.ReflectionProbeMode.Custom;
                    ReflectionProbe1.customBakedTexture = cubeMap1;
                }
            }
        }

        private void SetAsModifiedReflectionProbe()
        {
            reflectionProbe1.SetActive(false);
            reflectionProbe2.SetActive(true);

            if (cubeMap2 != null)
            {
                if (ReflectionProbe2.mode != UnityEngine.Rendering.ReflectionProbeMode.Custom || ReflectionProbe2.customBakedTexture != cubeMap2)
                {
                    ReflectionProbe2.mode = UnityEngine.Rendering.ReflectionProbeMode.Custom;
                    ReflectionProbe2.customBakedTexture = cubeMap2;
                }
            }
        }
    }
}
