/*
 * While a screen capture tool exists, moves every object under this one, itself included, from the
 * UI layer to the UIExcludeFromScreenCapture layer, and moves them back when the tool is
 * destroyed. Layer indices are looked up once at Start and reused by both event handlers.
 */
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.ScreenCapture;

namespace VRMeeting.NameCard
{
    public class NameCardScreenCaptureHideHelper : MonoBehaviour
    {
        private int layer_UI;
        private int layer_UIEFSC;

        private void Start()
        {
            CacheLayerInfos();
            EventBus.StartListeningEvent<CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
            EventBus.StartListeningEvent<DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
            EventBus.StopListeningEvent<DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
        }

        private void CacheLayerInfos()
        {
            // Resolved once here; NameToLayer yields -1 for a name not defined in the project.
            layer_UI = LayerMask.NameToLayer("UI");
            layer_UIEFSC = LayerMask.NameToLayer("UIExcludeFromScreenCapture");
        }

        private void OnCreateScreenCaptureTool(CreateScreenCaptureToolEvent theEvent)
        {
            // Only objects currently on UI move, so the reverse call restores exactly those still
            // on the exclude layer.
            ChangeSpecificLayerObjectsToAnotherLayer(KeyValuePair.Create(layer_UI, layer_UIEFSC));
        }

        private void OnDestroyScreenCaptureTool(DestroyScreenCaptureToolEvent theEvent)
        {
            ChangeSpecificLayerObjectsToAnotherLayer(KeyValuePair.Create(layer_UIEFSC, layer_UI));
        }

        // Includeinactive is true
        private void ChangeSpecificLayerObjectsToAnotherLayer(params KeyValuePair<int, int>[] fromToLayerPairs)
        {
            // Pairs are tried in order against the object's current layer, so a later pair whose
            // key equals an earlier pair's value would move the same object again.
            Transform[] objectToChangeList = GetComponentsInChildren<Transform>(true);
            foreach (Transform objectToChange in objectToChangeList)
            {
                GameObject go = objectToChange.gameObject;
                foreach (KeyValuePair<int, int> fromToLayerPair in fromToLayerPairs)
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
