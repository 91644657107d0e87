/*
 * Fills TextMeshPro labels from SmartLocalization keys when the component is enabled and again
 * whenever the Language setting changes while it is enabled.
 */
using SmartLocalization;
using System;
using TMPro;
using UnityEngine;
using VRMeeting.Events.PDS;

namespace VRMeeting.NewLobby
{
    public class SmartLocalizationTextHelper : MonoBehaviour
    {
        [Serializable]
        public class SmartLocalizationData
        {
            public TMP_Text textMesh;
            public string key;
        }

        [SerializeField] private SmartLocalizationData[] smartLocalizationDatas;
        private string currentLanguage;

        private void OnEnable()
        {
            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            UpdateText();
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
        }

        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                UpdateText();
            }
        }

        public void UpdateText()
        {
            foreach (var data in smartLocalizationDatas)
            {
                // A missing key logs an error and leaves that label's current text unchanged.
                string textValue = LanguageManager.Instance.GetTextValue(data.key);
                if (textValue == null)
                {
                    Debug.LogError($"SmartLocalization text not found! key:{data.key}");
                    continue;
                }

                // release the fallback font only in order to prevent the memory leak
                var fallbackFonts = data.textMesh.GetComponentsInChildren<TMP_SubMeshUI>(true);
                // Includes inactive sub-meshes, so every child TMP_SubMeshUI under the label is
                // destroyed before the new text is set.
                foreach (var fallbackFont in fallbackFonts)
                {
                    DestroyImmediate(fallbackFont.gameObject);
                }

                data.textMesh.text = textValue;
                // Rebuilds the mesh in the same frame, so the new text and its fallback fonts are
                // generated right away.
                data.textMesh.ForceMeshUpdate(true); // force to update immediately
            }
        }
    }
}
