/*
 * Drives a "_BlendValue" float on every material of a MeshRenderer so its shader can fade between
 * two looks as the room appearance changes. OnEnable caches the materials, applies the end
 * matching the device's current state and subscribes to ChangeRoomAppearanceEvent. Each event
 * restarts a coroutine that copies the device's progress into the materials every frame. For a
 * tree-billboard material, or the Sky object's sky material, OnEnable also adds a
 * TwoColorMatResetComponent to the parent if it has none. That component deactivates this object
 * and reactivates it a frame later.
 */
namespace VRMeeting
{
    using System.Collections;

    using UnityEngine;

    [RequireComponent(typeof(MeshRenderer))]
    public class TwoColorMeshAdjuster : MonoBehaviour
    {
        /// <summary>
        /// When true, the renderer's shared materials are edited, so every renderer using the same
        /// assets changes too. When false, this renderer's own instances are used.
        /// </summary>
        [SerializeField]
        private bool useSharedMaterial;
        [SerializeField]
        private MeshRenderer meshRenderer;
        /// <summary>
        /// Cached in Awake and refreshed in OnEnable; SetBlendValue writes only to these.
        /// </summary>
        private Material[] materials;

        private IEnumerator changeColorCoroutine;

        private void Awake()
        {
            if (meshRenderer == null)
                Debug.LogError("[TwoColorMeshAdjuster] You forget to set MeshRenderer on: " + gameObject.name + ", and it will cause null exception!");
            if (meshRenderer != null)
            {
                materials = useSharedMaterial ? meshRenderer.sharedMaterials : meshRenderer.materials;
            }
        }

        private void OnEnable()
        {
            if (meshRenderer != null)
            {
                // Re-fetched on every enable so the cache reflects the renderer's current material
                // array.
                materials = useSharedMaterial ? meshRenderer.sharedMaterials : meshRenderer.materials;
            }
            InitializeAppearance();
            CommonComponent.EventBus.StartListeningEvent<Events.ChangeRoomAppearanceEvent>(ChangeAppearance);

            // The name check looks only at the renderer's first material.
            var objTransparentmat = useSharedMaterial ? GetComponent<MeshRenderer>().sharedMaterial : GetComponent<MeshRenderer>().material;
            if (objTransparentmat != null && objTransparentmat.name == "MAT_treeBilboard 3 (Instance)")
            {
                // The parent's existing component acts as a once-only marker. ResetMat deactivates
                // this object, so OnDisable runs and then, a frame later, OnEnable runs again;
                // that second OnEnable finds the component and skips the reset.
                if (this.transform.parent.gameObject.GetComponent<TwoColorMatResetComponent>() == null)
                {
                    Debug.Log("[TwoColorMeshAdjuster]: Reset Tree Material");
                    this.transform.parent.gameObject.AddComponent<TwoColorMatResetComponent>();
                    this.transform.parent.gameObject.GetComponent<TwoColorMatResetComponent>().ResetMat(this.gameObject);
                }
            }

            var objSkyMat = useSharedMaterial ? GetComponent<MeshRenderer>().sharedMaterial : GetComponent<MeshRenderer>().material;
            // Both the material name and the object name "Sky" must match.
            if (objSkyMat != null && objSkyMat.name == "SkyAndWaveMat (Instance)" && this.gameObject.name == "Sky")
            {
                if (this.transform.parent.gameObject.GetComponent<TwoColorMatResetComponent>() == null)
                {
                    Debug.Log("[TwoColorMeshAdjuster]: Reset Sky Material");
                    this.transform.parent.gameObject.AddComponent<TwoColorMatResetComponent>();
                    this.transform.parent.gameObject.GetComponent<TwoColorMatResetComponent>().ResetMat(this.gameObject);
                }
            }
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
        /// The loop follows the device value each frame, and the final call pins the blend to
        /// exactly 1 or 0.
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
            if (materials != null)
            {
                // Every cached material gets the same value, so all of the renderer's materials
                // fade together.
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i].SetFloat("_BlendValue", blendValue);
                }
            }
        }
    }
}
