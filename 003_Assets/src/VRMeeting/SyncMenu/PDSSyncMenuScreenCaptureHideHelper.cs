/*
 * Moves this object's UI onto layers named as excluded from screen capture while a capture tool
 * exists. Start caches the four layer indices by name and subscribes to the tool's create and
 * destroy events. Creation moves objects from the UI and SyncMenuSystemUi layers to their
 * exclude-from-capture counterparts, and destruction moves them back.
 */
using VRMeeting.Events.ScreenCapture;
using System.Collections.Generic;

using UnityEngine;

namespace VRMeeting.SyncMenu
{
    public class PDSSyncMenuScreenCaptureHideHelper : MonoBehaviour
    {
        private int layer_SMSU; // SyncMenuSystemUi
        private int layer_SMSUEFSC; // SyncMenuSystemUiExcludeFromScreenCapture
        private int layer_UI; // UI
        private int layer_UIEFSC; // UIExcludeFromScreenCapture

        private void Start()
        {
            // Layers are cached before subscribing, so the handlers always have indices to work
            // with; events raised before Start are not seen.
            CacheLayerInfos();

            CommonComponent.EventBus.StartListeningEvent<CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
            CommonComponent.EventBus.StartListeningEvent<DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
        }

        private void OnDestroy()
        {
            CommonComponent.EventBus.StopListeningEvent<CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
            CommonComponent.EventBus.StopListeningEvent<DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
        }

        private void CacheLayerInfos()
        {
            layer_SMSU = LayerMask.NameToLayer("SyncMenuSystemUi");
            layer_SMSUEFSC = LayerMask.NameToLayer("SyncMenuSystemUiExcludeFromScreenCapture");
            layer_UI = LayerMask.NameToLayer("UI");
            layer_UIEFSC = LayerMask.NameToLayer("UIExcludeFromScreenCapture");
        }

        private void OnCreateScreenCaptureTool(CreateScreenCaptureToolEvent a)
        {
            // Each pair is (from layer, to layer); destruction below uses the same pairs reversed.
            ChangeSpecificLayerObjectsToAnotherLayer(
                KeyValuePair.Create(layer_UI, layer_UIEFSC),
                KeyValuePair.Create(layer_SMSU, layer_SMSUEFSC));
        }

        private void OnDestroyScreenCaptureTool(DestroyScreenCaptureToolEvent a)
        {
            ChangeSpecificLayerObjectsToAnotherLayer(
                KeyValuePair.Create(layer_UIEFSC, layer_UI),
                KeyValuePair.Create(layer_SMSUEFSC, layer_SMSU));
        }

        /// <summary>
        /// Visits this object and every descendant, including inactive ones, and applies each
        /// matching pair in the order given. A pair whose target equals a later pair's source would
        /// move an object twice; the pairs passed here do not overlap. Objects on other layers are
        /// untouched, and objects added after an event keep whatever layer they are given.
        /// </summary>
        private void ChangeSpecificLayerObjectsToAnotherLayer(params KeyValuePair<int, int>[] fromToLayerPairs)
        {
            var allTransforms = GetComponentsInChildren<Transform>(true);
            foreach (Transform t in allTransforms)
            {
                GameObject go = t.gameObject;
                foreach (var fromToLayerPair in fromToLayerPairs)
                {
                    if (go.layer.Equals(fromToLayerPair.Key))
                    {
                        go.layer = fromToLayerPair.Value;
                    }
                }
            }
        }
    }
}
