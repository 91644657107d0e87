/*
 * Sets a "_BlendValue" float on a particle system's material in step with the room appearance
 * device, so its shader can fade between two looks. Awake caches either the shared material or an
 * instanced one. OnEnable applies the end matching the device's current state and subscribes to
 * ChangeRoomAppearanceEvent. Each event restarts a coroutine that copies the device's progress
 * value into the material every frame, and OnDestroy destroys the renderer's materials.
 */
namespace VRMeeting
{
    using System.Collections;

    using UnityEngine;

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class TwoColorParticleAdjuster : MonoBehaviour
    {
        [SerializeField]
        private bool useSharedMaterial;
        [SerializeField]
        private ParticleSystemRenderer particleSystemRenderer;
        /// <summary>
        /// The single material written by SetBlendValue; only the renderer's first material is
        /// driven.
        /// </summary>
        private Material particleMaterial;

        private IEnumerator changeColorCoroutine;

        private void Awake()
        {
            if (particleSystemRenderer == null)
            {
                Debug.LogError("[TwoColorParticleAdjuster] You forget to set ParticleSystemRenderer on: " + gameObject.name + ", and it will cause null exception!");
            }
            particleMaterial = useSharedMaterial ? particleSystemRenderer.sharedMaterial : particleSystemRenderer.material;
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

        private void OnDestroy()
        {
            Debug.Log("[TwoColorParticleAdjuster::OnDestroy]");

            // Destroys each material returned by the renderer's materials array as this component
            // is destroyed.
            foreach (var mat in particleSystemRenderer.materials)
            {
                Debug.Log("Destroy Material of particleSystemRenderer, name:" + mat.name);
                Destroy(mat);
            }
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
            if (changeColorCoroutine != null)
            {
                // Stopping the old coroutine first means a reversal mid-fade leaves only one
                // coroutine writing to the material.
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
        /// If the device value is already at the target, the loop body never runs and only the
        /// final 1 or 0 is applied.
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
            // 0 gives the Original look and 1 the Modified look, with values in between during a
            // fade.
            particleMaterial.SetFloat("_BlendValue", blendValue);
        }
    }
}
